/*
 * Thin wrappers over ADO.NET OLE DB that run one command on a new connection and report success as
 * a bool instead of throwing. On failure each method stores the exception text in errorMessage,
 * and each closes the connection in finally if it is open. The non-query methods put the
 * affected-row count, as text, into errorMessage on success. The dataset methods assign a fresh
 * DataSet before the try, so ds is never null, even after a failure.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VelveVia
{
	public class OleDBCommon
	{
		/// <summary>
		/// On success errorMessage holds the affected-row count as text, for example "1" for one
		/// updated row; on failure it holds ex.ToString(). Callers must use the return value to
		/// tell the two apart.
		/// </summary>
		public static bool ExecuteNonQuery(string sql,string connectionString,out string errorMessage)
		{
			bool ret = false;
			errorMessage = "";
			OleDbConnection Connection = new OleDbConnection(connectionString);
			try
			{
				OleDbCommand cmd = new OleDbCommand(sql,Connection);
				Connection.Open();
				errorMessage = cmd.ExecuteNonQuery().ToString(); 
				ret = true;
			}
			catch(Exception ex)
			{
				errorMessage = ex.ToString(); 
			}
			finally
			{
				// Checking State avoids closing a connection that never opened, for example when
				// Open itself threw.
				if (Connection.State == ConnectionState.Open)
					Connection.Close();
			}
			return ret;
		}
		
		/// <summary>
		/// Parameters are added in array order and OLE DB binds them by position, so the array must
		/// follow the order of the placeholders in sql. The array reference is passed back without
		/// being reassigned.
		/// </summary>
		public static bool ExecuteNonQuery(string sql,string connectionString, ref OleDbParameter[] sqlParameters, out string errorMessage)
		{
			bool ret = false;
			errorMessage = "";
			OleDbConnection Connection = new OleDbConnection(connectionString);
			try
			{
				OleDbCommand cmd = new OleDbCommand(sql,Connection);
				for (int i = 0; i < sqlParameters.Length; i++)
					cmd.Parameters.Add(sqlParameters[i]);
				Connection.Open();
				errorMessage = cmd.ExecuteNonQuery().ToString();
				ret = true;
			}
			catch(Exception ex)
			{
				errorMessage = ex.ToString(); 
			}
			finally
			{
				if (Connection.State == ConnectionState.Open)
					Connection.Close();
			}
			return ret;
		}




		/// <summary>
		/// Fill opens and closes the connection itself, so no explicit Open is needed here; the
		/// finally only closes a connection that was left open.
		/// </summary>
		public static bool ExecuteDataset(string sql,string connectionString,out DataSet ds, out string errorMessage)
		{
			bool ret = false;
			errorMessage = "";
			ds = new DataSet();
			OleDbConnection Connection = new OleDbConnection(connectionString);
			try
			{
				OleDbDataAdapter oleDbData = new OleDbDataAdapter();
				oleDbData.SelectCommand = new OleDbCommand(sql, Connection);
				oleDbData.Fill(ds);
				ret = true;
			}
			catch(Exception ex)
			{
				errorMessage = ex.ToString(); 
			}
			finally
			{
				if (Connection.State == ConnectionState.Open)
					Connection.Close();
			}
			return ret;
		}


		/// <summary>
		/// Same as the plain overload, but with parameters bound to the select command in array
		/// order.
		/// </summary>
		public static bool ExecuteDataset(string sql,string connectionString, ref OleDbParameter[] sqlParameters, out DataSet ds, out string errorMessage)
		{
			bool ret = false;
			errorMessage = "";
			ds = new DataSet();
			OleDbConnection Connection = new OleDbConnection(connectionString);
			try
			{
				OleDbDataAdapter oleDbData = new OleDbDataAdapter();
				oleDbData.SelectCommand = new OleDbCommand(sql, Connection);
				for (int i = 0; i < sqlParameters.Length; i++)
					oleDbData.SelectCommand.Parameters.Add(sqlParameters[i]);
				oleDbData.Fill(ds);
				ret = true;
			}
			catch(Exception ex)
			{
				errorMessage = ex.ToString(); 
			}
			finally
			{
				if (Connection.State == ConnectionState.Open)
					Connection.Close();
			}
			return ret;
		}

		
		/// <summary>
		/// Runs the stored procedure named by procedureName with CommandType.StoredProcedure and
		/// fills ds with its result sets.
		/// </summary>
		public static bool ExecuteStoredProcedure(string procedureName,string connectionString, ref OleDbParameter[] sqlParameters, out DataSet ds, out string errorMessage)
		{
			bool ret = false;
			errorMessage = "";
			ds = new DataSet();
			OleDbConnection Connection = new OleDbConnection(connectionString);
			try
			{
				OleDbDataAdapter oleDbData = new OleDbDataAdapter();
				oleDbData.SelectCommand = new OleDbCommand(procedureName, Connection);
				oleDbData.SelectCommand.CommandType = CommandType.StoredProcedure;
				for (int i = 0; i < sqlParameters.Length; i++)
					oleDbData.SelectCommand.Parameters.Add(sqlParameters[i]);

				oleDbData.Fill(ds);
				ret = true;
			}
			catch(Exception ex)
			{
				errorMessage = ex.ToString(); 
			}
			finally
			{
				if (Connection.State == ConnectionState.Open)
					Connection.Close();
			}
			return ret;
		}

		/// <summary>
		/// Fills only a window of rows into a table named srcTable: it skips startRecord rows and
		/// keeps at most maxRecords. Example: startRecord 20 and maxRecords 10 return rows 21 to 30
		/// of the result.
		/// </summary>
		public static bool ExecuteStoredProcedure(string procedureName,string connectionString, int startRecord, int maxRecords, ref OleDbParameter[] sqlParameters, out DataSet ds, out string errorMessage)
		{
			bool ret = false;
			errorMessage = "";
			ds = new DataSet();
			OleDbConnection Connection = new OleDbConnection(connectionString);
			try
			{
				OleDbDataAdapter oleDbData = new OleDbDataAdapter();
				oleDbData.SelectCommand = new OleDbCommand(procedureName, Connection);
				oleDbData.SelectCommand.CommandType = CommandType.StoredProcedure;
				for (int i = 0; i < sqlParameters.Length; i++)
					oleDbData.SelectCommand.Parameters.Add(sqlParameters[i]);
				
				oleDbData.Fill(ds, startRecord, maxRecords, "srcTable");
				ret = true;
			}
			catch(Exception ex)
			{
				errorMessage = ex.ToString(); 
			}
			finally
			{
				if (Connection.State == ConnectionState.Open)
					Connection.Close();
			}
			return ret;
		}

		
		/// <summary>
		/// Runs a stored procedure without reading rows; on success errorMessage holds the
		/// affected-row count as text.
		/// </summary>
		public static bool ExecuteStoredProcedure(string procedureName,string connectionString, ref OleDbParameter[] sqlParameters, out string errorMessage)
		{
			bool ret = false;
			errorMessage = "";
			OleDbConnection Connection = new OleDbConnection(connectionString);
			try
			{
				OleDbCommand cmd = new OleDbCommand(procedureName,Connection);
				cmd.CommandType = CommandType.StoredProcedure;
				for (int i = 0; i < sqlParameters.Length; i++)
					cmd.Parameters.Add(sqlParameters[i]);
				Connection.Open();
				errorMessage = cmd.ExecuteNonQuery().ToString();
				ret = true;
			}
			catch(Exception ex)
			{
				errorMessage = ex.ToString(); 
			}
			finally
			{
				if (Connection.State == ConnectionState.Open)
					Connection.Close();
			}
			return ret;
		}

	}
}
