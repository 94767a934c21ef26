/*
 * Maps a dusers_auth row that links a user, through duser_id, to an authority value. GetPosts
 * builds objects through the base query and BuildMultiple, keyed by auth_id. GetPostForSql runs a
 * where-only query and fills new objects field by field from the returned rows. The lifecycle
 * hooks all return true and do nothing else.
 */
using System.Collections.Generic;
using Infrastructure.Attribute;
using WcfClient;

namespace Model.DatabaseObjects
{
	/// <summary>
	/// 用户库_权限菜单
	/// </summary>
	public class DatabaseObject_DuserAuth: DatabaseObject
	{
		public const string TABLE_NAME = "dusers_auth";
		private const string ID_FIELD = "auth_id";
		private static string CONNECTIONSTRING = Infrastructure.Settings.DesktopDbName;
		public DatabaseObject_DuserAuth()
		{
			__construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);


			// Both columns start as empty text, so their getters throw until a value is loaded or
			// set.
			add("duser_id", "long", "");

			add("authority", "long", "");

			
		}
 

	[CnColumnName("主表")]
	public long Duser_id {
		get {
			return long.Parse(this["duser_id"]);
		}
		set {

				this["duser_id"] = (long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0");

		}
	}

	[CnColumnName("菜单")]
	public long Authority {
		get {
			return long.Parse(this["authority"]);
		}
		set {

				this["authority"] = (long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0");

		}
	}

	protected override bool preInsert()
    {
        //这里在插入状态下做点什么

        return true;
    }

    protected override bool preUpdate()
    {
        //这里在修改状态下做点什么         
        return true;
    }

    protected override bool postInsert()
    {

        return true;
    }

    protected override bool postUpdate()
    {
        return true;
    }

    protected override bool preDelete()
    {

        return true;
    }

    protected override bool postLoad()
    {
        return true;
    }
	
	public static Dictionary<long, DatabaseObject_DuserAuth> GetPosts(Dictionary<string, List<string>> options)
    {
		// The options are passed on unchanged. The Duser loaders pass a single where condition on
		// dusers_auth.duser_id.
		var data = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);

		Dictionary<long, DatabaseObject_DuserAuth> list = new Dictionary<long, DatabaseObject_DuserAuth>();

        foreach (var obj in BuildMultiple(typeof(DatabaseObject_DuserAuth).ToString(), data))
        {
            list.Add(obj.Key, (DatabaseObject_DuserAuth)obj.Value);
        }
        return list;
    }

	public static System.Collections.Generic.List<DatabaseObject_DuserAuth> GetPostForSql(System.Collections.Generic.List<string> options_w) 
	{
			// GetDusersForSql calls this with an empty condition list and matches the rows to
			// users in memory.
			string q = DatabaseObject._GetBaseQueryString(new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>() { { "where", options_w } }, TABLE_NAME, ID_FIELD);
			var rows = GetSqlData(Infrastructure.Settings.DesktopDbName, TABLE_NAME, q);
			System.Collections.Generic.List<DatabaseObject_DuserAuth> posts = new System.Collections.Generic.List<DatabaseObject_DuserAuth>();
			if (rows.Count > 0)
			{
				for (int i = 0; i < rows.Count; i++)
				{
					DatabaseObject_DuserAuth duser = new DatabaseObject_DuserAuth();
					duser.IsIndex = i + 1;
					
					// These objects are filled straight from the rows, so postLoad does not run
					// for them. IsIndex is the 1-based row position, and a blank id gives TmpId 0.
					duser.TmpId = Infrastructure.StringHelper.IsNullOrWhiteSpace(rows[i][ID_FIELD])?0:long.Parse(rows[i][ID_FIELD]);
					
	duser.Duser_id = Infrastructure.StringHelper.IsNullOrWhiteSpace(rows[i]["duser_id"])?0:long.Parse(rows[i]["duser_id"]);

	duser.Authority = Infrastructure.StringHelper.IsNullOrWhiteSpace(rows[i]["authority"])?0:long.Parse(rows[i]["authority"]);

					posts.Add(duser);
				}

			}
			return posts;
	}


	public static string FromMenuName {
            get
            {
                // Passes this table's name to the base GetFromMenuName.
                return GetFromMenuName(TABLE_NAME);
            }
        }
}
}
