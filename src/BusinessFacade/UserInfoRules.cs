/*
 * Stores and checks user credentials in the PAGEACC_UserInfo table through OleDBCommon.
 * InsertUserInfo rejects an existing name and otherwise inserts a freshly salted hash.
 * UpdatePassword rehashes with a new salt. UserLogin reads the stored string, takes its salt back
 * out and recomputes the hash to compare. All three share HashPassword, and the login check
 * depends on its 48-character format.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Security.Cryptography;
using VelveVia;

namespace PageAcc.BusinessFacade
{
	/// <summary>
	/// 用户业务操作类
	/// </summary>
	public class UserInfoRules
	{
		public UserInfoRules()
		{
		}

		/// <summary>
		/// 插入用户信息
		/// </summary>
		/// <param name="UserName">用户名</param>
		/// <param name="Password">密码</param>
		/// <param name="ErrorMessage">错误信息</param>
		/// <returns>成功：返回true；失败：返回false。</returns>
		public static bool InsertUserInfo(string UserName, string Password, out string ErrorMessage)
		{
			ErrorMessage = "";
			//验证用户名
			string strSql="select * from PAGEACC_UserInfo where UserName = @UserName";
			OleDbParameter[] prams=new OleDbParameter[1];
			prams[0]=new OleDbParameter("@UserName", UserName);
			DataSet myDs;
			// The insert runs when this lookup finds no row. If the lookup itself returns false,
			// the existence check is passed over and the insert is still attempted.
			if (OleDBCommon.ExecuteDataset(strSql, AppSettings.ConnectionString, ref prams, out myDs, out ErrorMessage) && myDs.Tables[0].Rows.Count>0)
			{
				ErrorMessage = "用户已经存在，请重新输入！";
				return false;
			}
			strSql="insert into PAGEACC_UserInfo(UserName,[Password],AddTime,UpdateTime)values(@UserName,@Password,@AddTime,@UpdateTime);";
			OleDbParameter[] paraNew=new OleDbParameter[4];
			paraNew[0]=new OleDbParameter("@UserName", UserName);
			// A null salt makes HashPassword draw a new random one, so two users with the same
			// password store different strings.
			paraNew[1]=new OleDbParameter("@Password", HashPassword(Password, null));
			paraNew[2]=new OleDbParameter("@AddTime", DateTime.Now);
			paraNew[3]=new OleDbParameter("@UpdateTime", DateTime.Now);
			return OleDBCommon.ExecuteNonQuery(strSql, AppSettings.ConnectionString, ref paraNew, out ErrorMessage);
		}

		/// <summary>
		/// 修改用户密码
		/// </summary>
		/// <param name="UserName">用户名</param>
		/// <param name="Password">密码</param>
		/// <returns>成功：返回true；失败：返回false。</returns>
		public static bool UpdatePassword(string UserName, string Password)
		{
			string strSql="update PAGEACC_UserInfo set [Password]=@Password,UpdateTime=@UpdateTime where UserName=@UserName";

			// OLE DB binds these parameters by position, so the array order must match the
			// placeholder order in the SQL: Password, UpdateTime, UserName. The 50-character size
			// holds the 48-character hash.
			OleDbParameter[] paraConfig=new OleDbParameter[3];
			paraConfig[0]=new OleDbParameter("@Password", OleDbType.VarChar, 50);
			paraConfig[0].Value=HashPassword(Password, null);
			paraConfig[1]=new OleDbParameter("@UpdateTime", OleDbType.Date);
			paraConfig[1].Value=DateTime.Now;
			paraConfig[2]=new OleDbParameter("@UserName", OleDbType.VarChar, 50);
			paraConfig[2].Value=UserName;
			string errorMessage;
			return OleDBCommon.ExecuteNonQuery(strSql, AppSettings.ConnectionString, ref paraConfig, out errorMessage);
		}

		/// <summary>
		/// 用户登录
		/// </summary>
		/// <param name="UserName">用户名</param>
		/// <param name="Password">密码</param>
		/// <param name="UserID">用户ID</param>
		/// <param name="IsAdmin">是否为管理员</param>
		/// <param name="ErrorMessage">错误信息</param>
		/// <returns>成功：返回true；失败：返回false。</returns>
		public static bool UserLogin(string UserName, string Password, out int UserID, out bool IsAdmin, out string ErrorMessage)
		{
			ErrorMessage="";
			UserID=0;
			IsAdmin=false;
			//查询用户是否存在
			string strSql="select * from PAGEACC_UserInfo where UserName=@UserName";
			OleDbParameter[] prams=new OleDbParameter[1];
			prams[0]=new OleDbParameter("@UserName", UserName);
			DataSet myDs;
			if (OleDBCommon.ExecuteDataset(strSql, AppSettings.ConnectionString, ref prams, out myDs, out ErrorMessage))
			{
				if (myDs.Tables[0].Rows.Count==0)
				{
					ErrorMessage="用户不存在！";
					return false;
				}
				string savedPassword=myDs.Tables[0].Rows[0]["Password"].ToString();
				// The stored value is 24 Base64 characters of salt followed by 24 of hash. Any
				// other length is refused before Substring and FromBase64String run on it.
				// Rehashing with the decoded salt reproduces the whole 48-character string only
				// when the password matches.
				if (savedPassword.Length!=48 || HashPassword(Password, Convert.FromBase64String(savedPassword.Substring(0, 24)))!=savedPassword)
				{
					ErrorMessage="密码错误！";
					return false;
				}
				UserID=int.Parse(myDs.Tables[0].Rows[0]["UserID"].ToString());
				// This is a direct cast, so a DBNull IsAdmin value throws InvalidCastException
				// here.
				IsAdmin=(bool)myDs.Tables[0].Rows[0]["IsAdmin"];
				return true;
			}
			// This line is reached only when the query fails, and the message from OleDBCommon is
			// replaced by this generic one.
			ErrorMessage="系统错误！";
			return false;
		}

		/// <summary>
		/// 密码加盐散列（PBKDF2）
		/// </summary>
		/// <param name="Password">密码</param>
		/// <param name="Salt">盐，为null时随机生成</param>
		/// <returns>盐与散列值的Base64串，共48位</returns>
		private static string HashPassword(string Password, byte[] Salt)
		{
			// Uses an 18-byte salt and 10000 iterations of PBKDF2 with SHA-256. A null salt draws
			// random bytes, while a given salt makes the derivation repeatable for the login
			// check.
			Rfc2898DeriveBytes pbkdf2=Salt==null ? new Rfc2898DeriveBytes(Password, 18, 10000, HashAlgorithmName.SHA256) : new Rfc2898DeriveBytes(Password, Salt, 10000, HashAlgorithmName.SHA256);
			// 18 bytes encode to exactly 24 Base64 characters with no padding (18/3*4). Salt plus
			// an 18-byte hash therefore gives 24+24 = 48 characters, which UserLogin splits at 24.
			return Convert.ToBase64String(pbkdf2.Salt)+Convert.ToBase64String(pbkdf2.GetBytes(18));
		}
	}
}
