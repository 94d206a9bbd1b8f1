/*
 * Supplies process-wide settings. The OLE DB connection string points at config.dat in the
 * executing assembly's directory. LogPath is a log folder beside that file, created when missing,
 * and ServerID comes from the application configuration.
 */
using System;
using VelveVia;

namespace PageAcc.BusinessFacade
{
	public class AppSettings
	{
		public AppSettings()
		{
		}
		/// <summary>
		/// Rebuilt on every read from the executing assembly's directory; any failure surfaces as
		/// an exception with a fixed message.
		/// </summary>
		public static string ConnectionString
		{
			get
			{
				try
				{	
					System.Reflection.Assembly asmb;
					asmb=System.Reflection.Assembly.GetExecutingAssembly();
					string strpath=System.IO.Path.GetDirectoryName(asmb.Location)+@"\config.dat";
					return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+strpath+";Persist Security Info=False;Jet OLEDB:Database Password=<database-password>;";
				}
				catch
				{
					throw new Exception("获取连接串的过程中发生系统错误！");
				}
			}
		}	
		
		public static string LogPath
		{
			get
			{
				try
				{
					System.Reflection.Assembly asmb;
					asmb=System.Reflection.Assembly.GetExecutingAssembly();
					string strpath=System.IO.Path.GetDirectoryName(asmb.Location)+@"\log\";
					if (!System.IO.Directory.Exists(strpath))
						System.IO.Directory.CreateDirectory(strpath);
					return strpath;
				}
				catch
				{
					throw new Exception("获取日志目录的过程中发生系统错误");
				}
			}
		}

		/// <summary>
		/// Returns null rather than "1" when the key is simply absent; the fallback applies only if
		/// reading the configuration throws.
		/// </summary>
		public static string ServerID
		{
			get
			{
				try
				{
					return System.Configuration.ConfigurationSettings.AppSettings["ServerID"];
				}
				catch
				{
					return "1";
				}
			}
		}

	}

}
