// 替代品：Jet OLE DB 数据提供程序（Microsoft.Jet.OLEDB.4.0）在 Mono 下不存在。
// 这里只有本项目调用的成员，实际工作交给 SQLite（Mono.Data.Sqlite）。
// 数据库文件是连接串中的 Data Source；文件不存在时按同名 .sql 文件建库。
using System;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public enum OleDbType
	{
		VarChar,
		Date
	}

	public class OleDbConnection
	{
		private static object createLock=new object();
		internal SqliteConnection Connection;

		/// <summary>
		/// Unlike the real OleDbConnection, which touches nothing before Open, construction here
		/// may build the database file under a shared lock.
		/// </summary>
		public OleDbConnection(string connectionString)
		{
			string file=null;
			foreach (string part in connectionString.Split(';'))
			{
				string[] pair=part.Split(new char[]{'='}, 2);
				if (pair.Length==2 && pair[0].Trim().ToLower()=="data source")
					file=pair[1].Trim().Replace('\\', Path.DirectorySeparatorChar);
			}
			Connection=new SqliteConnection("Data Source="+file);
			lock (createLock)
			{
				if (!File.Exists(file))
				{
					SqliteCommand create=new SqliteCommand(File.ReadAllText(Path.ChangeExtension(file, ".sql")), Connection);
					Connection.Open();
					try
					{
						create.ExecuteNonQuery();
					}
					finally
					{
						Connection.Close();
					}
				}
			}
		}

		public ConnectionState State
		{
			get{return Connection.State;}
		}

		public void Open()
		{
			Connection.Open();
		}

		public void Close()
		{
			Connection.Close();
		}
	}

	public class OleDbCommand
	{
		internal SqliteCommand Command;
		private CommandType commandType=CommandType.Text;
		private OleDbParameterCollection parameters;

		public OleDbCommand(string sql, OleDbConnection connection)
		{
			Command=new SqliteCommand(sql, connection.Connection);
			parameters=new OleDbParameterCollection(Command);
		}

		public OleDbParameterCollection Parameters
		{
			get{return parameters;}
		}

		/// <summary>
		/// 存储过程即保存的查询，在 SQLite 中为同名视图
		/// </summary>
		public CommandType CommandType
		{
			get{return commandType;}
			// Unlike System.Data.OleDb, which only records the type, this setter rewrites
			// CommandText into a select from the view, so the name must already be set; switching
			// back to Text keeps the rewritten query.
			set
			{
				if (value==CommandType.StoredProcedure && commandType!=value)
					Command.CommandText="select * from ["+Command.CommandText+"]";
				commandType=value;
			}
		}

		public int ExecuteNonQuery()
		{
			return Command.ExecuteNonQuery();
		}
	}

	public class OleDbParameterCollection
	{
		private SqliteCommand command;

		internal OleDbParameterCollection(SqliteCommand command)
		{
			this.command=command;
		}

		public OleDbParameter Add(OleDbParameter parameter)
		{
			command.Parameters.Add(parameter.Parameter);
			return parameter;
		}
	}

	public class OleDbParameter
	{
		internal SqliteParameter Parameter;

		public OleDbParameter(string name, object value)
		{
			Parameter=new SqliteParameter(name, value);
		}

		public OleDbParameter(string name, OleDbType type)
		{
			Parameter=new SqliteParameter(name, ToDbType(type));
		}

		public OleDbParameter(string name, OleDbType type, int size)
		{
			Parameter=new SqliteParameter(name, ToDbType(type), size);
		}

		public object Value
		{
			get{return Parameter.Value;}
			set{Parameter.Value=value;}
		}

		private static DbType ToDbType(OleDbType type)
		{
			return type==OleDbType.Date ? DbType.DateTime : DbType.String;
		}
	}

	public class OleDbDataAdapter
	{
		public OleDbCommand SelectCommand;

		public int Fill(DataSet ds)
		{
			return new SqliteDataAdapter(SelectCommand.Command).Fill(ds);
		}

		public int Fill(DataSet ds, int startRecord, int maxRecords, string srcTable)
		{
			return new SqliteDataAdapter(SelectCommand.Command).Fill(ds, startRecord, maxRecords, srcTable);
		}
	}

	/// <summary>
	/// Jet 的 now() 函数：当前的日期和时间（Mono.Data.Sqlite 按其特性自动注册）
	/// </summary>
	[SqliteFunction(Name="now", Arguments=0, FuncType=FunctionType.Scalar)]
	internal class NowFunction : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		}
	}
}
