/*
 * Exercises the database-backed business rules against the configured connection string: user
 * registration, login and password change through UserInfoRules, then a page configuration's
 * insert, read, update, run-status and delete cycle through PageConfigRules. Each test makes its
 * own keys, a GUID user name or a random user ID, and later steps read back rows written by
 * earlier ones.
 */
using System;
using System.Data;
using PageAcc.BusinessFacade;
using VelveVia;
using Xunit;

// 所有测试共用测试输出目录中的 config.dat
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PageAcc.Tests
{
	public class DatabaseTests
	{
		[Fact]
		public void RegisterLogInAndChangePassword()
		{
			// Format "N" gives 32 hex digits without hyphens, so the duplicate-name check on the
			// second insert can only hit the row made here.
			string name = "user" + Guid.NewGuid().ToString("N");
			string err;
			int userID;
			bool isAdmin;
			Assert.True(UserInfoRules.InsertUserInfo(name, "pw", out err), err);
			Assert.False(UserInfoRules.InsertUserInfo(name, "pw", out err));
			Assert.Equal("用户已经存在，请重新输入！", err);
			DataSet ds;
			// Reads the raw column through OleDBCommon to prove the stored password is not the
			// plain text "pw".
			Assert.True(OleDBCommon.ExecuteDataset("select [Password] from PAGEACC_UserInfo where UserName='" + name + "'", AppSettings.ConnectionString, out ds, out err), err);
			Assert.NotEqual("pw", ds.Tables[0].Rows[0][0].ToString());

			// An unknown name (name + "x") must report "user does not exist", while a known name
			// with a wrong password must report "wrong password".
			Assert.False(UserInfoRules.UserLogin(name + "x", "pw", out userID, out isAdmin, out err));
			Assert.Equal("用户不存在！", err);
			Assert.False(UserInfoRules.UserLogin(name, "wrong", out userID, out isAdmin, out err));
			Assert.Equal("密码错误！", err);
			Assert.True(UserInfoRules.UserLogin(name, "pw", out userID, out isAdmin, out err), err);
			// A fresh registration gets a positive ID and no admin rights.
			Assert.True(userID > 0);
			Assert.False(isAdmin);

			// After the update the old password must be refused and the new one accepted.
			Assert.True(UserInfoRules.UpdatePassword(name, "new"));
			Assert.False(UserInfoRules.UserLogin(name, "pw", out userID, out isAdmin, out err));
			Assert.True(UserInfoRules.UserLogin(name, "new", out userID, out isAdmin, out err), err);
		}

		[Fact]
		public void PageConfigLifecycle()
		{
			// The random ID starts at 1,000,000 so GetPageConfig(userID) should return only the
			// row inserted here, which Assert.Single on the next read enforces.
			int userID = new Random().Next(1000000, int.MaxValue);
			PageConfig config = new PageConfig();
			config.Description = "page";
			config.Url = "http://127.0.0.1/a.aspx";
			config.StartTime = "08:00";
			config.EndTime = "20:00";
			config.Priority = 2;
			config.TimeInterval = 60;
			config.UserID = userID;
			config.UserName = "owner";
			// The three CopyTo paths must come back in the same order they were added.
			config.CopyTo.Add(@"c:\pages\a.html");
			config.CopyTo.Add(@"d:\copy1\a.html");
			config.CopyTo.Add(@"d:\copy2\a.html");
			Assert.True(PageConfigRules.InsertPageConfig(config));

			PageConfig saved = (PageConfig)Assert.Single(PageConfigRules.GetPageConfig(userID));
			Assert.Equal(new object[] { @"c:\pages\a.html", @"d:\copy1\a.html", @"d:\copy2\a.html" }, saved.CopyTo.ToArray());
			Assert.Equal(0, saved.RunCount);

			saved.Url = "http://127.0.0.1/b.aspx";
			Assert.True(PageConfigRules.UpdatePageConfig(saved));
			Assert.Equal("http://127.0.0.1/b.aspx", PageConfigRules.GetPageConfigByID(saved.PageID).Url);

			// One second of slack lets a LastRunTime stamped within the current second still fall
			// inside the window.
			DateTime before = DateTime.Now.AddSeconds(-1);
			// After one UpdateStatus and one UpdateStatusOnError, the hash is kept and RunCount
			// and ErrorCount are each 1.
			Assert.True(PageConfigRules.UpdateStatus(saved.PageID, "ABC123"));
			Assert.True(PageConfigRules.UpdateStatusOnError(saved.PageID));
			PageConfig run = PageConfigRules.GetPageConfigByID(saved.PageID);
			Assert.Equal("ABC123", run.HashCode);
			Assert.Equal("ABC123", PageConfigRules.GetHashCode(saved.PageID));
			Assert.Equal(1, run.RunCount);
			Assert.Equal(1, run.ErrorCount);
			Assert.True(run.LastRunTime >= before && run.LastRunTime <= DateTime.Now);

			// Once deleted, lookup by ID returns null rather than throwing.
			Assert.True(PageConfigRules.DeletePageConfigByID(saved.PageID));
			Assert.Null(PageConfigRules.GetPageConfigByID(saved.PageID));
		}
	}
}
