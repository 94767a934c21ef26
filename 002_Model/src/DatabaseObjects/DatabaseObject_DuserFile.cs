/*
 * Maps rows of the dusers_files table to objects and keeps an uploaded file on the server in step
 * with each row. On insert, preInsert uploads the local file named by PathFilename to a uniquely
 * named temp path. Once the row has its id, postInsert moves that temp file to a folder path
 * ending in the id, and preDelete removes that id-named file. stagingPath is the state the two
 * insert hooks share, so both must run on the same instance. Two static readers load rows, one
 * through the base query builder and one through a raw where list, and number results from 1 in
 * IsIndex.
 */
using System;
using System.Collections.Generic;
using Infrastructure;
using Infrastructure.Attribute;
using WcfClient;

namespace Model.DatabaseObjects
{
	public partial class DatabaseObject_DuserFile : DatabaseObject
	{
		public const string TABLE_NAME = "dusers_files";
		/// <summary>
		/// Local path of the file to send; set it before inserting, because preInsert uploads from
		/// it.
		/// </summary>
		public string PathFilename;
		/// <summary>
		/// Temp server path written by preInsert and read by postInsert; it stays null until an
		/// insert has started on this instance.
		/// </summary>
		private string stagingPath;

		private const string ID_FIELD = "file_id";

		public static string CONNECTIONSTRING = Settings.DesktopDbName;

		
		public DatabaseObject_DuserFile()
		{
			// Binds the object to the desktop database, this table and its id column before the
			// columns are registered.
			__construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);

			add("duser_id", "long", "");
			add("filename", "chr", "");
			add("note", "text", "");
			// The creation time defaults to the current timestamp, stored as text in yyyy-MM-dd
			// HH:mm:ss form.
			add("ts_created", "datetime", UnixTimeConverter.CurrentTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"));
			add("ts_create", "datetime", WcfClient.UnixTimeConverter.CurrentTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"));

			add("filepath", "chr", "");
		}
    
        [CnColumnName("主表")]
        public long Duser_id 
        { 
            get { return Int64.Parse(this["duser_id"]); }
            set { this["duser_id"] = (Int64.TryParse(value.ToString(), out _checklong)) ? value.ToString() : "0"; }
        }
    
        [CnColumnName("文件名")]
        public string Filename 
        { 
            get { return this["filename"]; }
            set { this["filename"] = value; }
        }
    
        [CnColumnName("说明")]
        public string Note 
        { 
            get { return this["note"]; }
            set { this["note"] = value; }
        }
    
        [CnColumnName("创建日期")]
        public DateTime Ts_created 
        { 
            get { return DateTime.Parse(this["ts_created"]); }
            // The time is stored as text in the same yyyy-MM-dd HH:mm:ss form the constructor uses
            // for its default.
            set { this["ts_created"] = (DateTime.TryParse(value.ToString(), out _checkdatetime)) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00"; }
        }
    
    
		/// <summary>
		/// 插入前处理
		/// </summary>
		protected override bool preInsert()
		{
			// Upload goes to the server temp folder under a unique name, so two inserts with the
			// same Filename before their move do not share one temp file.
			stagingPath = "/tmp/" + Guid.NewGuid().ToString("N") + "_" + Filename;
			return NetTcpDatabaseObjectsClient.UploadFile(PathFilename, stagingPath);
		}
		protected override bool postInsert()
		{
			// Runs after the insert because the row id is needed as the final file name; for id 42
			// the file moves from its temp name to .../duser/42.
			return NetTcpDatabaseObjectsClient.MoveFile(stagingPath, "/var/www/evdenex/publicdocuments/uploaded-files/desktop/file/duser/" + GetId);
		}
		/// <summary>
		/// 删除前处理
		/// </summary>
		protected override bool preDelete()
		{
			// Deletes the server copy named by the row id, the same path postInsert moved the
			// upload to.
			return NetTcpDatabaseObjectsClient.DeleteFile("/var/www/evdenex/publicdocuments/uploaded-files/desktop/file/duser/" + GetId);
		}
			/// <summary>
		/// 查询DatabaseObject_DuserFile对象数据集
		/// </summary>
		public static Dictionary<Int64, DatabaseObject_DuserFile> GetPosts(Dictionary<string, List<string>> options)
		{
			var query = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);

			var results = new Dictionary<Int64, DatabaseObject_DuserFile>();

			// BuildMultiple is given this class's type name, so each returned value can be cast
			// back to this class below.
			foreach (KeyValuePair<Int64, object> m in BuildMultiple(typeof(DatabaseObject_DuserFile).ToString(), query))
			{
				results.Add(m.Key, (DatabaseObject_DuserFile)m.Value);
			}
			if (results.Count == 0)
			{
				return results;
			}

			// Numbers rows from 1 in the order the dictionary enumerates them; with three results
			// IsIndex becomes 1, 2 and 3.
			var index = 1L;
			foreach (var i in results)
			{
				results[i.Key].IsIndex = index;
				index++;
			}
			return results;
		}
    
    	/// <summary>
		/// wcf获取数据
		/// </summary>
		public static List<DatabaseObject_DuserFile> GetPostForSql(List<string> options_w)
		{
			// The where list is wrapped as the only option, so no other clauses are passed to the
			// query builder.
			var w = _GetBaseQueryString(new Dictionary<string, List<string>> { { "where", options_w } }, TABLE_NAME, ID_FIELD);

			var data = GetSqlData(Settings.DesktopDbName, TABLE_NAME, w);

			var results = new List<DatabaseObject_DuserFile>();

			if (data.Count > 0)
			{
				for (var i = 0; i < data.Count; i++)
				{
					var c = new DatabaseObject_DuserFile();
					c.IsIndex = i + 1;
                    
					// A blank id or duser_id field becomes 0 instead of being handed to
					// Int64.Parse.
					c.TmpId = StringHelper.IsNullOrWhiteSpace(data[i][ID_FIELD]) ? 0 : Int64.Parse(data[i][ID_FIELD]);
					c.Duser_id = StringHelper.IsNullOrWhiteSpace(data[i]["duser_id"]) ? 0 : Int64.Parse(data[i]["duser_id"]);
					c.Filename = data[i]["filename"];
					c.Note = data[i]["note"];
					// The setter stores the converted value as text in yyyy-MM-dd HH:mm:ss form.
					c.Ts_created = Convert.ToDateTime(data[i]["ts_created"]);

					results.Add(c);
				}
			}
			return results;
		}
		public static string FromMenuName { get { return GetFromMenuName(TABLE_NAME); }}
	}
}
