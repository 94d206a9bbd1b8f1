/*
 * Fetches the page at URL and saves it to a local file. WriteHtml streams the response into the
 * file in fixed-size chunks and appends a script tag unless the URL contains one host string. It
 * then reads the file back and returns its text, raising an exception when the fetch fails or the
 * text looks like an ODBC error page. getDocument and writeHtml instead read the response as
 * GB2312 text and write a string to a file, creating its directory first. URL must be set before
 * any fetch.
 */
using System;
using System.Net;
using System.Text;
using System.IO;

namespace PageAcc.BusinessFacade
{
	/// <summary>
	/// 访问页面，将页面保存为Html页面
	/// </summary>
	public class WebPageAccess
	{
		/// <summary>
		/// 错误标识
		/// </summary>
		const string ErrorPageTag= "Microsoft OLE DB Provider for ODBC Drivers";
		/// <summary>
		/// 站点的URL
		/// </summary>
		private string url;
		/// <summary>
		/// 缓冲区的长度
		/// </summary>
		private int bufferLength=1024;
		/// <summary>
		/// 终端机默认的文件长度
		/// </summary>
		private int defaultStringLength=1024*100;


		#region 构造函数

		/// <summary>
		/// 构造函数，URL通过URL属性设置
		/// </summary>
		public WebPageAccess()
		{
		}

		#endregion

		public string URL
		{
			get{return url;}
			set{url=value;}
		}

		/// <summary>
		/// 替换URL中异常符号
		/// </summary>
		private static string TransactUrl(string url)
		{
			// CRLF is replaced before single spaces, so "a b\r\nc" becomes "a%20b%20c".
			string result=url.Replace("\r\n", "%20");
			result=result.Replace(" ", "%20");
			return result;
		}

		private string getDocument()
		{
			WebResponse myResp=null;
			try
			{
				WebRequest myReq=WebRequest.Create(url);
				// The timeout is 600000 ms, which is ten minutes.
				myReq.Timeout=600000;
				myResp=myReq.GetResponse();
				Stream respStream=myResp.GetResponseStream();
				Encoding enc=Encoding.GetEncoding("gb2312");
				StreamReader respStreamReader=new StreamReader(respStream ,enc);
				return respStreamReader.ReadToEnd();
			}
			finally
			{
				if (myResp!=null)
					myResp.Close();
			}
		}

		private void writeHtml(string document, string filename)
		{
			if (!Directory.Exists(Path.GetDirectoryName(filename)))
				Directory.CreateDirectory(Path.GetDirectoryName(filename));
			Encoding enc=System.Text.Encoding.GetEncoding("gb2312");
			StreamWriter tw=new StreamWriter(filename, false, enc);
			try
			{
				tw.Write(document);
				tw.Flush();
			}
			finally
			{
				tw.Close();
			}
		}

		public string WriteHtml(string filename)
		{
			string result=string.Empty;
			//将远端页面拷贝到本地
			WebResponse myResp=null;
			try
			{
				try
				{
					WebRequest myReq=WebRequest.Create(url);
					myReq.Timeout=600000;
					myResp=myReq.GetResponse();
					Stream respStream=myResp.GetResponseStream();

					BinaryReader reader=new BinaryReader(respStream);
					// FileMode.Create overwrites an existing file. The directory is not created
					// here, so a missing folder fails and surfaces through the wrapped exception
					// below.
					FileStream fstream=new FileStream(filename,System.IO.FileMode.Create);
					BinaryWriter writer=new BinaryWriter(fstream);
					
					try
					{
						byte[] bytes=reader.ReadBytes(bufferLength);
						
						while(true)
						{	
							writer.Write(bytes);
							// ReadBytes returns fewer than bufferLength bytes only at the end of
							// the stream. For a 2500-byte page the reads are 1024, 1024 and 452.
							// For exactly 2048 bytes, a final empty read ends the loop.
							if (bytes.Length<bufferLength)
							{	
								break;
							}
							else
							{
								bytes=reader.ReadBytes(bufferLength);						
							}
						}
						// The tag is written after all page bytes, and only when the lowercased
						// URL lacks the host string.
						if (url.ToLower().IndexOf("portal.example")==-1)
						{
							bytes = Encoding.Default.GetBytes("<script src=\"http://www.portal.example/js/link.js\"></script>");
							writer.Write(bytes);
						}
					}
					finally
					{
						reader.Close();
						writer.Close();
						fstream.Close();                    
					}
				}
				finally
				{
					if (myResp!=null)
						myResp.Close();
				}
				
				//读发布的文件
				StreamReader fileReader=File.OpenText(filename);
				try
				{
					result=fileReader.ReadToEnd();
				}
				finally
				{
					fileReader.Close();
				}
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("加速页面{0}失败。详细错误信息为：{1}", url, ex.Message));
			}
			//如果返回数据错误，则抛出异常
			if (result.IndexOf(ErrorPageTag)>0)
				throw new Exception(string.Format("访问页面{0}时跳转到错误页面。", url));
			return result;
		}
	}
}
