/*
 * Maps rows of the dusers_notes table to objects holding a user id, note text and creation time,
 * with no file handling. GetPosts loads rows through the base query builder and numbers them from
 * 1 in IsIndex. GetPostForSql runs a raw where list against the desktop database and fills new
 * objects field by field.
 */
using System;
using System.Collections.Generic;
using Infrastructure;
using Infrastructure.Attribute;
using WcfClient;

namespace Model.DatabaseObjects
{
	public partial class DatabaseObject_DuserNote : DatabaseObject
	{
		public const string TABLE_NAME = "dusers_notes";

		private const string ID_FIELD = "note_id";

		public static string CONNECTIONSTRING = Settings.DesktopDbName;

		
		public DatabaseObject_DuserNote()
		{
			__construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);

			add("duser_id", "long", "");
			add("note", "text", "");
			add("ts_created", "datetime", UnixTimeConverter.CurrentTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"));

			// ts_create is registered with an empty default, while ts_created defaults to the
			// current time.
			add("ts_create", "datetime", "");
		}
    
        [CnColumnName("主表")]
        public long Duser_id 
        { 
            get { return Int64.Parse(this["duser_id"]); }
            set { this["duser_id"] = (Int64.TryParse(value.ToString(), out _checklong)) ? value.ToString() : "0"; }
        }
    
        [CnColumnName("备注")]
        public string Note 
        { 
            get { return this["note"]; }
            set { this["note"] = value; }
        }
    
        [CnColumnName("创建时间")]
        public DateTime Ts_created 
        { 
            get { return DateTime.Parse(this["ts_created"]); }
            // Stores the time as text in yyyy-MM-dd HH:mm:ss form, the same form the constructor
            // uses for its default.
            set { this["ts_created"] = (DateTime.TryParse(value.ToString(), out _checkdatetime)) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00"; }
        }
    
    
		/// <summary>
		/// 查询DatabaseObject_DuserNote对象数据集
		/// </summary>
		public static Dictionary<Int64, DatabaseObject_DuserNote> GetPosts(Dictionary<string, List<string>> options)
		{
			var query = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);

			var results = new Dictionary<Int64, DatabaseObject_DuserNote>();

			foreach (KeyValuePair<Int64, object> m in BuildMultiple(typeof(DatabaseObject_DuserNote).ToString(), query))
			{
				results.Add(m.Key, (DatabaseObject_DuserNote)m.Value);
			}
			// When there are no rows, the empty dictionary is returned before any numbering.
			if (results.Count == 0)
			{
				return results;
			}

			var index = 1L;
			foreach (var i in results)
			{
				// IsIndex is 1-based in enumeration order, so the second entry gets 2.
				results[i.Key].IsIndex = index;
				index++;
			}
			return results;
		}
    
    	/// <summary>
		/// wcf获取数据
		/// </summary>
		public static List<DatabaseObject_DuserNote> GetPostForSql(List<string> options_w)
		{
			var w = _GetBaseQueryString(new Dictionary<string, List<string>> { { "where", options_w } }, TABLE_NAME, ID_FIELD);

			var data = GetSqlData(Settings.DesktopDbName, TABLE_NAME, w);

			var results = new List<DatabaseObject_DuserNote>();

			if (data.Count > 0)
			{
				for (var i = 0; i < data.Count; i++)
				{
					var c = new DatabaseObject_DuserNote();
					// Gives the row's position in the result set, with the first row at 1.
					c.IsIndex = i + 1;
                    
					// A blank id or duser_id field maps to 0 rather than being parsed.
					c.TmpId = StringHelper.IsNullOrWhiteSpace(data[i][ID_FIELD]) ? 0 : Int64.Parse(data[i][ID_FIELD]);
					c.Duser_id = StringHelper.IsNullOrWhiteSpace(data[i]["duser_id"]) ? 0 : Int64.Parse(data[i]["duser_id"]);
					c.Note = data[i]["note"];
					c.Ts_created = Convert.ToDateTime(data[i]["ts_created"]);

					results.Add(c);
				}
			}
			return results;
		}
		/// <summary>
		/// Looks up a menu name for this table through the base class helper.
		/// </summary>
		public static string FromMenuName { get { return GetFromMenuName(TABLE_NAME); }}
	}
}
