/*
 * Maps a dusers_role row that links a user, through duser_id, to a role value. GetPosts builds
 * objects through the base query and BuildMultiple, keyed by role_id. GetPostForSql fills new
 * objects field by field from the rows of a where-only query. The lifecycle hooks all return true
 * and do nothing else.
 */
using Infrastructure.Attribute;

namespace Model.DatabaseObjects
{
	/// <summary>
	/// 用户库_角色
	/// </summary>
	public class DatabaseObject_DuserRole: DatabaseObject
	{
		public const string TABLE_NAME = "dusers_role";
		/// <summary>
		/// role_id is this table's own key. It is a different column from role_id in dusers, and
		/// the role value itself is kept in the role column.
		/// </summary>
		private const string ID_FIELD = "role_id";
		private static string CONNECTIONSTRING = Infrastructure.Settings.DesktopDbName;
		public DatabaseObject_DuserRole()
		{
			__construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);


			// Both columns start as empty text, so their getters throw until a value is loaded or
			// set.
			add("duser_id", "long", "");

			add("role", "long", "");

			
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

	[CnColumnName("角色")]
	public long Role {
		get {
			return long.Parse(this["role"]);
		}
		set {

				this["role"] = (long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0");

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
	
	public static System.Collections.Generic.Dictionary<long, DatabaseObject_DuserRole> GetPosts(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> options)
    {
		// The options are passed on unchanged. The Duser loaders pass a single where condition on
		// dusers_role.duser_id.
		var data = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);

		System.Collections.Generic.Dictionary<long, DatabaseObject_DuserRole> list = new System.Collections.Generic.Dictionary<long, DatabaseObject_DuserRole>();

        foreach (var obj in BuildMultiple(typeof(DatabaseObject_DuserRole).ToString(), data))
        {
            list.Add(obj.Key, (DatabaseObject_DuserRole)obj.Value);
        }
        return list;
    }

	public static System.Collections.Generic.List<DatabaseObject_DuserRole> GetPostForSql(System.Collections.Generic.List<string> options_w) 
	{
			// GetDusersForSql calls this with an empty condition list and filters the rows by
			// Duser_id in memory.
			string q = DatabaseObject._GetBaseQueryString(new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>() { { "where", options_w } }, TABLE_NAME, ID_FIELD);
			var rows = GetSqlData(Infrastructure.Settings.DesktopDbName, TABLE_NAME, q);
			System.Collections.Generic.List<DatabaseObject_DuserRole> posts = new System.Collections.Generic.List<DatabaseObject_DuserRole>();
			if (rows.Count > 0)
			{
				for (int i = 0; i < rows.Count; i++)
				{
					DatabaseObject_DuserRole duser = new DatabaseObject_DuserRole();
					duser.IsIndex = i + 1;
					
					// postLoad does not run for these objects. IsIndex is the 1-based row
					// position, and a blank id gives TmpId 0.
					duser.TmpId = Infrastructure.StringHelper.IsNullOrWhiteSpace(rows[i][ID_FIELD])?0:long.Parse(rows[i][ID_FIELD]);
					
	duser.Duser_id = Infrastructure.StringHelper.IsNullOrWhiteSpace(rows[i]["duser_id"])?0:long.Parse(rows[i]["duser_id"]);

	duser.Role = Infrastructure.StringHelper.IsNullOrWhiteSpace(rows[i]["role"])?0:long.Parse(rows[i]["role"]);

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
