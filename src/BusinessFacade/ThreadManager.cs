/*
 * Keeps one configuration-scan thread and a list of page-creation threads, and reports on them.
 * StartConfigScan creates the scan thread and hands it this manager, through which page threads
 * are found by page ID, added, and removed by list index. StopAllThreads stops the scan thread
 * first, then each page thread in list order. GetThreadStatus turns the list into ThreadStatus
 * snapshots. PageConfig and StopAllThreads dereference the scan thread, so StartConfigScan must
 * run before either of them.
 */
using System;
using System.Collections;

namespace PageAcc.BusinessFacade
{
	/// <summary>
	/// 线程管理类
	/// </summary>
	public class ThreadManager
	{
		//扫描线程
		PageConfigScanThread scanThread;
		//页面创建线程
		ArrayList pageCreationThreads=new ArrayList(1);

		public ThreadManager()
		{
		}

		public ArrayList PageCreateionThreads
		{
			get{return pageCreationThreads;}
		}

		public ArrayList PageConfig
		{
			get{return scanThread.PageConfig;}
		}

		#region 线程及配置管理

		/// <summary>
		/// 查找页面线程
		/// </summary>
		/// <param name="PageID">页面ID</param>
		public int FindPageThread(int PageID)
		{
			// A linear scan by page ID in which the first match wins, so with duplicate IDs the
			// later entries are never found. It returns -1 when the ID is absent, and that result
			// must be checked before it goes to RemovePageThread, because RemoveAt(-1) throws.
			for (int i=0;i<pageCreationThreads.Count;i++)
			{
				PageCreationThread thread=(PageCreationThread)pageCreationThreads[i];
				if (PageID==thread.Config.PageID)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// 增加页面线程
		/// </summary>
		public void AddPageThread(PageCreationThread pageThread)
		{
			pageCreationThreads.Add(pageThread);
		}

		/// <summary>
		/// 删除页面线程
		/// </summary>
		public void RemovePageThread(int index)
		{
			pageCreationThreads.RemoveAt(index);
		}

		#endregion

		#region 线程管理

		/// <summary>
		/// 开始发布页面
		/// </summary>
		public void StartConfigScan()
		{
			Log.Add("Start PageAccService");
			scanThread=new PageConfigScanThread();
			scanThread.ThreadManager=this;
			scanThread.Start();
		}
		
		/// <summary>
		/// 停止所有线程
		/// </summary>
		public void StopAllThreads()
		{
			Log.Add("Stop PageAccService");
			scanThread.Stop();
			for (int i=0; i<pageCreationThreads.Count; i++)
				((PageCreationThread)pageCreationThreads[i]).Stop();
		}

		/// <summary>
		/// 取得线程的状态
		/// </summary>
		public ArrayList GetThreadStatus()
		{
			ArrayList result=new ArrayList();
			ThreadStatus ts=null;
			foreach (PageCreationThread thread in pageCreationThreads)
			{
				try
				{
					// Each thread gets a fresh record. If reading any property throws, the error
					// is logged and that thread is left out, so the result can be shorter than the
					// list.
					ts=new ThreadStatus();
					ts.WebSiteUrl=thread.Config.Url;
					ts.Description=thread.Config.Description;
					// Every record gets PageCount 1 and an empty FileName.
					ts.PageCount=1;
					ts.Priority=thread.Priority.ToString();
					ts.StartTime=thread.Config.StartTime;
					ts.EndTime=thread.Config.EndTime;
					ts.TimeInterval=thread.Config.TimeInterval;
					ts.FileName="";
					ts.State=thread.State;
					ts.Count=thread.Count;
					ts.ThreadStartTime=thread.StartTime;
					ts.ThreadStopTime=thread.StopTime;
					ts.LastBeginTime=thread.LastBeginTime;
					ts.LastEndTime=thread.LastEndTime;
					ts.ErrorCount=thread.ErrorCount;
					ts.PageID=thread.Config.PageID;
					result.Add(ts);
				}
				catch(Exception ex)
				{
					Log.Add(ex.Message);
				}
			}
			return result;
		}
		#endregion

	}

	public class ThreadStatus
	{
		public string WebSiteUrl;
		public string Description;
		public int PageCount;
		public string Priority;
		public string StartTime;
		public string EndTime;
		public int TimeInterval;
		public string FileName;
		//追加内容
		public string State;
		public int Count;
		public DateTime ThreadStartTime;
		public DateTime ThreadStopTime;
		public DateTime LastBeginTime;
		public DateTime LastEndTime;
		public int ErrorCount;
		public int PageID;
	}
}
