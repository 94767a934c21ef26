/*
 * Maps rows of the menus table on the "evdenexweb" connection into menu objects that also serve as
 * bindable view-model items, with change notification for the UI state a menu view shows. Field
 * names and types are registered in the constructor, and the typed properties read and write those
 * string-backed fields. Two loaders exist: GetPosts builds menus through the base query and runs
 * one role query per menu, while GetPostsForSql reads rows directly, keeps only rows whose note is
 * 'L', and fetches all their roles in one query. Tree navigation (children, descendants, ancestor
 * chain) runs over the cached menu set in _InitLoginDatabaseObjects.Menus rather than the
 * database.
 */
using Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Model.DatabaseObjects
{
    /// <summary>
    /// Serializable so menus can be written to and read back from a file; the brush fields below
    /// are excluded and restored in OnDeserialized.
    /// </summary>
    [Serializable]
    public class DatabaseObject_Menu : DatabaseObject
    {
        public static String CONNECTIONSTRING = "evdenexweb";
        public const String TABLE_NAME = "menus";
        private const String ID_FIELD = "id";

        public ICollection<DatabaseObject_MenuRole> Roles { get; set; }

        /// <summary>
        /// Filled by setNextAllMenus with every descendant of a given parent, keyed by id; entries
        /// are added or overwritten, never cleared here.
        /// </summary>
        public Dictionary<long, DatabaseObject_Menu> nextAllMenus = new Dictionary<long, DatabaseObject_Menu>();
        /// <summary>
        /// Holds the direct children from the last getNextMenus call; null until that method runs.
        /// </summary>
        public List<DatabaseObject_Menu> nextMenus;
        private List<DatabaseObject_Menu> firstMenus = new List<DatabaseObject_Menu>();
        private List<DatabaseObject_Menu> secondaryMenus = new List<DatabaseObject_Menu>();
        private bool isExpandSecondaryMenus = true;
        private Visibility isToggleButtonDisplay = Visibility.Collapsed;
        public const String STATUS_LIVE = "L";
        public const String STATUS_DRAFT = "D";
        private DatabaseObject_Menu firstMenu;
        private int progressBarValue;
        private Visibility displayMenu;
        private String keyWord;

        [NonSerialized()]
        private Brush borderBrush = Brushes.White;
        [NonSerialized()]
        private Brush background = Brushes.Transparent;
        [NonSerialized()]
        private Brush styleColor = Brushes.Black;

        /// <summary>
        /// Registers each column name with its storage type; the typed properties below read and
        /// write these same names, so a column added here also needs a matching property.
        /// </summary>
        public DatabaseObject_Menu() {
            __construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);

            add("parent_id", "long");
            add("name", "chr");
            add("note", "chr");
            add("table_comment", "chr");
            add("total_level", "int");
            add("current_level", "int");
            add("sort_type", "chr");
            add("data_type", "chr");
            add("data_operation", "chr");
            add("mainview", "chr");
            add("chrs", "chr");
            add("modifierkeys", "chr");
            add("directions", "chr");
            add("ranking", "int");
        }

        /// <summary>
        /// 从 menus.dat 读回的菜单没有画刷（不序列化），给它们与新建菜单相同的默认画刷
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            borderBrush = Brushes.White;
            background = Brushes.Transparent;
            styleColor = Brushes.Black;
        }
        #region properties
        public long Parent_id
        {
            get { return long.Parse(this["parent_id"]); }
            // A long always formats to a parseable string, so the stored text is the value itself;
            // the getter parses it back with long.Parse.
            set { this["parent_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }
        }
        public String Name
        {
            get { return this["name"]; }
            set { this["name"] = value; }
        }
        public String Note
        {
            get { return this["note"]; }
            set { this["note"] = value; }
        }
        public String TableComment
        {
            get { return this["table_comment"]; }
            set { this["table_comment"] = value; }
        }
        public int TotalLevel
        {
            get { return int.Parse(this["total_level"]); }
            set { this["total_level"] = int.TryParse(value.ToString(), out _checkint) ? value.ToString() : "0"; }
        }
        public int CurrentLevel
        {
            get { return int.Parse(this["current_level"]); }
            set { this["current_level"] = int.TryParse(value.ToString(), out _checkint) ? value.ToString() : "0"; }
        }
        public String SortType
        {
            get { return this["sort_type"]; }
            set { this["sort_type"] = value; }
        }
        public String DataType
        {
            get { return this["data_type"]; }
            set { this["data_type"] = value; }
        }
        public String DataOperation
        {
            get { return this["data_operation"]; }
            set { this["data_operation"] = value; }
        }
        public String MainView
        {
            get { return this["mainview"]; }
            set { this["mainview"] = value; }
        }
        public String Chrs
        {
            get { return this["chrs"]; }
            set { this["chrs"] = value; }
        }
        public String ModifierKeys
        {
            get { return this["modifierkeys"]; }
            set { this["modifierkeys"] = value; }
        }
        public String Directions
        {
            get { return this["directions"]; }
            set { this["directions"] = value; }
        }
        public int Ranking
        {
            get { return int.Parse(this["ranking"]); }
            set { this["ranking"] = int.TryParse(value.ToString(), out _checkint) ? value.ToString() : "0"; }
        }
        #endregion
        public static String FromMenuName
        {
            get
            {
                return GetFromMenuName(TABLE_NAME);
            }
        }

        /// <summary>
        /// Loads this object from the row whose name equals the trimmed argument; a blank name
        /// returns false without querying.
        /// </summary>
        public bool loadByMenuname(String menuname)
        {
            String n = menuname.Trim();
            if (n.IsNullOrWhiteSpace())
            {
                return false;
            }
            // Single quotes are doubled so the name stays inside the SQL string literal, e.g.
            // O'Neil becomes O''Neil.
            String q = String.Format("Select * from {0} where name = '{1}'", _table, n.Replace("'", "''"));
            return _load(q);
        }

        public bool loadByMainView(String mainView)
        {
            String view = mainView.Trim();
            if (view.IsNullOrWhiteSpace())
            {
                return false;
            }
            String q = String.Format("Select * from {0} where mainview = '{1}'", _table, view.Replace("'", "''"));
            return _load(q);
        }
        /// <summary>
        /// Callers must not already put an "order" key in options, because Dictionary.Add throws on
        /// a duplicate key; the sort by ranking is always imposed here.
        /// </summary>
        public static Dictionary<long, DatabaseObject_Menu> GetPosts(Dictionary<String, List<String>> options)
        {
            options.Add("order", new List<String> { "menus.ranking" });
            var retList = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
            Dictionary<long, DatabaseObject_Menu> posts = new Dictionary<long, DatabaseObject_Menu>();

            foreach (var o in BuildMultiple(typeof(DatabaseObject_Menu).ToString(), retList))
            {
                posts.Add(o.Key, (DatabaseObject_Menu)o.Value);
            }
            if (posts.Count == 0)
            {
                return posts;
            }

            // IsIndex is a 1-based position in dictionary enumeration order, so the first menu
            // gets 1, the second 2.
            long indx = 1;
            foreach (var post in posts)
            {
                // Each menu triggers its own menus_role query, so n menus cost n extra queries;
                // GetPostsForSql avoids this with one batched query.
                posts[post.Key].Roles = DatabaseObject_MenuRole.GetPosts(new Dictionary<String, List<String>> { { "where", new List<String>() { "menus_role.menu_id=" + post.Key.ToString() } } }).Values;
                posts[post.Key].IsIndex = indx;
                ++indx;
            }

            return posts;
        }

        /// <summary>
        /// The 'L' filter is appended to the caller's list itself, so that list carries the extra
        /// condition after the call.
        /// </summary>
        public static Dictionary<long, DatabaseObject_Menu> GetPostsForSql(List<String> options_w)
        {
            options_w.Add("menus.note='L'");

            String sql = _GetBaseQueryString(new Dictionary<string, List<String>> { { "where", options_w }, { "order", new List<String> { "menus.ranking" } } }, TABLE_NAME, ID_FIELD);
            List<Dictionary<String, String>> DT_ = DatabaseObject.GetSqlData("evdenexweb", TABLE_NAME, sql);
            Dictionary<long, DatabaseObject_Menu> posts = new Dictionary<long, DatabaseObject_Menu>();

            if (DT_.Count > 0)
            {
                // All roles for the returned menu ids are fetched in one IN query, then split per
                // menu below by matching Menu_id.
                var Roles = DatabaseObject_MenuRole.GetPostsForSql((DT_.Select(s => s[ID_FIELD])).ToList());

                for (int i = 0; i < DT_.Count; ++i)
                {
                    DatabaseObject_Menu post = new DatabaseObject_Menu();
                    post.IsIndex = (i + 1);
                    // Blank id or numeric columns become 0 instead of failing in Parse.
                    post.TmpId = DT_[i][ID_FIELD].IsNullOrWhiteSpace() ? 0 : long.Parse(DT_[i][ID_FIELD]);

                    post.Parent_id = DT_[i]["parent_id"].IsNullOrWhiteSpace() ? 0 : long.Parse(DT_[i]["parent_id"]);
                    post.Name = DT_[i]["name"];
                    post.Note = DT_[i]["note"];
                    post.TableComment = DT_[i]["table_comment"];
                    post.TotalLevel = DT_[i]["total_level"].IsNullOrWhiteSpace() ? 0 : int.Parse(DT_[i]["total_level"]);
                    post.CurrentLevel = DT_[i]["current_level"].IsNullOrWhiteSpace() ? 0 : int.Parse(DT_[i]["current_level"]);
                    post.SortType = DT_[i]["sort_type"];
                    post.DataType = DT_[i]["data_type"];
                    post.DataOperation = DT_[i]["data_operation"];
                    post.MainView = DT_[i]["mainview"];
                    post.Chrs = DT_[i]["chrs"];
                    post.ModifierKeys = DT_[i]["modifierkeys"];
                    post.Directions = DT_[i]["directions"];
                    post.Ranking = DT_[i]["ranking"].IsNullOrWhiteSpace() ? 0 : int.Parse(DT_[i]["ranking"]);
                    // Roles with a Menu_id matching this menu's id are kept.
                    post.Roles = Roles.Where(w => w.Menu_id == post.GetId).ToList();

                    posts.Add(post.GetId, post);
                }
            }
            return posts;
        }

        /// <summary>
        /// Runs after a single-object load and fills Roles, which preDelete relies on.
        /// </summary>
        protected override bool postLoad()
        {
            Roles = DatabaseObject_MenuRole.GetPosts(new Dictionary<String, List<String>> { { "where", new List<String>() { "menus_role.menu_id=" + this.GetId.ToString() } } }).Values;
            return true;
        }

        /// <summary>
        /// Deletes every linked role before the menu itself is removed; Roles must already be
        /// filled by postLoad or a GetPosts call, or the loop fails on null.
        /// </summary>
        protected override bool preDelete()
        {
            foreach (var Role in Roles)
            {
                Role.delete(true);
            }
            return true;
        }

        /// <summary>
        /// Walks the cached menus depth-first from parent_id, adding each child and then its own
        /// children, so after setNextAllMenus(5) the dictionary holds every menu below menu 5 at
        /// any depth.
        /// </summary>
        public void setNextAllMenus(long parent_id)
        {
            var NextMenus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == parent_id).ToList();

            if (NextMenus.Count > 0)
            {
                foreach (var m in NextMenus)
                {
                    nextAllMenus[m.GetId] = m;
                    setNextAllMenus(m.GetId);
                }
            }

        }

        /// <summary>
        /// Only direct children of this menu are returned, taken from the login-time menu cache and
        /// also stored in nextMenus.
        /// </summary>
        public List<DatabaseObject_Menu> getNextMenus()
        {
            nextMenus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.Parent_id == this.GetId).ToList();
            return nextMenus;
        }


        /// <summary>
        /// Builds the chain from the root down to id by following Parent_id upward. With menu 7
        /// under 3 and 3 under 0, the loop collects 7, 3, 0 and the reversal gives 0, 3, 7, so the
        /// stop value is kept at the front. A lookup that fails yields long.MaxValue, which also
        /// ends the loop and sits first in the result.
        /// </summary>
        public static List<long> getFirstMenuIds(long id)
        {
            List<long> menuIds = new List<long>();

            long menuId = id;
            menuIds.Add(menuId);

            while (menuId > 0 && menuId != long.MaxValue)
            {
                menuId = getPreviousMenuId(menuId);
                menuIds.Add(menuId);
            }

            menuIds.Reverse();
            return menuIds;
        }

        /// <summary>
        /// Returns the parent id only when getOneMenu yields a menu that reports isSaved();
        /// otherwise long.MaxValue, which getFirstMenuIds treats as a stop marker.
        /// </summary>
        public static long getPreviousMenuId(long id)
        {
            var menus = _InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == id).ToList();
            var menu = getOneMenu(menus);

            if (menu.isSaved())
            {
                return menu.Parent_id;
            }

            return long.MaxValue;
        }

        /// <summary>
        /// Returns the sole element when the collection has exactly one; with none or several it
        /// returns a fresh menu object instead of null, so callers can always call members on the
        /// result.
        /// </summary>
        public static DatabaseObject_Menu getOneMenu(ICollection<DatabaseObject_Menu> menus)
        {
            if (menus.Count() != 1)
            {
                return new DatabaseObject_Menu();
            }

            return menus.FirstOrDefault();
        }

        public DatabaseObject_Menu FirstMenu
        {
            get => firstMenu;
            set
            {
                if (firstMenu != value)
                {
                    firstMenu = value;
                    RaisePropertyChanged(() => FirstMenu);
                }
            }
        }

        public List<DatabaseObject_Menu> FirstMenus
        {
            get => firstMenus;
            set
            {
                if (firstMenus != value)
                {
                    firstMenus = value;
                    RaisePropertyChanged(() => FirstMenus);
                }
            }
        }

        public List<DatabaseObject_Menu> SecondaryMenus
        {
            get => secondaryMenus;
            set
            {
                if (secondaryMenus != value)
                {
                    secondaryMenus = value;
                    RaisePropertyChanged(() => SecondaryMenus);
                }
            }
        }

        /// <summary>
        /// Unlike most setters here, this one raises PropertyChanged even when the value is
        /// unchanged; StyleColor and KeyWord do the same.
        /// </summary>
        public int ProgressBarValue
        {
            get => progressBarValue;
            set
            {
                progressBarValue = value;
                RaisePropertyChanged(() => ProgressBarValue);
            }
        }

        public Visibility DisplayMenu
        {
            get => displayMenu;
            set
            {
                if(displayMenu != value)
                {
                    displayMenu = value;
                    RaisePropertyChanged(() => DisplayMenu);
                }
            }
        }


        /// <summary>
        /// Visible only when SortType is exactly "table"; it is computed on each read and raises no
        /// change notification, so bindings see a new SortType only when they re-read it.
        /// </summary>
        public Visibility DisplayHelp
        {
            get
            {
                if (SortType == "table")
                {
                    return Visibility.Visible;
                }
                else
                {
                   return Visibility.Collapsed;
                }
            }
        }


        public bool IsExpandSecondaryMenus
        {
            get => isExpandSecondaryMenus;
            set
            {
                if (isExpandSecondaryMenus != value)
                {
                    isExpandSecondaryMenus = value;
                    RaisePropertyChanged(() => IsExpandSecondaryMenus);
                }
            }
        }

        public Visibility IsToggleButtonDisplay
        {
            get => isToggleButtonDisplay;
            set
            {
                if (isToggleButtonDisplay != value)
                {
                    isToggleButtonDisplay = value;
                    RaisePropertyChanged(() => IsToggleButtonDisplay);
                }
            }
        }


        public Brush BorderBrush
        {
            get => borderBrush;
            set
            {
                if (borderBrush != value)
                {
                    borderBrush = value;
                    RaisePropertyChanged(() => BorderBrush);
                }
            }
        }


        public Brush Background
        {
            get => background;
            set
            {
                if (background != value)
                {
                    background = value;
                    RaisePropertyChanged(() => Background);
                }
            }
        }

        public Brush StyleColor
        {
            get => styleColor;
            set
            {
                styleColor = value;
                RaisePropertyChanged(() => StyleColor);
            }
        }

        public String KeyWord
        {
            get => keyWord;
            set
            {
                keyWord = value;
                RaisePropertyChanged(() => KeyWord);
            }
        }
    }

    /// <summary>
    /// 以 list.getOneMenu() 的形式调用 DatabaseObject_Menu.getOneMenu(list)
    /// </summary>
    public static class DatabaseObject_MenuExtension
    {
        /// <summary>
        /// Lets callers write menus.getOneMenu() with the same none-or-several fallback to a new
        /// menu.
        /// </summary>
        public static DatabaseObject_Menu getOneMenu(this ICollection<DatabaseObject_Menu> menus) => DatabaseObject_Menu.getOneMenu(menus);
    }
}
