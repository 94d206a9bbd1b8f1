/*
 * Keeps one page refreshed on its own thread. Each cycle downloads the page's Url into CopyTo[0]
 * through WebPageAccess and hashes the content. When the hash differs from the one stored for the
 * page, it copies the saved file to every other CopyTo target. The outcome is written back through
 * PageConfigRules, either UpdateStatus with the new hash or UpdateStatusOnError, and then the
 * thread sleeps TimeInterval seconds. Config must be set before Start, because both the thread
 * priority and the loop read it; the scan thread replaces Config on every pass while the worker
 * keeps running.
 */
using System;
using System.IO;
using System.Threading;

namespace PageAcc.BusinessFacade
{
	public class PageCreationThread
	{
		private PageConfig config;

		private int count;					// 执行次数
		private bool active;
		private System.DateTime startTime;
		private System.DateTime stopTime;

		private System.DateTime lastBeginTime;
		private System.DateTime lastEndTime;

		private System.Threading.Thread pageThread;
		private int errorCount;
		

		private bool done;

        public PageConfig Config{
            get{return config;}
            set{config=value;}
        }

        public int Count
		{
			get { return count; }
		}

		public bool Active
		{
			get { return active; }
		}

		public System.DateTime StartTime
		{
			get { return startTime; }
		}

		public System.DateTime StopTime
		{
			get { return stopTime; }
		}
		
		public System.DateTime LastBeginTime
		{
			get { return lastBeginTime; }
		}

		public System.DateTime LastEndTime
		{
			get { return lastEndTime; }
		}
		public System.Threading.ThreadPriority Priority
		{
			get{ return GetPriority();}
		}
		public string State
		{
			get 
			{
				if (this.active)
					if (this.done)
						return "已启动等待中";
					else
						return "正在执行";
				else
					return "已停止";
			}
		}

		public int ErrorCount
		{
			get { return errorCount; }
		}

		public PageCreationThread()
		{
		}

		/// <summary>
		/// Maps config.Priority onto ThreadPriority by clamping it to the range Lowest..Highest
		/// (0..4). Example: 7 becomes Highest, -2 becomes Lowest, and 2 stays Normal.
		/// </summary>
		private System.Threading.ThreadPriority GetPriority()
		{
			int priority=config.Priority;
			if(priority<(int)ThreadPriority.Lowest)
				priority=(int)ThreadPriority.Lowest;
			else if(priority>(int)ThreadPriority.Highest)
				priority=(int)ThreadPriority.Highest;
			return (ThreadPriority)priority;
            
		}

		/// <summary>
		/// These counters reset each time the thread starts, so Count and ErrorCount describe only
		/// the current run and not the database's RunCount and ErrorCount.
		/// </summary>
		private void CreatePage()
		{
			this.startTime = System.DateTime.Now;
			this.count = 0;
			this.errorCount = 0;

			WebPageAccess wpa = new WebPageAccess();

			while(this.active)
			{
				this.done = false;

				try
				{
					this.lastBeginTime = System.DateTime.Now;

					//第一步  ---------------取得网页
					string content;
					string newHashCode=string.Empty;
					string oldHashCode=string.Empty;
					// A failure to read the old hash is swallowed. oldHashCode then stays empty,
					// and since the MD5 text is never empty, the copies are made.
					try
					{
						oldHashCode=PageConfigRules.GetHashCode(config.PageID);
					}
					catch
					{
					}
					
					try
					{
						
						wpa.URL = config.Url;
						// CopyTo[0] is the primary save path, and its directory is created if
						// missing before the page is written there.
						string path=config.CopyTo[0].ToString();
						string strDir=Path.GetDirectoryName(path);
						if(!Directory.Exists(strDir)) Directory.CreateDirectory(strDir);
						content = wpa.WriteHtml(path);
						newHashCode=CommonFunction.GetHashValue(content);
						try
						{
							// Copies are made only when the content has changed since the last
							// stored hash. An unchanged page is still rewritten to CopyTo[0], but
							// it is not copied again.
							if (newHashCode!=oldHashCode)
							{
								for(int i=1;i<config.CopyTo.Count;i++)
								{
									// Each copy target has its own try, so a failing target is
									// logged and counted without stopping the others.
									try
									{
										string targetfile=config.CopyTo[i].ToString();
										string targetpath=Path.GetDirectoryName(targetfile);
										if(!Directory.Exists(targetpath)) Directory.CreateDirectory(targetpath);
										System.IO.File.Copy(path,targetfile,true);
									}
									catch(System.Exception tex)
									{
										this.errorCount++;
										Log.Add(tex.Message,config.Url,"");
									}
								}
							}
						}
						finally
						{
							// Runs even if the copy step throws, so the new hash and the RunCount
							// increment are stored whenever the download itself succeeded.
							PageConfigRules.UpdateStatus(config.PageID,newHashCode );
						}
					}
					catch(System.Exception ex)
					{
						// A failed download or hash does not store a hash, so the next cycle
						// compares against the previously stored value.
						this.errorCount++;
						PageConfigRules.UpdateStatusOnError(config.PageID);
						Log.Add(ex.Message,config.Url,"");
					}
					
                this.lastEndTime = System.DateTime.Now;
				this.count++;
			

				}
				catch(Exception)
				{
					this.errorCount++;
				}
				finally
				{
					// Waits TimeInterval seconds in one-second steps and checks active each time,
					// so Stop is noticed within about a second. A TimeInterval of zero or less
					// starts the next cycle immediately.
					this.done = true;

					//wait for specified time
					for(int i = 0 ; i < this.config.TimeInterval ; i++)
					{
						if (!this.active)
							break;
						else
							System.Threading.Thread.Sleep(1000);
					}
				}
			}
			this.stopTime = System.DateTime.Now;
		}

        /// <summary>
        /// Creates the worker only once. The priority is read from Config at this point and does
        /// not follow later changes to Config.
        /// </summary>
        public void Start()
        {
            if (pageThread==null)
            {
                active=true;
                pageThread= new System.Threading.Thread(new ThreadStart(this.CreatePage));
                pageThread.Priority = this.Priority;
                pageThread.Start();
            }
        }

        /// <summary>
        /// Clears active, aborts and joins the worker, and then nulls pageThread so that a later
        /// Start creates a fresh thread.
        /// </summary>
        public void Stop()
        {
            active=false;
            if(pageThread != null)
            {
                pageThread.Abort();
                pageThread.Join();
                pageThread = null;
            }
        }

	}
}
