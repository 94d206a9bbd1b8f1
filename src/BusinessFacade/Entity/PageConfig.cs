/*
 * Holds one PAGEACC_Config row as public fields. CopyTo holds the save path at index 0 followed by
 * extra copy targets, and PageConfigRules maps it to and from the SavePath and CopyPath columns.
 */
using System;
using System.Collections;
namespace PageAcc.BusinessFacade
{
	public class PageConfig
	{
		public int PageID;
		public string Url;
		public string Description;
		public string SavePath;
		public int Priority;
		public int TimeInterval;
		public string StartTime;
		public string EndTime;
		public string HashCode;
		public string UserName;
		public int UserID;
		public int RunCount;
		public DateTime LastRunTime;
        public int ErrorCount;
        public ArrayList CopyTo=new ArrayList(1);
		public PageConfig()
		{
		}
	}
}
