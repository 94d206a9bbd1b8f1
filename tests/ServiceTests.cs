using System;
using System.Collections;
using System.IO;
using System.Threading;
using PageAcc.BusinessFacade;
using VelveVia;
using Xunit;

namespace PageAcc.Tests
{
	public class ServiceTests
	{
		/// <summary>
		/// The service appends this script tag after the fetched HTML before saving.
		/// </summary>
		const string LinkScript = "<script src=\"http://www.portal.example/js/link.js\"></script>";
		string dir = Path.Combine(Path.GetTempPath(), "pageacc" + Guid.NewGuid().ToString("N"));

		public ServiceTests()
		{
			Directory.CreateDirectory(dir);
			string err;
			Assert.True(OleDBCommon.ExecuteNonQuery("delete from PAGEACC_Config", AppSettings.ConnectionString, out err), err);
		}

		/// <summary>
		/// Builds a file URI under dir with a one-unit interval and inserts it, then takes the last
		/// row returned as the new page so the caller gets its assigned PageID.
		/// </summary>
		PageConfig AddPage(string source, string startTime, string endTime, params string[] paths)
		{
			PageConfig config = new PageConfig();
			config.Url = new Uri(Path.Combine(dir, source)).AbsoluteUri;
			config.Description = source;
			config.StartTime = startTime;
			config.EndTime = endTime;
			config.Priority = 2;
			config.TimeInterval = 1;
			foreach (string path in paths)
				config.CopyTo.Add(Path.Combine(dir, path));
			Assert.True(PageConfigRules.InsertPageConfig(config));
			ArrayList pages = PageConfigRules.GetPageConfig();
			return (PageConfig)pages[pages.Count - 1];
		}

		/// <summary>
		/// Polls every 100 ms, at most 100 times, and returns the last row read even if done was
		/// never met or the row is still null, so callers assert afterwards.
		/// </summary>
		static PageConfig WaitFor(int pageID, Func<PageConfig, bool> done)
		{
			PageConfig row = null;
			for (int i = 0; i < 100 && (row == null || !done(row)); i++)
			{
				Thread.Sleep(100);
				row = PageConfigRules.GetPageConfigByID(pageID);
			}
			return row;
		}

		[Fact]
		public void PublishesPageAndCopy()
		{
			File.WriteAllText(Path.Combine(dir, "page.html"), "<html>page</html>");
			// Equal start and end times are expected to let the page run at any hour.
			PageConfig page = AddPage("page.html", "08:00", "08:00", "save.html", @"copy\page.html");

			ThreadManager manager = new ThreadManager();
			manager.StartConfigScan();
			PageConfig row = WaitFor(page.PageID, r => r.RunCount >= 1);
			// The status is captured while running; after StopAllThreads the same entry must read
			// "stopped".
			ThreadStatus status = (ThreadStatus)Assert.Single(manager.GetThreadStatus());
			manager.StopAllThreads();

			Assert.True(row.RunCount >= 1);
			Assert.Equal(page.Url, status.WebSiteUrl);
			Assert.Equal("已停止", ((ThreadStatus)manager.GetThreadStatus()[0]).State);
			string saved = File.ReadAllText(Path.Combine(dir, "save.html"));
			// The copy must match the saved file, and the stored hash must be the hash of that
			// saved text.
			Assert.Equal("<html>page</html>" + LinkScript, saved);
			Assert.Equal(saved, File.ReadAllText(Path.Combine(dir, "copy", "page.html")));
			Assert.Equal(CommonFunction.GetHashValue(saved), PageConfigRules.GetHashCode(page.PageID));
		}

		[Fact]
		public void PageOutsideItsWindowStaysStoppedAndMissingPageCountsErrors()
		{
			File.WriteAllText(Path.Combine(dir, "page.html"), "<html>page</html>");
			// A window starting two hours ahead must keep this page's thread stopped and its file
			// unwritten.
			PageConfig later = AddPage("page.html", DateTime.Now.AddHours(2).ToString("HH:mm"), DateTime.Now.AddHours(3).ToString("HH:mm"), "later.html");
			PageConfig missing = AddPage("missing.html", "00:00", "00:00", "missing.html");

			ThreadManager manager = new ThreadManager();
			manager.StartConfigScan();
			PageConfig row = WaitFor(missing.PageID, r => r.ErrorCount >= 1);
			// FindPageThread returns an index into the GetThreadStatus list.
			ThreadStatus laterStatus = (ThreadStatus)manager.GetThreadStatus()[manager.FindPageThread(later.PageID)];
			manager.StopAllThreads();

			Assert.True(row.ErrorCount >= 1);
			Assert.Equal("已停止", laterStatus.State);
			Assert.False(File.Exists(Path.Combine(dir, "later.html")));
		}

		[Fact]
		public void WriteHtmlRefusesErrorPage()
		{
			File.WriteAllText(Path.Combine(dir, "error.html"), "<html>Microsoft OLE DB Provider for ODBC Drivers</html>");
			WebPageAccess access = new WebPageAccess();
			access.URL = new Uri(Path.Combine(dir, "error.html")).AbsoluteUri;
			// Text matching the ODBC provider error makes WriteHtml throw a plain Exception saying
			// the page redirected to an error page.
			Exception ex = Assert.Throws<Exception>(() => access.WriteHtml(Path.Combine(dir, "out.html")));
			Assert.Equal(string.Format("访问页面{0}时跳转到错误页面。", access.URL), ex.Message);
		}

		[Fact]
		public void LogAddIsReadBack()
		{
			string message = "message " + Guid.NewGuid();
			Log.Add(message);
			// The message must appear in today's log document, so Add writes to the log read back
			// for DateTime.Today.
			Assert.Contains(message, Log.GetLogXmlDoc(DateTime.Today).OuterXml);
		}
	}
}
