/*
 * Maps a user row of the dusers table and gathers the user's profile, auth, role, file and note
 * records. The constructor registers each column with a default, and the typed properties convert
 * that text to longs, dates or strings. After a single load, postLoad builds the status wrapper
 * and queries the profile and each child table by the user's id. GetDusers does the same for many
 * users. GetDusersForSql instead reads each child table once and matches the rows in memory. The
 * insert and update hooks save the profile, and preDelete deletes the profile and every loaded
 * child record.
 */
using System.Collections.Generic;
using System.Linq;
using Infrastructure.Attribute;
using WcfClient;

namespace Model.DatabaseObjects
{
	/// <summary>
	/// 用户库
	/// </summary>
	public class DatabaseObject_Duser : DatabaseObject
	{
		public const string TABLE_NAME = "dusers";
		private const string ID_FIELD = "duser_id";
		/// <summary>
		/// These are the codes stored in the status column. The constructor gives new objects
		/// STATUS_LIVE.
		/// </summary>
		public const string STATUS_LIVE = "L";
		public const string STATUS_DRAFT = "D";
		public static string CONNECTIONSTRING = Infrastructure.Settings.DesktopDbName;
		//profile
		private Model.FormProcessors.StatusInForce selectStatus;
		/// <summary>
		/// The constructor creates an empty profile. postLoad and the bulk loaders give it this
		/// user's id, and GetDusers may replace it with a profile fetched in one batch.
		/// </summary>
		public Model.Profiles.Profile_Duser Profile { get; set; }
		//auth
		private System.Collections.ObjectModel.ObservableCollection<DatabaseObject_DuserAuth> auths = new System.Collections.ObjectModel.ObservableCollection<DatabaseObject_DuserAuth>();
		//roles
		private System.Collections.ObjectModel.ObservableCollection<DatabaseObject_DuserRole> roles = new System.Collections.ObjectModel.ObservableCollection<DatabaseObject_DuserRole>();
		/// <summary>
		/// The loaders replace these child collections whole. preDelete deletes whatever they hold
		/// at the moment it runs.
		/// </summary>
		private System.Collections.ObjectModel.ObservableCollection<DatabaseObject_DuserFile> files = new System.Collections.ObjectModel.ObservableCollection<DatabaseObject_DuserFile>();
		private System.Collections.ObjectModel.ObservableCollection<DatabaseObject_DuserNote> notes = new System.Collections.ObjectModel.ObservableCollection<DatabaseObject_DuserNote>();

		public DatabaseObject_Duser()
		{
			__construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);

			add("user_id", "long", "");

			add("agency_id", "long", "");

			add("division_id", "long", "");

			add("department_id", "long", "");

			add("level_id", "long", "");

			add("role_id", "long", "");

			add("dusername", "chr", "");

			add("dpassword", "chr", "");

			// ts_created defaults to the timestamp taken when the object is built. ts_update
			// defaults to DateHelper.MinValue. Both use the same second-precision text form as the
			// date setters.
			add("ts_created", "datetime", WcfClient.UnixTimeConverter.CurrentTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"));

			add("ts_update", "datetime", Infrastructure.DateHelper.MinValue.ToString("yyyy-MM-dd HH:mm:ss"));

			// ts_last_login is registered as text and exposed as a plain string, so it is never
			// parsed as a date.
			add("ts_last_login", "text", "");

			add("ts_last_ip", "chr", "");

			// New users start live unless status is changed before saving.
			add("status", "chr", Model.DatabaseObjects.DatabaseObject_Duser.STATUS_LIVE);

			//profile
			this.Profile = new Model.Profiles.Profile_Duser();
		}


		public long User_id {
			get {
				// Long columns default to empty text, so this getter throws until the column is
				// loaded or set. The setter stores the decimal text of the value, because a long's
				// own string always parses back.
				return long.Parse(this["user_id"]);
			}
			set {
				this["user_id"] = (long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0");
			}
		}

		
		[CnColumnName("机构")]
		public long Agency_id {
			get {
				return long.Parse(this["agency_id"]);
			}
			set {

					this["agency_id"] = (long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0");

			}
		}

		
		[CnColumnName("一级部门")]
		public long Division_id {
			get {
				return long.Parse(this["division_id"]);
			}
			set {

					this["division_id"] = (long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0");

			}
		}

		
		[CnColumnName("二级部门")]
		public long Department_id {
			get {
				return long.Parse(this["department_id"]);
			}
			set {

					this["department_id"] = (long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0");

			}
		}

		
		[CnColumnName("浏览等级")]
		public long Level_id {
			get {
				return long.Parse(this["level_id"]);
			}
			set {

					this["level_id"] = (long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0");

			}
		}

		
		[CnColumnName("角色")]
		public long Role_id {
			get {
				return long.Parse(this["role_id"]);
			}
			set {

					this["role_id"] = (long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0");

			}
		}

		
		[CnColumnName("用户名")]
		public string Dusername {
			get {
				return this["dusername"];
			}
			set {
				this["dusername"] = value;
			}
		}

		
		
		public string Dpassword {
			get {
				return this["dpassword"];
			}
			set {
				this["dpassword"] = value;
			}
		}

		
		[CnColumnName("创建时间")]
		public System.DateTime Ts_created {
			get {
				return System.DateTime.Parse(this["ts_created"]);
			}
			set {

					// The value is stored to the second in yyyy-MM-dd HH:mm:ss form. The epoch
					// text is only a fallback for when the value's string fails to parse back.
					this["ts_created"] = (System.DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00");

			}
		}

		
		[CnColumnName("更新时间")]
		public System.DateTime Ts_update {
			get {
				return System.DateTime.Parse(this["ts_update"]);
			}
			set {

					this["ts_update"] = (System.DateTime.TryParse(value.ToString(), out _checkdatetime) ? value.ToString("yyyy-MM-dd HH:mm:ss") : "1970-01-01 00:00:00");

			}
		}

		
		[CnColumnName("最后登录时间")]
		public string Ts_last_login {
			get {
				return this["ts_last_login"];
			}
			set {
				this["ts_last_login"] = value;
			}
		}

		
		[CnColumnName("最后登录IP")]
		public string Ts_last_ip {
			get {
				return this["ts_last_ip"];
			}
			set {
				this["ts_last_ip"] = value;
			}
		}

		
		[CnColumnName("提交状态")]
		public string Status {
			get {
				return this["status"];
			}
			set {
				this["status"] = value;
			}
		}


	public bool loadByUsername(string dusername, long agency_id)
	{
			// Trim throws on a null name. A blank name returns false without running any query.
			dusername = dusername.Trim();
			if (Infrastructure.StringHelper.IsNullOrWhiteSpace(dusername))
			{
				return false;
			}

			// Single quotes in the name are doubled so it stays one SQL string literal, for
			// example a'b becomes a''b. agency_id is a long, so it is written as plain digits.
			string query = $"Select * from {_table} where dusername = '{dusername.Replace("'", "''")}' and agency_id = {agency_id}";
			return _load(query);
	}


	protected override bool postLoad()
	{
		// The loaded status is wrapped for binding, and a new wrapper is built on every load.
		SelectStatus = new Model.FormProcessors.StatusInForce
        {
            Status = Status
		};

		//load profile
		this.Profile.setId(GetId);
		// The profile is loaded by this row's id. Then each of the four child tables is queried by
		// duser_id, so one user load makes five further calls.
		this.Profile.load();


		//auth
		Auths = new System.Collections.ObjectModel.ObservableCollection<DatabaseObject_DuserAuth>(DatabaseObject_DuserAuth.GetPosts(new Dictionary<string, List<string>> { { "where", new List<string> { $"dusers_auth.duser_id={GetId.ToString()}" } } }).Values);

		//roles
		Roles = new System.Collections.ObjectModel.ObservableCollection<DatabaseObject_DuserRole>(DatabaseObject_DuserRole.GetPosts(new Dictionary<string, List<string>> { { "where", new List<string> { $"dusers_role.duser_id={GetId.ToString()}" } } }).Values);

		//files
		Files = new System.Collections.ObjectModel.ObservableCollection<DatabaseObject_DuserFile>(DatabaseObject_DuserFile.GetPosts(new Dictionary<string, List<string>> { { "where", new List<string> { $"dusers_files.duser_id={GetId.ToString()}" } } }).Values);
		//notes
		Notes = new System.Collections.ObjectModel.ObservableCollection<DatabaseObject_DuserNote>(DatabaseObject_DuserNote.GetPosts(new Dictionary<string, List<string>> { { "where", new List<string> { $"dusers_notes.duser_id={GetId.ToString()}" } } }).Values);

		return true;
	}

	public static System.Collections.Generic.Dictionary<long, DatabaseObject_Duser> GetDusers(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> options)
	{
			// If the caller gives no inner join, the profile table is joined on duser_id and the
			// rows are grouped by dusers.duser_id. These keys are added to the caller's own
			// dictionary. If the caller supplies its own join, no group by is added.
			if (options.ContainsKey("inner join") == false)
			{
				List<string> allPossibleLeftTables = new List<string>();
				allPossibleLeftTables.Add("dusers_profile ON dusers.duser_id=dusers_profile.duser_id");
				options.Add("inner join", allPossibleLeftTables);
				options.Add("group by", new List<string>() { "dusers.duser_id" });

			}


			var data = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);

			System.Collections.Generic.Dictionary<long, DatabaseObject_Duser> list = new System.Collections.Generic.Dictionary<long, DatabaseObject_Duser>();

			// BuildMultiple keys each object by its id. The cast holds because the type name
			// passed in is this class's.
			foreach (var obj in BuildMultiple(typeof(DatabaseObject_Duser).ToString(), data))
			{
				list.Add(obj.Key, (DatabaseObject_Duser)obj.Value);
			}


			// An empty result skips all profile and child queries.
			if (list.Count == 0)
			{
				return list;
			}
			
			List<long> keys = new List<long>();
			foreach (var obj in list.Keys)
			{
				keys.Add(obj);
			}
			var profiles = new System.Collections.Generic.Dictionary<string, Model.Profiles.Profile_Duser>();
			// All profiles for the found ids are fetched in one call. They are keyed by the id as
			// text, which is why the lookups below use entry.Key.ToString().
			foreach (var obj in Model.Profile.BuildMultiple(CONNECTIONSTRING, typeof(Model.Profiles.Profile_Duser).ToString(), new System.Collections.Generic.Dictionary<string, List<long>>() { { ID_FIELD, keys } }, ID_FIELD))
			{
				profiles.Add(obj.Key, (Model.Profiles.Profile_Duser)obj.Value);
			};
			long index = 1;
			foreach (var entry in list)
			{
				entry.Value.SelectStatus = new Model.FormProcessors.StatusInForce
				{
					Status = entry.Value.Status
				};
				//load profile
				if (profiles.ContainsKey(entry.Key.ToString()))
				{
					// A user with no matching profile, or a null one, keeps the empty profile from
					// its constructor. setId still gives that profile this user's id. Children are
					// then fetched with four queries per user.
					if (profiles[entry.Key.ToString()] != null)
					{
						list[entry.Key].Profile = profiles[entry.Key.ToString()];
					}
				}
				list[entry.Key].Profile.setId(entry.Key);
				//load auth
				list[entry.Key].Auths = new System.Collections.ObjectModel.ObservableCollection<DatabaseObject_DuserAuth>(DatabaseObject_DuserAuth.GetPosts(new Dictionary<string, List<string>> { { "where", new List<string> { $"dusers_auth.duser_id={entry.Key.ToString()}" } } }).Values);
				//load roles
				list[entry.Key].Roles = new System.Collections.ObjectModel.ObservableCollection<DatabaseObject_DuserRole>(DatabaseObject_DuserRole.GetPosts(new Dictionary<string, List<string>> { { "where", new List<string> { $"dusers_role.duser_id={entry.Key.ToString()}" } } }).Values);
				//load files
				list[entry.Key].Files = new System.Collections.ObjectModel.ObservableCollection<DatabaseObject_DuserFile>(DatabaseObject_DuserFile.GetPosts(new Dictionary<string, List<string>> { { "where", new List<string> { $"dusers_files.duser_id={entry.Key.ToString()}" } } }).Values);
				//load notes
				list[entry.Key].Notes = new System.Collections.ObjectModel.ObservableCollection<DatabaseObject_DuserNote>(DatabaseObject_DuserNote.GetPosts(new Dictionary<string, List<string>> { { "where", new List<string> { $"dusers_notes.duser_id={entry.Key.ToString()}" } } }).Values);
				

				// IsIndex numbers the users from 1 in the dictionary's enumeration order.
				list[entry.Key].IsIndex = index;
				index++;
			}
			
			return list;
	}

	/// <summary>
	/// The caller's conditions are combined with a fixed order: division descending, then
	/// department descending, then role ascending.
	/// </summary>
	public static System.Collections.Generic.List<DatabaseObject_Duser> GetDusersForSql(System.Collections.Generic.List<string> options_w) 
	{
			string q = DatabaseObject._GetBaseQueryString(new Dictionary<string, List<string>>() { { "where", options_w }, { "order", new List<string> { "dusers.division_id DESC,dusers.department_id DESC,dusers.role_id ASC" } } }, TABLE_NAME, ID_FIELD);
			var rows = GetSqlData(Infrastructure.Settings.DesktopDbName, TABLE_NAME, q);
			System.Collections.Generic.List<DatabaseObject_Duser> posts = new System.Collections.Generic.List<DatabaseObject_Duser>();
			// The four child tables are read only when users were found. Each is read in full with
			// an empty condition list and then split per user in memory by Duser_id.
			if (rows.Count > 0)
			{

				List<DatabaseObject_DuserAuth> allAuths = DatabaseObject_DuserAuth.GetPostForSql(new List<string>());
				List<DatabaseObject_DuserRole> allRoles = DatabaseObject_DuserRole.GetPostForSql(new List<string>());
				List<DatabaseObject_DuserFile> allFiles = DatabaseObject_DuserFile.GetPostForSql(new List<string>());
				List<DatabaseObject_DuserNote> allNotes = DatabaseObject_DuserNote.GetPostForSql(new List<string>());


				for (int i = 0; i < rows.Count; i++)
				{
					DatabaseObject_Duser duser = new DatabaseObject_Duser();
					// IsIndex is the 1-based position of the row in the ordered result.
					duser.IsIndex = i + 1;
					
					// A blank id or long column becomes 0 instead of making long.Parse throw.
					duser.TmpId = Infrastructure.StringHelper.IsNullOrWhiteSpace(rows[i][ID_FIELD])?0:long.Parse(rows[i][ID_FIELD]);
					
	duser.Agency_id = Infrastructure.StringHelper.IsNullOrWhiteSpace(rows[i]["agency_id"])?0:long.Parse(rows[i]["agency_id"]);

	duser.Division_id = Infrastructure.StringHelper.IsNullOrWhiteSpace(rows[i]["division_id"])?0:long.Parse(rows[i]["division_id"]);

	duser.Department_id = Infrastructure.StringHelper.IsNullOrWhiteSpace(rows[i]["department_id"])?0:long.Parse(rows[i]["department_id"]);

	duser.Level_id = Infrastructure.StringHelper.IsNullOrWhiteSpace(rows[i]["level_id"])?0:long.Parse(rows[i]["level_id"]);

	duser.Role_id = Infrastructure.StringHelper.IsNullOrWhiteSpace(rows[i]["role_id"])?0:long.Parse(rows[i]["role_id"]);

	// Only these columns are copied from the row. The password, update time and last-login fields
	// keep their constructor defaults.
	duser.Dusername = rows[i]["dusername"];

	// Convert.ToDateTime throws if the stored text is not a date.
	duser.Ts_created = System.Convert.ToDateTime(rows[i]["ts_created"]);

	duser.Status = rows[i]["status"];

					duser.SelectStatus = new Model.FormProcessors.StatusInForce
					{
						Status = duser.Status
					};
					//load auth
					duser.Auths = new System.Collections.ObjectModel.ObservableCollection<DatabaseObject_DuserAuth>(System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(allAuths,w => w.Duser_id == duser.GetId)));
					//load roles
					duser.Roles = new System.Collections.ObjectModel.ObservableCollection<DatabaseObject_DuserRole>(System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(allRoles, w => w.Duser_id == duser.GetId)));
					//load files
					duser.Files = new System.Collections.ObjectModel.ObservableCollection<DatabaseObject_DuserFile>(System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(allFiles, w => w.Duser_id == duser.GetId)));
					//load notes
					duser.Notes = new System.Collections.ObjectModel.ObservableCollection<DatabaseObject_DuserNote>(System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(allNotes, w => w.Duser_id == duser.GetId)));
					
					//load profile
					duser.Profile.setId(duser.GetId);
					// Unlike the children, each profile is still loaded with its own call, one per
					// user.
					duser.Profile.load();

					posts.Add(duser);
				}

			}
			return posts;
	}

	protected override bool preInsert()
    {
		return true;
    }

    protected override bool preUpdate()
    {
		return true;
	}

    /// <summary>
    /// The profile's update time is written as integer Unix time text. setId runs here so the
    /// profile takes this user's id as it stands after the insert.
    /// </summary>
    protected override bool postInsert()
    {
		//profile
		Profile.Ts_update = UnixTimeConverter.ConvertDateTimeInt(System.DateTime.Now).ToString();
		Profile.setId(GetId);
		Profile.Save(false);

		return true;
    }

    /// <summary>
    /// There is no setId here, unlike postInsert. The profile already carries the id it was given
    /// during loading.
    /// </summary>
    protected override bool postUpdate()
    {
		//profile
		Profile.Ts_update = UnixTimeConverter.ConvertDateTimeInt(System.DateTime.Now).ToString();
		Profile.Save(false);

		return true;
    }

    /// <summary>
    /// Deletes the profile, then every auth, role, file and note in the loaded collections. Child
    /// rows that were never loaded into these collections are not touched.
    /// </summary>
    protected override bool preDelete()
    {
		
		//profile
		Profile.delete();

		//auths
		foreach (DatabaseObject_DuserAuth x in Auths)
		{
		  x.delete(true);
		}

		//roles
		foreach (DatabaseObject_DuserRole x in Roles)
		{
		  x.delete(true);
		}

		//files
		foreach (DatabaseObject_DuserFile x in Files)
		{
		  x.delete(true);
		}
		//notes
		foreach (DatabaseObject_DuserNote x in Notes)
		{
		  x.delete(true);
		}
		return true;
    }


	/// <summary>
	/// The setter raises PropertyChanged only when a different collection instance is assigned.
	/// Adding or removing items in the same collection raises that collection's own events instead.
	/// </summary>
	public System.Collections.ObjectModel.ObservableCollection<DatabaseObject_DuserAuth> Auths
	{
       get
       {
			return auths;
       }
       set
       {
              if (auths != value)
              {
					auths = value;
					RaisePropertyChanged(() => Auths);
              }
        } /* get set */
	}

	public System.Collections.ObjectModel.ObservableCollection<DatabaseObject_DuserRole> Roles
	{
       get
       {
			return roles;
       }
       set
       {
              if (roles != value)
              {
					roles = value;
					RaisePropertyChanged(() => Roles);
              }
        } /* get set */
	}

	[CnColumnName("附件")]
	public System.Collections.ObjectModel.ObservableCollection<DatabaseObject_DuserFile> Files
	{
       get
       {
			return files;
       }
       set
       {
              if (files != value)
              {
					files = value;
					RaisePropertyChanged(() => Files);
              }
        } /* get set */
	}

	[CnColumnName("备注")]
	public System.Collections.ObjectModel.ObservableCollection<DatabaseObject_DuserNote> Notes
	{
       get
       {
			return notes;
       }
       set
       {
              if (notes != value)
              {
					notes = value;
					RaisePropertyChanged(() => Notes);
              }
        } /* get set */
	}

		/// <summary>
		/// The status wrapper is compared by reference. Each load assigns a new wrapper, so
		/// bindings are notified every time.
		/// </summary>
		public Model.FormProcessors.StatusInForce SelectStatus {
			get {
				return selectStatus;
			}
			set {
				if (this.selectStatus != value) {
					this.selectStatus = value;
					RaisePropertyChanged(() => SelectStatus);
				}
			}
		}

		/// <summary>
		/// Joins the division name, the department name and the user name with single spaces,
		/// skipping blank or unmatched menu entries. For example, Division_id 3 named Sales,
		/// Department_id 7 with no menu match and Dusername user1 give "Sales user1".
		/// </summary>
		public string DetailInfo {
			get {
				string str = "";
				
					List<DatabaseObject_Menu> divisions = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == Division_id).ToList<DatabaseObject_Menu>();
					// If no menu entry matches, an empty menu stands in so its Name can still be
					// read.
					DatabaseObject_Menu division = (divisions.Count > 0) ? divisions.FirstOrDefault() : new DatabaseObject_Menu();
					if (Infrastructure.StringHelper.IsNullOrWhiteSpace(division.Name) == false) {
						str += $"{division.Name} ";
					}
				
					// The department uses FirstOrDefault, so a missing match is null and is
					// checked for before its name is used.
					DatabaseObject_Menu department = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == Department_id).FirstOrDefault();
					if (department != null && Infrastructure.StringHelper.IsNullOrWhiteSpace(department.Name) == false) {
						str += $"{department.Name} ";
					}

				str += $"{this.Dusername}";
				
				return str;
			}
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
