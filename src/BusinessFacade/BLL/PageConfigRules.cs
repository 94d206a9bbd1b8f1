/*
 * Reads, inserts, updates and deletes rows of the PAGEACC_Config table through OleDBCommon and
 * maps them to PageConfig objects. The read methods fill a DataSet and copy each row's columns
 * into a PageConfig. CopyTo starts with SavePath and is followed by the non-empty ';'-separated
 * pieces of CopyPath. InsertPageConfig and UpdatePageConfig reverse that: CopyTo[0] becomes
 * SavePath and the remaining entries are joined with ';' into CopyPath. UpdateStatus and
 * UpdateStatusOnError record each run's outcome by bumping RunCount or ErrorCount and stamping
 * LastRunTime, and every method connects through AppSettings.ConnectionString.
 */
using System;
using System.Collections;
using System.Data;

using VelveVia;

namespace PageAcc.BusinessFacade
{
	public class PageConfigRules
	{
		public PageConfigRules()
		{
		}

		/// <summary>
		/// Loads all rows and hands the DataSet to BuildPageConfig; the DataSet created above is
		/// replaced by the out parameter of ExecuteDataset.
		/// </summary>
		public static ArrayList GetPageConfig()
		{
			string errmessage;//存储出错信息
			DataSet ds = new DataSet();
			//从数据库中.....
			string sql = @"select * from PAGEACC_Config";
			OleDBCommon.ExecuteDataset(sql,AppSettings.ConnectionString,out ds,out errmessage);
			return BuildPageConfig(ds);
		}

		/// <summary>
		/// Same as the parameterless overload, but limited to rows whose UserID equals the
		/// argument, which is appended to the SQL text as a number.
		/// </summary>
		public static ArrayList GetPageConfig(int UserID)
		{
			string errmessage;//存储出错信息
			DataSet ds = new DataSet();
			//从数据库中.....
			string sql = @"select * from PAGEACC_Config where UserID="+UserID;
			OleDBCommon.ExecuteDataset(sql,AppSettings.ConnectionString,out ds,out errmessage);
			return BuildPageConfig(ds);
		}

		/// <summary>
		/// Turns each row of the first table into a PageConfig and returns an empty list when Ds is
		/// null or the table has no rows. Integer columns go through ToString and then int.Parse,
		/// so a DBNull in PageID, Priority, TimeInterval, RunCount or ErrorCount becomes an empty
		/// string and throws FormatException.
		/// </summary>
		public static ArrayList BuildPageConfig(DataSet Ds)
		{
			ArrayList list = new ArrayList();
			//如果有数据
			if ( Ds!=null  && Ds.Tables[0].Rows.Count > 0 )
			{
				foreach (DataRow dr in Ds.Tables[0].Rows )
				{
					
					//创建一个PageConfig对象
					PageConfig pageconfig = new PageConfig();
					//赋值 -id
					pageconfig.PageID = int.Parse(dr["PageID"].ToString());
					//赋值-描述
					pageconfig.Description = dr["Description"].ToString();
					//赋值－Url
					pageconfig.Url = dr["Url"].ToString();
					//赋值－Priority
					pageconfig.Priority = int.Parse(dr["Priority"].ToString());
					//赋值－TimeInterval
					pageconfig.TimeInterval = int.Parse(dr["TimeInterval"].ToString());
					//赋值－起始时间
					pageconfig.StartTime = dr["StartTime"].ToString();
					//赋值－结束时间
					pageconfig.EndTime = dr["EndTime"].ToString();
					pageconfig.HashCode = dr["HashCode"].ToString();
					//赋值－保存路径
					string savepath=dr["SavePath"].ToString();
					pageconfig.SavePath = savepath;
					pageconfig.UserName=dr["UserName"].ToString();
					pageconfig.RunCount=int.Parse(dr["RunCount"].ToString());
					// LastRunTime is only assigned when the column is not DBNull, so a page that
					// has never run keeps DateTime.MinValue.
					if (dr["LastRunTime"]!=System.DBNull.Value) pageconfig.LastRunTime=(DateTime)dr["LastRunTime"];
					pageconfig.ErrorCount=int.Parse(dr["ErrorCount"].ToString());
					// CopyTo[0] is always the SavePath and extra targets follow it. Example:
					// SavePath "d:\a.htm" and CopyPath "e:\a.htm;;f:\a.htm" give CopyTo =
					// [d:\a.htm, e:\a.htm, f:\a.htm], because the empty piece between the two
					// semicolons is skipped.
					pageconfig.CopyTo.Add(savepath);
                    string copys=dr["CopyPath"].ToString();
					string[] copyArray;
					copyArray=copys.Split(new char[]{';'});
					foreach (string copytostr in copyArray)
					{
						if (copytostr!="") pageconfig.CopyTo.Add(copytostr);
					}
					list.Add(pageconfig);
				}
			}
			return list;
		}

		/// <summary>
		/// Writes a new row. PageID, HashCode, RunCount, LastRunTime and ErrorCount are not in the
		/// column list, so the table supplies them. Returns the success flag from OleDBCommon and
		/// discards the error text.
		/// </summary>
		public static bool InsertPageConfig(PageConfig pageconfig)
		{
			string sql = @"insert into PAGEACC_Config(Description,Url,StartTime,EndTime,Priority,TimeInterval,SavePath,CopyPath,UserID,UserName)
								values(@Description,@Url,@StartTime,@EndTime,@Priority,@TimeInterval,@SavePath,@CopyPath,@UserID,@UserName);";

			// Joins CopyTo[1..] with ';' to form CopyPath, the inverse of the split in
			// BuildPageConfig. Example: [d:\a, e:\b, f:\c] gives "e:\b;" then "e:\b;f:\c;", and
			// the Substring cuts the trailing ';' to leave "e:\b;f:\c". With a single entry,
			// CopyPath stays empty.
			string copystring="";
			if (pageconfig.CopyTo.Count>1)
			{
				for(int i=1;i<pageconfig.CopyTo.Count;i++)
				{
					copystring=copystring+pageconfig.CopyTo[i].ToString()+";";
				}
				copystring=copystring.Substring(0,copystring.Length-1);
			}
			
			// OLE DB binds parameters by position rather than by name, so the order of this array
			// must match the order of the placeholders in the SQL text.
			System.Data.OleDb.OleDbParameter[] parameters;
			parameters = new System.Data.OleDb.OleDbParameter[10];
			parameters[0] = new System.Data.OleDb.OleDbParameter("@Description",pageconfig.Description);
			parameters[1] = new System.Data.OleDb.OleDbParameter("@Url",pageconfig.Url);
			parameters[2] = new System.Data.OleDb.OleDbParameter("@StartTime",pageconfig.StartTime);
			parameters[3] = new System.Data.OleDb.OleDbParameter("@EndTime",pageconfig.EndTime);
			parameters[4] = new System.Data.OleDb.OleDbParameter("@Priority",pageconfig.Priority);
			parameters[5] = new System.Data.OleDb.OleDbParameter("@TimeInterval",pageconfig.TimeInterval);
			// Index 0 supplies SavePath, so an empty CopyTo throws ArgumentOutOfRangeException
			// here.
			parameters[6] = new System.Data.OleDb.OleDbParameter("@SavePath",pageconfig.CopyTo[0].ToString());
			parameters[7] = new System.Data.OleDb.OleDbParameter("@CopyPath",copystring);
			parameters[8] = new System.Data.OleDb.OleDbParameter("@UserID",pageconfig.UserID);
			parameters[9] = new System.Data.OleDb.OleDbParameter("@UserName",pageconfig.UserName);
		
			string  errmessage;//存储出错信息
			if (OleDBCommon.ExecuteNonQuery(sql, AppSettings.ConnectionString, ref parameters,out errmessage))
			{
				return true;
			}
			else
				return false;
			
		}

		/// <summary>
		/// Overwrites the editable columns of the row with this PageID and leaves UserID, UserName
		/// and the run statistics untouched. CopyTo is split back into SavePath and CopyPath the
		/// same way as in InsertPageConfig.
		/// </summary>
		public static bool UpdatePageConfig(PageConfig pageconfig)
		{
			string sql = @"update PAGEACC_Config set Description=@Description,Url=@Url,StartTime=@StartTime,EndTime=@EndTime,Priority=@Priority,TimeInterval=@TimeInterval,SavePath=@SavePath,CopyPath=@CopyPath  where PageID=@PageID";

			string copystring="";
			if (pageconfig.CopyTo.Count>1)
			{
				for(int i=1;i<pageconfig.CopyTo.Count;i++)
				{
					copystring=copystring+pageconfig.CopyTo[i].ToString()+";";
				}
				copystring=copystring.Substring(0,copystring.Length-1);
			}
			
			System.Data.OleDb.OleDbParameter[] parameters;
			parameters = new System.Data.OleDb.OleDbParameter[9];
			parameters[0] = new System.Data.OleDb.OleDbParameter("@Description",pageconfig.Description);
			parameters[1] = new System.Data.OleDb.OleDbParameter("@Url",pageconfig.Url);
			parameters[2] = new System.Data.OleDb.OleDbParameter("@StartTime",pageconfig.StartTime);
			parameters[3] = new System.Data.OleDb.OleDbParameter("@EndTime",pageconfig.EndTime);
			parameters[4] = new System.Data.OleDb.OleDbParameter("@Priority",pageconfig.Priority);
			parameters[5] = new System.Data.OleDb.OleDbParameter("@TimeInterval",pageconfig.TimeInterval);
			parameters[6] = new System.Data.OleDb.OleDbParameter("@SavePath",pageconfig.CopyTo[0].ToString());
			parameters[7] = new System.Data.OleDb.OleDbParameter("@CopyPath",copystring);
			// @PageID comes last because it is the last placeholder in the SQL (the WHERE clause)
			// and binding is positional.
			parameters[8] = new System.Data.OleDb.OleDbParameter("@PageID",pageconfig.PageID);
			string  errmessage;//存储出错信息
			if (OleDBCommon.ExecuteNonQuery(sql, AppSettings.ConnectionString, ref parameters,out errmessage))
			{
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Returns null when the query fails or no row has this PageID. Otherwise it maps the first
		/// row the same way as BuildPageConfig and also fills UserID. PageConfigScanThread relies
		/// on the null result to find pages that no longer exist.
		/// </summary>
		public static PageConfig GetPageConfigByID(int PageID)
		{
			string errmessage;
			DataSet ds = new DataSet();
			PageConfig pageconfig=null;
			// The && short-circuits, so Tables[0] is only read after ExecuteDataset has reported
			// success.
			if (OleDBCommon.ExecuteDataset(string.Format("select * from PAGEACC_Config where PageID={0}",PageID),AppSettings.ConnectionString,out ds,out errmessage)
				&& ds.Tables[0].Rows.Count>0)
			{
				pageconfig=new PageConfig();
				DataRow dr=ds.Tables[0].Rows[0];
				pageconfig.PageID = int.Parse(dr["PageID"].ToString());

				//赋值-描述
				pageconfig.Description = dr["Description"].ToString();
				//赋值－Url
				pageconfig.Url = dr["Url"].ToString();
				//赋值－Priority
				pageconfig.Priority = int.Parse(dr["Priority"].ToString());
				//赋值－TimeInterval
				pageconfig.TimeInterval = int.Parse(dr["TimeInterval"].ToString());
				//赋值－起始时间
				pageconfig.StartTime = dr["StartTime"].ToString();
				//赋值－结束时间
				pageconfig.EndTime = dr["EndTime"].ToString();
				pageconfig.HashCode = dr["HashCode"].ToString();
				pageconfig.UserID=int.Parse(dr["UserID"].ToString());
				pageconfig.UserName=dr["UserName"].ToString();
				pageconfig.RunCount=int.Parse(dr["RunCount"].ToString());
				if (dr["LastRunTime"]!=System.DBNull.Value) pageconfig.LastRunTime=(DateTime)dr["LastRunTime"];
				pageconfig.ErrorCount=int.Parse(dr["ErrorCount"].ToString());
				//赋值－保存路径
				string savepath=dr["SavePath"].ToString();
				pageconfig.CopyTo.Add(savepath);
                string copys=dr["CopyPath"].ToString();
				string[] copyArray;
				copyArray=copys.Split(new char[]{';'});
				foreach (string copytostr in copyArray)
				{
					if (copytostr!="") pageconfig.CopyTo.Add(copytostr);
				}
			}
			return pageconfig;
		}

		/// <summary>
		/// Returns the stored HashCode of the page, or an empty string when no row matches.
		/// PageCreationThread compares it with the hash of freshly downloaded content to decide
		/// whether copies are needed.
		/// </summary>
		public static string GetHashCode(int PageID)
		{
			string errmessage;
			DataSet ds = new DataSet();
			//从数据库中.....
			OleDBCommon.ExecuteDataset(string.Format("select * from PAGEACC_Config where PageID={0}",PageID),AppSettings.ConnectionString,out ds,out errmessage);
			string hashcode="";
			if (ds.Tables[0].Rows.Count>0) hashcode=ds.Tables[0].Rows[0]["HashCode"].ToString();
			return hashcode;
		}
        
		/// <summary>
		/// Deleting a PageID that does not exist still returns true, because ExecuteNonQuery
		/// reports success whatever the affected-row count is.
		/// </summary>
		public static bool DeletePageConfigByID(int PageID)
		{
			string errmessage;
			return OleDBCommon.ExecuteNonQuery(string.Format("delete from PAGEACC_Config where PageID={0}",PageID),AppSettings.ConnectionString,out errmessage);
			
		}

		/// <summary>
		/// Records a completed run in one statement: it stores the new content hash, stamps
		/// LastRunTime with the database's now() and increments RunCount.
		/// </summary>
		public static bool UpdateStatus(int PageID,string HashCode)
		{
			string sql = @"update PAGEACC_Config set LastRunTime=now(),HashCode=@HashCode,RunCount=RunCount+1 where PageID=@PageID";
			
			System.Data.OleDb.OleDbParameter[] parameters;
			parameters = new System.Data.OleDb.OleDbParameter[2];
			parameters[0] = new System.Data.OleDb.OleDbParameter("@HashCode",HashCode);
			parameters[1] = new System.Data.OleDb.OleDbParameter("@PageID",PageID);

			string  errmessage;//存储出错信息
			return OleDBCommon.ExecuteNonQuery(sql, AppSettings.ConnectionString, ref parameters,out errmessage);
		}

		/// <summary>
		/// Records a failed run by stamping LastRunTime and incrementing ErrorCount, while RunCount
		/// and HashCode keep their values.
		/// </summary>
		public static bool UpdateStatusOnError(int PageID)
		{
			string sql = @"update PAGEACC_Config set LastRunTime=now(),ErrorCount=ErrorCount+1 where PageID="+PageID;
			string  errmessage;//存储出错信息
			return OleDBCommon.ExecuteNonQuery(sql, AppSettings.ConnectionString,out errmessage);
		}
	}
}
