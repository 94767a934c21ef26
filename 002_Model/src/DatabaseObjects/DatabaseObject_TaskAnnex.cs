/*
 * Maps rows of the task_annexs table to attachment objects and manages their files on the server.
 * Callers first call UploadFile, which sends the local file to a uniquely named temp path and
 * keeps that path in _uploadedFile. After the row is inserted, postInsert moves the temp file into
 * the annex folder under the row id, and preDelete removes that id-named file. GetAnnexs loads
 * matching rows keyed by id without setting IsIndex.
 */
using System;
using System.Collections.Generic;
using Infrastructure;
using Infrastructure.Attribute;
using WcfClient;
using System.IO;

namespace Model.DatabaseObjects
{
	public class DatabaseObject_TaskAnnex : DatabaseObject
	{
		/// <summary>
		/// Temp server path of the last upload; UploadFile sets it and postInsert reads it, so both
		/// must run on the same instance.
		/// </summary>
		protected string _uploadedFile = null;

		public const string TABLE_NAME = "task_annexs";

		private const string ID_FIELD = "annex_id";
		public string ServiceTmpPath = "/tmp/";
		/// <summary>
		/// The server annex file is named by the row id appended to this folder; for id 7 that is
		/// the folder path followed by 7.
		/// </summary>
		public string ServiceAnnexPath = "/var/www/evdenex/publicdocuments/uploaded-files/desktop/file/annex/";
		public string LocalFullFilePath = Settings.LOCAL_ANNEXS_PATH;
		public string LocalFullXpsFilePath = Settings.LOCAL_XPS_PATH + "task/";

		public static string CONNECTIONSTRING = Settings.DesktopDbName;

		
		public DatabaseObject_TaskAnnex()
		{
			__construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);

			// id and menu_id are ordinary columns, separate from the annex_id key.
			add("id", "long", "");
			add("menu_id", "long", "");
			add("filename", "chr", "");
			add("note", "chr", "");
			add("ts_created", "datetime", UnixTimeConverter.CurrentTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"));
		}
    
        [CnColumnName("附件")]
        public long Id 
        { 
            get { return Int64.Parse(this["id"]); }
            set { this["id"] = (Int64.TryParse(value.ToString(), out _checklong)) ? value.ToString() : "0"; }
        }
    
        [CnColumnName("菜单")]
        public long Menu_id 
        { 
            get { return Int64.Parse(this["menu_id"]); }
            set { this["menu_id"] = (Int64.TryParse(value.ToString(), out _checklong)) ? value.ToString() : "0"; }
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
    
        [CnColumnName("创建时间")]
        public DateTime Ts_created 
        { 
            get { return DateTime.Parse(this["ts_created"]); }
            set { this["ts_created"] = (DateTime.TryParse(value.ToString(), out _checkdatetime)) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00"; }
        }
    
		/// <summary>
		/// 插入前处理
		/// </summary>
		protected override bool preInsert()
		{
			// The upload is done separately through UploadFile, so the insert itself needs no work
			// here.
			return true;
		}

		protected override bool preDelete()
		{
			// Removes the server file named by the row id, the same path postInsert moved the
			// upload to.
			return NetTcpDatabaseObjectsClient.DeleteFile(ServiceAnnexPath + GetId);
		}

		protected override bool postInsert()
		{
			// The temp file is the one UploadFile staged on this object.
			return NetTcpDatabaseObjectsClient.MoveFile(_uploadedFile, ServiceAnnexPath + GetId);
		}
		
		
		public bool UploadFile(string path)
		{
			// Only the file name part is kept, behind a unique prefix, so uploads with the same
			// name do not overwrite each other in the temp folder.
			_uploadedFile = ServiceTmpPath + Guid.NewGuid().ToString("N") + "_" + Path.GetFileName(path);
			return NetTcpDatabaseObjectsClient.UploadFile(path, _uploadedFile);
		}

		/// <summary>
		/// 查询 DatabaseObject_TaskAnnex 对象数据集
		/// </summary>
		public static IDictionary<long, DatabaseObject_TaskAnnex> GetAnnexs(Dictionary<string, List<string>> options)
		{
			var query = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);

			IDictionary<long, DatabaseObject_TaskAnnex> results = new Dictionary<long, DatabaseObject_TaskAnnex>();

			// Unlike the readers in the other classes, this one returns results without IsIndex
			// numbering.
			foreach (KeyValuePair<Int64, object> m in BuildMultiple(typeof(DatabaseObject_TaskAnnex).ToString(), query))
			{
				results.Add(m.Key, (DatabaseObject_TaskAnnex)m.Value);
			}
			return results;
		}


		public static string FromMenuName { get { return GetFromMenuName(TABLE_NAME); } }
	}
}
