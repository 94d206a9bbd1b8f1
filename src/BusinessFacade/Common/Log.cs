/*
 * Appends entries to a per-day XML log file in a year subfolder of AppSettings.LogPath. Add loads
 * or creates the day's file through GetLogXmlDoc, appends a Table element with LogTime, Message,
 * Url and ConfigFileName children, and saves the file back. Any error while logging is swallowed.
 * The overloads that take logDir read from a year\month layout and do not create a missing file.
 */
using System;
using System.Xml;
namespace PageAcc.BusinessFacade
{
	public class Log
	{
		public Log()
		{
		}
		/// <summary>
		/// Produces LogPath\&lt;year&gt;\&lt;yyyy-MM-dd&gt;.xml and creates the year folder when it
		/// is missing.
		/// </summary>
		private static string GetLogPath(System.DateTime date)
		{
			string strRoot = AppSettings.LogPath;
			if (strRoot!=string.Empty && strRoot.Substring(strRoot.Length-1,1)!="\\")
				strRoot+=@"\";

			int year = date.Year;
	
			strRoot+=year.ToString();
			strRoot+=@"\";
			if (!System.IO.Directory.Exists(strRoot))
			{
				System.IO.Directory.CreateDirectory(strRoot);
			}
			strRoot+=date.ToString("yyyy-MM-dd");
			strRoot+=".xml";
			return strRoot;
		}

		/// <summary>
		/// Produces logDir\&lt;year&gt;\&lt;month&gt;\&lt;yyyy-MM-dd&gt;.xml with the month
		/// unpadded. A failure to create the folder is logged through Add instead of being thrown.
		/// </summary>
		private static string GetLogPath(System.DateTime date,string logDir)
		{
			int year = date.Year;
			int month = date.Month;
			string strRoot=logDir;
			if (strRoot!=string.Empty && strRoot.Substring(strRoot.Length-1,1)!="\\")
				strRoot+=@"\";

			strRoot+=year.ToString();
			strRoot+=@"\";
			strRoot+=month.ToString();
			strRoot+=@"\";

			try
			{
				if (!System.IO.Directory.Exists(strRoot))
				{
					System.IO.Directory.CreateDirectory(strRoot);
				}
			}
			catch (Exception e)
			{
				Add("路径"+strRoot+"。"+e.Message);
			}
			strRoot+=date.ToString("yyyy-MM-dd");
			strRoot+=".xml";
			return strRoot;
		}

		

		/// <summary>
		/// A missing or unreadable file is replaced by an empty NewDataSet document, which is saved
		/// at once so that the next call finds it.
		/// </summary>
		public static XmlDocument GetLogXmlDoc(System.DateTime date)
		{
			string path = GetLogPath(date);
			XmlDocument doc = new XmlDocument();
			try
			{
				
				doc.Load(path);
			}
			catch (Exception)
			{
				doc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><NewDataSet/>");
				doc.Save(path);
			}
			return doc;
		}

		/// <summary>
		/// Unlike the single-argument overload, a load failure is only logged, and an XmlDocument
		/// with no root element is returned.
		/// </summary>
		public static XmlDocument GetLogXmlDoc(System.DateTime date,string logDir)
		{
			string path = GetLogPath(date,logDir);
			XmlDocument doc = new XmlDocument();
			try
			{				
				doc.Load(path);
			}
			catch (Exception e)
			{
				Add("获取XML文件"+logDir+"失败。"+e.Message);
			}
			return doc;
		}

		public static void Add(string message)
		{
			Add(message,"","");
		}

		/// <summary>
		/// The whole read, append and save sequence sits in a try with an empty catch, so logging
		/// never throws to its callers.
		/// </summary>
		public static void Add(string message,string url,string configFileName)
		{
			try
			{
				System.DateTime dt = System.DateTime.Now;
				XmlDocument doc = GetLogXmlDoc(dt);
				XmlNode child = doc.CreateNode(XmlNodeType.Element, "Table", "");
				doc.DocumentElement.AppendChild(child);
		
				//timestap
				XmlNode node = doc.CreateNode(XmlNodeType.Element, "LogTime", "");
				// LogTime holds only the date, not the time of day.
				node.InnerText = dt.ToString("yyyy-MM-dd");
				child.AppendChild(node);
				//message
				node = doc.CreateNode(XmlNodeType.Element, "Message", "");
				node.InnerText = message;
				child.AppendChild(node);

				node = doc.CreateNode(XmlNodeType.Element, "Url", "");
				node.InnerText = url;
				child.AppendChild(node);

				node = doc.CreateNode(XmlNodeType.Element, "ConfigFileName", "");
				node.InnerText = configFileName;
				child.AppendChild(node);
				
				string path = GetLogPath(dt);
				doc.Save(path);
			}
			catch (Exception)
			{
			}
		}
	}
}
