/*
 * This command-line example registers a user, logs in and adds one page configuration for the
 * given url. It then lists that user's pages. A failed registration only prints its message, so an
 * existing user can still log in; a failed login ends the run.
 */
using System;
using PageAcc.BusinessFacade;

namespace Example
{
	/// <summary>
	/// 示例：注册并登录用户，为该用户增加一个全天发布的页面，列出该用户的页面
	/// </summary>
	class Program
	{
		static void Main(string[] args)
		{
			if (args.Length<4)
			{
				Console.WriteLine("用法：Example.exe 用户名 密码 url 保存路径 [复制路径 ...]");
				return;
			}
			string errorMessage;
			if (!UserInfoRules.InsertUserInfo(args[0],args[1],out errorMessage))
				Console.WriteLine(errorMessage);

			int userID;
			bool isAdmin;
			if (!UserInfoRules.UserLogin(args[0],args[1],out userID,out isAdmin,out errorMessage))
			{
				Console.WriteLine(errorMessage);
				return;
			}

			PageConfig pageconfig=new PageConfig();
			pageconfig.Description=args[2];
			pageconfig.Url=args[2];
			pageconfig.StartTime="00:00";
			pageconfig.EndTime="00:00";
			pageconfig.Priority=2;
			pageconfig.TimeInterval=60;
			pageconfig.UserID=userID;
			pageconfig.UserName=args[0];
			// Every argument from the fourth on goes into CopyTo, including the save path.
			for (int i=3;i<args.Length;i++)
				pageconfig.CopyTo.Add(args[i]);
			if (!PageConfigRules.InsertPageConfig(pageconfig))
				Console.WriteLine("增加页面失败！");

			foreach (PageConfig config in PageConfigRules.GetPageConfig(userID))
				Console.WriteLine("{0}\t{1}\t{2}",config.PageID,config.Url,string.Join(";",(string[])config.CopyTo.ToArray(typeof(string))));
		}
	}
}
