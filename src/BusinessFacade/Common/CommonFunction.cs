/*
 * Static helpers for the business layer: reading typed appSettings values with fallbacks,
 * normalising directory and URL strings, building a nested directory path from an id, and
 * computing the uppercase hex MD5 of a string that serves as the page content hash.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Configuration;

namespace PageAcc.BusinessFacade
{
	public class CommonFunction
	{
		public CommonFunction()
		{
		}
		/// <summary>
		/// Returns null instead of throwing when the key is missing or its value cannot be
		/// converted to type.
		/// </summary>
		public static object GetAppSettingValue(string key,Type type)
		{
			try
			{
				System.Configuration.AppSettingsReader appReader=new AppSettingsReader();
				return appReader.GetValue(key,type);
			}
			catch(System.Exception)
			{
				return null;
			}

		}
		public static string GetCheckLogTimePointFile()
		{
			try
			{
				return (string)GetAppSettingValue("CheckLogTimePointFile",typeof(string)) ?? @"c:\PageAccLog.dat";

			}
			catch
			{
				return @"c:\PageAccLog.dat";
			}
		}
		public static int GetAlertErrorCount()
		{
			try
			{
				// When the setting is missing, GetAppSettingValue returns null and unboxing it
				// throws, which the catch turns into the default of 1.
				return (int)GetAppSettingValue("AlertErrorCount",typeof(int));

			}
			catch
			{
				return 1;
			}
		}


		
		
		/// <summary>
		/// Appends a trailing backslash when it is missing; an empty string throws
		/// IndexOutOfRangeException.
		/// </summary>
		public static string CheckDir(string dir)
		{
			if (dir[dir.Length-1]!='\\')
				return dir+@"\";
			else
				return dir;
		}

		public static string CheckUrl(string url)
		{
			if (url[url.Length-1]!='/')
				return url+@"/";
			else
				return url;
		}

		public static string GetUrl(string root, string url)
		{
		
			string strreturl="";
		
			if(url.IndexOf("http://")>=0 || url.IndexOf("https://")>=0)
			{
				strreturl=url;
			}
			else
			{
				strreturl=CheckUrl(root)+url;
			}
			if(url.IndexOf("?")>=0)
			{
				strreturl=strreturl+"&reload=1";
			}
			else
			{
				strreturl=strreturl+"?reload=1";
			}
		
			return strreturl;
		}

		/// <summary>
		/// Builds a directory from the id's characters in pairs, leaving out the last two, and
		/// creates it. Example: baseDir "d:\pages" and strId "12345" are padded to "012345", and
		/// characters 0 to 3 give "d:\pages\01\23\". An id of two characters returns baseDir with a
		/// trailing backslash.
		/// </summary>
		public static string GetFileDir(string baseDir,string strId)
		{
			string filedir=baseDir.Trim();
			if(filedir==string.Empty) filedir="\\";
			if(filedir.Substring(filedir.Length-1,1)!="\\") filedir=filedir+"\\";

			string strtmp = strId;
			if (strtmp.Length%2 != 0)
				strtmp = "0" + strtmp;

			for(int i=0;i<strtmp.Length-2;i++)
			{
				if (i>0 && i%2 == 0)
					filedir = filedir + @"\";
				filedir = filedir + strtmp[i];
			}

			if(filedir.Substring(filedir.Length-1,1)!="\\")
			{
				filedir=filedir+@"\";
			}

			if (filedir!=string.Empty && !System.IO.Directory.Exists(filedir))
				System.IO.Directory.CreateDirectory(filedir);
			return filedir;
		}

		public static byte[] ConvertStringToByteArray(string s)
		{
			System.Text.UnicodeEncoding ue=new System.Text.UnicodeEncoding();
			return ue.GetBytes(s);
		}

		/// <summary>
		/// Hashes the UTF-8 bytes and writes each byte as two hex digits, padding single digits
		/// with 0, before uppercasing. The 16 hash bytes always yield 32 characters.
		/// </summary>
		private static string MD5(string str)
		{

			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			byte[] s,bytHash;
			
			string hash = null;
			s = System.Text.Encoding.UTF8.GetBytes(str);
			
			bytHash=md5.ComputeHash(s);
			md5.Clear();
			for(int i=0;i<bytHash.Length;i++)
			{ 
				if(bytHash[i].ToString("x").Length==1)
					hash+="0"+bytHash[i].ToString("x"); 
				else 
					hash+=bytHash[i].ToString("x"); 
			}
			return hash.ToUpper();
		}

		public static string GetHashValue(string s)
		{
			return MD5(s);
		}
		
		/// <summary>
		/// Falls back to 300 seconds when the setting is missing or is not an int.
		/// </summary>
		public static int GetCheckTimeSeconds()
		{
			try
			{
				return (int)CommonFunction.GetAppSettingValue("CheckTimeSeconds",typeof(int));
			}
			catch
			{
				return 300;
			}
		}



		
	}
}
