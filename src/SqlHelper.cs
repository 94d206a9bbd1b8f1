/*
 * Thin wrappers over SqlClient that run one statement or stored procedure per call on a new
 * connection. Every method returns true on success and false on any exception, with errorMessage
 * holding the exception text. On success, the non-query variants put the affected-row count, as a
 * string, into errorMessage. The query variants hand back a non-null DataSet, empty if the call
 * failed. Parameter arrays are added to the command as they are, so output values can be read from
 * the same objects afterwards.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace VelveVia
{
	public class SQLCommon
	{

		/// <summary>
		/// 执行不返回数据集的Sql语句
		/// </summary>
		/// <param name="sql">Sql语句</param>
		/// <param name="connectionString">连接字符串</param>
		/// <param name="errorMessage">返回的错误的消息</param>
		/// <returns>成功为true失败为false</returns>
		public static bool ExecuteNonQuery(string sql, string connectionString, out string errorMessage)
		{
			bool result = false;
			errorMessage = "";
			SqlConnection conn = new SqlConnection(connectionString);
			try
			{
				SqlCommand sqlcmd = new SqlCommand(sql, conn);
				conn.Open();
				// errorMessage doubles as the result here: it holds the row count, for example "3"
				// after three rows change, or "-1" for statements that report no count.
				errorMessage = sqlcmd.ExecuteNonQuery().ToString();
				result = true;
			}
			catch (Exception ex)
			{
				errorMessage = ex.ToString();
			}
			finally
			{
				// Close runs only if Open succeeded, since a failed Open leaves the state other
				// than Open.
				if (conn.State==ConnectionState.Open)
					conn.Close();
			}
			return result;
		}

		/// <summary>
		/// 带参数执行不返回数据集的Sql语句
		/// </summary>
		/// <param name="sql">Sql语句</param>
		/// <param name="sqlParameters">参数组</param>
		/// <param name="connectionString">连接字符串</param>
		/// <param name="errorMessage">返回的错误消息</param>
		/// <returns>成功为true失败为false</returns>
		public static bool ExecuteNonQuery(string sql, string connectionString, ref SqlParameter[] sqlParameters, out string errorMessage)
		{
			bool result = false;
			errorMessage = "";
			SqlConnection conn = new SqlConnection(connectionString);
			try
			{
				SqlCommand sqlcmd = new SqlCommand(sql, conn);
				// The loop sits inside the try, so a null array is caught and reported as false.
				// Each SqlParameter joins this command's collection, and adding the same objects
				// to another call's command throws, so callers need new parameters each time.
				for (int i=0; i<sqlParameters.Length; i++)
					sqlcmd.Parameters.Add(sqlParameters[i]);
				conn.Open();
				errorMessage = sqlcmd.ExecuteNonQuery().ToString();
				result = true;
			}
			catch (Exception ex)
			{
				errorMessage = ex.ToString();
			}
			finally
			{
				if (conn.State==ConnectionState.Open)
					conn.Close();
			}
			return result;
		}

		/// <summary>
		/// 执行返回数据集的无参Sql语句
		/// </summary>
		public static bool ExecuteDataset(string sql, string connectionString, out DataSet ds, out string errorMessage)
		{
			bool result = false;
			errorMessage = "";
			// The DataSet is assigned before the try, so callers get an empty DataSet rather than
			// null when the query fails.
			ds = new DataSet();
			SqlConnection conn = new SqlConnection(connectionString);
			try
			{
				SqlDataAdapter sqlap = new SqlDataAdapter();
				sqlap.SelectCommand = new SqlCommand(sql, conn);
				// The connection is never opened explicitly. Fill opens the closed connection and
				// closes it again, so the finally check normally finds it closed.
				sqlap.Fill(ds);
				result = true;
			}
			catch (Exception ex)
			{
				errorMessage = ex.ToString();
			}
			finally
			{
				if (conn.State==ConnectionState.Open)
					conn.Close();
			}
			return result;
		}

		/// <summary>
		/// 执行有参数的返回一个数据集的Sql语句
		/// </summary>
		public static bool ExecuteDataset(string sql, string connectionString, ref SqlParameter[] sqlParameters, out DataSet ds, out string errorMessage)
		{
			bool result = false;
			errorMessage = "";
			ds = new DataSet();
			SqlConnection conn = new SqlConnection(connectionString);
			try
			{
				SqlDataAdapter sqlap = new SqlDataAdapter();
				sqlap.SelectCommand = new SqlCommand(sql, conn);
				for (int i=0; i<sqlParameters.Length; i++)
					sqlap.SelectCommand.Parameters.Add(sqlParameters[i]);
				sqlap.Fill(ds);
				result = true;
			}
			catch (Exception ex)
			{
				errorMessage = ex.ToString();
			}
			finally
			{
				if (conn.State==ConnectionState.Open)
					conn.Close();
			}
			return result;
		}

		/// <param name="procedureName">存储过程名称</param>
		/// <param name="connectionString">连接字符串</param>
		/// <param name="sqlParameters">参数</param>
		/// <param name="ds">输出结果集</param>
		/// <param name="errorMessage">错误信息</param>
		public static bool ExecuteStoredProcedure(string procedureName, string connectionString, ref SqlParameter[] sqlParameters, out DataSet ds, out string errorMessage)
		{
			bool result = false;
			errorMessage = "";
			ds = new DataSet();
			SqlConnection conn = new SqlConnection(connectionString);
			try
			{
				SqlDataAdapter sqlap = new SqlDataAdapter();
				sqlap.SelectCommand = new SqlCommand(procedureName, conn);
				// procedureName is the procedure's name rather than SQL text. Its result sets fill
				// the DataSet as tables named Table, Table1 and so on.
				sqlap.SelectCommand.CommandType = CommandType.StoredProcedure;
				for (int i=0; i<sqlParameters.Length; i++)
					sqlap.SelectCommand.Parameters.Add(sqlParameters[i]);
				sqlap.Fill(ds);
				result = true;
			}
			catch (Exception ex)
			{
				errorMessage = ex.ToString();
			}
			finally
			{
				if (conn.State==ConnectionState.Open)
					conn.Close();
			}
			return result;
		}

		/// <summary>
		/// 执行查询数据集的存储过程（分页方式）
		/// </summary>
		/// <param name="procedureName">存储过程名称</param>
		/// <param name="connectionString">连接字符串</param>
		/// <param name="startRecord">开始查询的记录</param>
		/// <param name="maxRecords">最大记录数</param>
		/// <param name="sqlParameters">参数</param>
		/// <param name="ds">输出结果集</param>
		/// <param name="errorMessage">输出错误信息</param>
		public static bool ExecuteStoredProcedure(string procedureName, string connectionString, int startRecord, int maxRecords, ref SqlParameter[] sqlParameters, out DataSet ds, out string errorMessage)
		{
			bool result = false;
			errorMessage = "";
			ds = new DataSet();
			SqlConnection conn = new SqlConnection(connectionString);
			try
			{
				SqlDataAdapter sqlap = new SqlDataAdapter();
				sqlap.SelectCommand = new SqlCommand(procedureName, conn);
				sqlap.SelectCommand.CommandType = CommandType.StoredProcedure;
				for (int i=0; i<sqlParameters.Length; i++)
					sqlap.SelectCommand.Parameters.Add(sqlParameters[i]);

				// 指定起始记录和最大记录数
				sqlap.Fill(ds, startRecord, maxRecords, "srcTable");
				result = true;
			}
			catch (Exception ex)
			{
				errorMessage = ex.ToString();
			}
			finally
			{
				if (conn.State==ConnectionState.Open)
					conn.Close();
			}
			return result;
		}

		/// <summary>
		/// 执行不查询记录集的存储过程
		/// </summary>
		/// <param name="procedureName">存储过程名</param>
		/// <param name="connectionString">连接字符串</param>
		/// <param name="sqlParameters">参数集</param>
		/// <param name="errorMessage">错误信息</param>
		public static bool ExecuteStoredProcedure(string procedureName, string connectionString, ref SqlParameter[] sqlParameters, out string errorMessage)
		{
			bool result = false;
			errorMessage = "";
			SqlConnection conn = new SqlConnection(connectionString);
			try
			{
				SqlCommand sqlcmd = new SqlCommand(procedureName, conn);
				sqlcmd.CommandType = CommandType.StoredProcedure;
				for (int i=0; i<sqlParameters.Length; i++)
					sqlcmd.Parameters.Add(sqlParameters[i]);
				conn.Open();
				// As in the text variants, errorMessage carries the affected-row count on success.
				errorMessage = sqlcmd.ExecuteNonQuery().ToString();
				result = true;
			}
			catch (Exception ex)
			{
				errorMessage = ex.ToString();
			}
			finally
			{
				if (conn.State==ConnectionState.Open)
					conn.Close();
			}
			return result;
		}
	}
}
