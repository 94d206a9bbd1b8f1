/*
 * Starts the configuration scan through ThreadManager, waits for Enter, prints one tab-separated
 * status line per thread, then stops all threads.
 */
using System;
using PageAcc.BusinessFacade;

namespace PageAccService
{
	/// <summary>
	/// 页面发布服务：启动配置扫描，按回车键显示线程状态并停止
	/// </summary>
	class Program
	{
		static void Main(string[] args)
		{
			ThreadManager threadManager=new ThreadManager();
			threadManager.StartConfigScan();
			Console.WriteLine("PageAccService 正在运行，按回车键停止。");
			Console.ReadLine();
			foreach (ThreadStatus ts in threadManager.GetThreadStatus())
				Console.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}\t{5}",ts.WebSiteUrl,ts.Description,ts.State,ts.Count,ts.ErrorCount,ts.LastEndTime);
			threadManager.StopAllThreads();
		}
	}
}
