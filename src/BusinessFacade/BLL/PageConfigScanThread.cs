/*
 * Runs a background loop that, about once a minute, reloads all page configurations and keeps one
 * PageCreationThread per page in the ThreadManager in step with them. For each config it finds or
 * creates the worker, hands it the fresh config, and then starts or stops it depending on whether
 * the current time falls inside the config's daily window. Afterwards it walks the worker list
 * backwards and removes workers whose page no longer exists. Start and Stop control the loop
 * through the shared active flag, and ThreadManager is expected to be set before Start because
 * every pass dereferences it.
 */
using System;
using System.Collections;

namespace PageAcc.BusinessFacade
{
	public class PageConfigScanThread
	{
		private ArrayList pageConfig;
		private ThreadManager threadManager;
		private System.Threading.Thread scanThread;
		/// <summary>
		/// active keeps the scan loop running. done is true while the loop waits between passes and
		/// false while it scans, which is what State reports.
		/// </summary>
		private bool active;
		private bool done;

		public ArrayList PageConfig
		{
			get { return pageConfig; }
			set { pageConfig = value; }
		}
		public ThreadManager ThreadManager
		{
			get { return threadManager; }
			set { threadManager = value; }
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

		public PageConfigScanThread()
		{
		}

		private void ScanPageConfig()
		{
			while(this.active)
			{
				this.done = false;

				try
				{
					pageConfig = PageConfigRules.GetPageConfig();

					for(int i=0;i<pageConfig.Count;i++)
					{
                        try
						{

                            PageConfig config = (PageConfig)pageConfig[i];
							int threadIndex = threadManager.FindPageThread(config.PageID);
							PageCreationThread thread;
							if (threadIndex >= 0)
								thread = (PageCreationThread)threadManager.PageCreateionThreads[threadIndex];
							else
							{
								thread = new PageCreationThread();
								threadManager.AddPageThread(thread);
							}

							thread.Config = config;

							// The window is built from today's date plus the StartTime and EndTime
							// text, so those strings must parse as times of day such as "08:00". A
							// parse failure is logged and only this config is skipped.
							System.DateTime startTime = System.DateTime.Parse(System.DateTime.Today.ToString("yyyy-MM-dd") + " " + config.StartTime);
							System.DateTime stopTime = System.DateTime.Parse(System.DateTime.Today.ToString("yyyy-MM-dd") + " " + config.EndTime);
							if (stopTime == startTime)
							{
								//如果开始时间等于结束时间，则全天有效
								thread.Start();
							}
							else
							{
								if (stopTime < startTime)
									//如果终止时间小于开始时间，则延后一天
									stopTime = stopTime.AddDays(1);

								System.DateTime dt = DateTime.Now;
								// Example for a 22:00 to 06:00 window: stopTime becomes tomorrow
								// at 06:00. At 23:00 the first test holds, and at 03:00 the second
								// holds because 03:00 is before today's 06:00. At 12:00 neither
								// holds, so the worker is stopped.
								if ((dt >= startTime && dt < stopTime) || dt < stopTime.AddDays(-1))
									thread.Start();
								else
									thread.Stop();
							}
                            
						}
						catch(Exception ex)
						{
							Log.Add(ex.Message);
						}

					}
					// Iterates from the end so that Remove does not shift entries that have not
					// been visited yet.
					for (int i = threadManager.PageCreateionThreads.Count - 1; i >= 0 ; i--)
					{
						try
						{
							PageCreationThread thread = (PageCreationThread)threadManager.PageCreateionThreads[i];
							PageConfig config = PageConfigRules.GetPageConfigByID(thread.Config.PageID);
							if (config == null)
							{
								thread.Stop();
								threadManager.PageCreateionThreads.Remove(thread);
							}
						}
						catch(Exception ex)
						{
							Log.Add(ex.Message);
						}
					}
				}
				catch(Exception ex)
				{
					Log.Add(ex.Message);
				}
				finally
				{
					// Sleeps in one-second steps and checks active each time, so Stop ends the
					// wait within about a second instead of after the full 60.
					this.done = true;

					//wait for specified time(60S)
					for(int i = 0 ; i < 60 ; i++)
					{
						if (!this.active)
						{
							break;
						}
						else
						{
							System.Threading.Thread.Sleep(1000);
						}
					}
				}
			}
		}

		/// <summary>
		/// Does nothing when the loop thread already exists, so repeated calls never start a second
		/// scanner.
		/// </summary>
		public void Start()
		{
			if(this.scanThread == null)
			{
				this.active = true;
				this.scanThread = new System.Threading.Thread( new System.Threading.ThreadStart(this.ScanPageConfig) );
				this.scanThread.Start();
			}
		}

		/// <summary>
		/// Clears active first so the loop would exit on its own, then aborts the thread and waits
		/// for it. scanThread is left null so that Start can run again.
		/// </summary>
		public void Stop()
		{
			this.active = false;

			if(this.scanThread != null)
			{
				this.scanThread.Abort();
				this.scanThread.Join();
				this.scanThread = null;
			}
		}
	}
}
