/*
 * Keeps the login-time state in static members and builds it in stages.
 * InitLoginWebDatabaseObjects loads table info and three single records. UpDateMenus then fills
 * Menus, either from an encrypted local cache or from a fresh load, and SetAuth derives the
 * allowed menu IDs from Menus and the current user. The category properties and the converters
 * find menus by scanning Menus, so they see only what the latest load put there.
 * processHistoryMenu keeps an ordered, renumbered list of recently opened menus under a lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using Infrastructure;
using Model.DatabaseObjects;
using WcfClient;

namespace Model
{
    public class _InitLoginDatabaseObjects
    {
        //历史菜单遍历
        static readonly object lockObj = new object();

        /// <summary>
        /// Moves a menu to the end of HistoryMenus when method is "add", or just removes it for any
        /// other method; entries are matched by MainView, not by reference. Example: with history
        /// [A,B,C], an add of a menu sharing B's MainView gives [A,C,B'] with IsIndex 1,2,3. The
        /// menu named 首页欢迎页 is never recorded.
        /// </summary>
        public static void processHistoryMenu(DatabaseObject_Menu menu, string method)
        {
            if (menu.Name == "首页欢迎页")
            {
                return;
            }

            lock (lockObj)
            {
                //删除先
                List<DatabaseObject_Menu> menus =
                    HistoryMenus.Where(w => w.MainView == menu.MainView).ToList();

                // Only the first matching entry is removed, so if two entries already shared a
                // MainView, one of them stays.
                if (menus.Count > 0)
                {
                    HistoryMenus.Remove(menus.FirstOrDefault());
                }

                if (method == "add")
                {
                    HistoryMenus.Add(menu);
                }

                //索引
                int index = 1;
                // Renumbering runs on every call so that IsIndex stays a 1-based position matching
                // list order, even after a removal from the middle.
                foreach (var historyMenu in HistoryMenus)
                {
                    historyMenu.IsIndex = index;
                    index++;
                }
            }
        }

        #region 权限

        //历史菜单
        public static List<DatabaseObject_Menu> HistoryMenus = new List<DatabaseObject_Menu>();

        //表格数据
        public static List<DatabaseObject_Menu> TableMenus = new List<DatabaseObject_Menu>();

        //通用信息
        public static List<DatabaseObject_TableInfo> TableInfos = new List<DatabaseObject_TableInfo>();

        /// <summary>
        /// The backing fields start as empty objects rather than null, so reads made before
        /// InitLoginWebDatabaseObjects still get an object; the property accessors add no logic.
        /// </summary>
        private static DatabaseObject_Desktop selfDesktop = new DatabaseObject_Desktop();

        public static DatabaseObject_Desktop SelfDesktop
        {
            get { return selfDesktop; }
            set { selfDesktop = value; }
        }

        private static DatabaseObject_AgencyBasic agencyBasic = new DatabaseObject_AgencyBasic();

        public static DatabaseObject_AgencyBasic AgencyBasic
        {
            get { return agencyBasic; }
            set { agencyBasic = value; }
        }

        private static DatabaseObject_Menu agency = new DatabaseObject_Menu();

        public static DatabaseObject_Menu Agency
        {
            get { return agency; }
            set { agency = value; }
        }

        private static DatabaseObject_Menu division = new DatabaseObject_Menu();

        public static DatabaseObject_Menu Division
        {
            get { return division; }
            set { division = value; }
        }

        private static DatabaseObject_Menu department = new DatabaseObject_Menu();

        public static DatabaseObject_Menu Department
        {
            get { return department; }
            set { department = value; }
        }

        private static DatabaseObject_Menu role = new DatabaseObject_Menu();

        public static DatabaseObject_Menu Role
        {
            get { return role; }
            set { role = value; }
        }

        private static DatabaseObject_Menu level = new DatabaseObject_Menu();

        public static DatabaseObject_Menu Level
        {
            get { return level; }
            set { level = value; }
        }

        private static DatabaseObject_User user = new DatabaseObject_User();

        public static DatabaseObject_User User
        {
            get { return user; }
            set { user = value; }
        }

        private static DatabaseObject_Duser duser = new DatabaseObject_Duser();

        public static DatabaseObject_Duser Duser
        {
            get { return duser; }
            set { duser = value; }
        }


        /// <summary>
        /// IDs of the menus the current login may open, rebuilt from scratch by SetAuth.
        /// </summary>
        private static List<long> auths = new List<long>();

        public static List<long> Auths
        {
            get { return auths; }
            set { auths = value; }
        }

        private static string last_login;

        public static string Last_login
        {
            get { return last_login; }
            set { last_login = value; }
        }

        /// <summary>
        /// Keyed by menu ID, and its key set is what SetAuth checks stored authorities against. The
        /// whole dictionary is replaced by UpDateMenus, ReadMenuDate and writeMenuDate, never
        /// merged.
        /// </summary>
        private static Dictionary<long, DatabaseObject_Menu> menus = new Dictionary<long, DatabaseObject_Menu>();

        public static Dictionary<long, DatabaseObject_Menu> Menus
        {
            get { return menus; }
            set { menus = value; }
        }

        /// <summary>
        /// Each category property re-scans Menus by exact Name on every read and passes the matches
        /// to getOneMenu. The result follows whatever Menus holds at that moment, at the cost of a
        /// full scan per read.
        /// </summary>
        public static DatabaseObject_Menu DivisionFirstMenu
        {
            get
            {
                return
                    DatabaseObject_Menu.getOneMenu(Menus.Values.Where(w => w.Name == "部门分类").ToList());
            }
        }

        public static DatabaseObject_Menu DesktopFirstMenu
        {
            get
            {
                return
                    DatabaseObject_Menu.getOneMenu(Menus.Values.Where(w => w.Name == "软件菜单分类").ToList());
            }
        }

        public static DatabaseObject_Menu LevelFirstMenu
        {
            get
            {
                return
                    DatabaseObject_Menu.getOneMenu(
                        Menus.Values.Where(w => w.Name == "级别分类").ToList());
            }
        }

        public static DatabaseObject_Menu RoleFirstMenu
        {
            get
            {
                return
                    DatabaseObject_Menu.getOneMenu(Menus.Values.Where(w => w.Name == "角色分类").ToList());
            }
        }

        public static DatabaseObject_Menu EmphasisMenu
        {
            get
            {
                return
                    DatabaseObject_Menu.getOneMenu(
                        Menus.Values.Where(w => w.Name == "重要级别分类").ToList());
            }
        }

        public static DatabaseObject_Menu EmergencyMenu
        {
            get
            {
                return
                    DatabaseObject_Menu.getOneMenu(
                        Menus.Values.Where(w => w.Name == "紧急级别分类").ToList());
            }
        }

        public static DatabaseObject_Menu DocumentMenu
        {
            get
            {
                return
                    DatabaseObject_Menu.getOneMenu(
                        Menus.Values.Where(w => w.Name == "文档分类").ToList());
            }
        }

        public static DatabaseObject_Menu AdminRoleMenu
        {
            get
            {
                return
                    DatabaseObject_Menu.getOneMenu(
                        Menus.Values.Where(w => w.Name == "管理员").ToList());
            }
        }

        private static DatabaseObject_TaskWorkplan workplanTask = new DatabaseObject_TaskWorkplan();

        public static DatabaseObject_TaskWorkplan WorkplanTask
        {
            get { return workplanTask; }
            set { workplanTask = value; }
        }

        /// <summary>
        /// Its Ts_update is the version stamp for the menu cache; UpDateMenus reads this backing
        /// field directly.
        /// </summary>
        private static DatabaseObject_WebTest webTest = new DatabaseObject_WebTest();

        public static DatabaseObject_WebTest WebTest
        {
            get { return webTest; }
            set { webTest = value; }
        }

        #endregion
        #region 初始化登录数据库对象

        /// <summary>
        /// 初始化登录数据库对象
        /// </summary>
        /// <returns></returns>
        public static bool InitLoginWebDatabaseObjects()
        {
            // Table info is loaded first and retried once after a two-second pause. An empty
            // result on both tries fails the whole initialisation.
            TableInfos = DatabaseObject_TableInfo.GetTableInfo(Settings.DesktopDbName);

            if (TableInfos.Count == 0)
            {
                Thread.Sleep(2000);
                TableInfos = DatabaseObject_TableInfo.GetTableInfo(Settings.DesktopDbName);

                if (TableInfos.Count == 0)
                {
                    return false;
                }
            }

            // Each remaining step stops at the first failed load and returns false. Records loaded
            // before the failure stay assigned to their static properties.
            SelfDesktop = new DatabaseObject_Desktop();
            if (!SelfDesktop.loadByString("mO6wzpie", "code")) return false; //加载本程序代号

            AgencyBasic = new DatabaseObject_AgencyBasic();
            if (!AgencyBasic.load(1, null)) return false; //加载机构基础信息

            // WebTest has to load here for UpDateMenus to do anything, since that method starts by
            // checking webTest.isSaved().
            WebTest = new DatabaseObject_WebTest();
            if (!WebTest.load(1, null)) return false; //加载测试用户数据

            return true;
        }

        /// <summary>
        /// Keeps Menus in step with webTest.Ts_update. If the cached stamp is the same or newer,
        /// menus are read from menus.dat; otherwise they are reloaded and the cache is rewritten.
        /// When WebTest is not saved, nothing happens and Menus keeps its previous contents.
        /// </summary>
        public static void UpDateMenus()
        {
            if (webTest.isSaved())
            {
                FileInfo timeFile = new FileInfo(Environment.CurrentDirectory + "/menus.time");
                FileInfo menusFile = new FileInfo(Environment.CurrentDirectory + "/menus.dat");
                // If either file of the pair is missing, a full reload runs, which also rewrites
                // both files.
                if (!timeFile.Exists || !menusFile.Exists)
                {
                    writeMenuDate(webTest.Ts_update);
                    return;
                }

                DateTime lastTime;
                // The stamp file is decrypted with the same key that writeMenuDate uses to encrypt
                // it.
                byte[] buffer = EncryptDecrypt.Decrypt("MENU_CACHE_KEY_PLACEHOLDER",
                    File.ReadAllBytes(Environment.CurrentDirectory + "/menus.time"));
                using (var read = new MemoryStream(buffer))
                {
                    try
                    {
                        DataContractSerializer serializer = new DataContractSerializer(typeof(DateTime));
                        read.Write(buffer, 0, buffer.Length);
                        // Position is reset to 0 so that ReadObject starts at the beginning of the
                        // stream.
                        read.Position = 0;
                        lastTime = (DateTime) serializer.ReadObject(read);
                    }
                    catch (Exception e)
                    {
                        // An unreadable stamp falls back to DateHelper.MinValue after the error is
                        // shown, and the comparison below then decides between cache and reload
                        // against that value.
                        lastTime = DateHelper.MinValue;
                        MessageBox.Show(e.Message);
                    }
                }

                // A result <= 0 means the server stamp is not newer than the cached one. Example:
                // a cached stamp equal to Ts_update reads the cache, while a Ts_update one second
                // later triggers a reload.
                if (webTest.Ts_update.CompareTo(lastTime) <= 0)
                {
                    // If menus.dat cannot be read, the result is an empty dictionary and both
                    // cache files are deleted, so a later UpDateMenus rebuilds them.
                    Menus = ReadMenuDate(webTest.Ts_update);
                }
                else
                {
                    writeMenuDate(webTest.Ts_update);
                }
            }
        }

        /// <summary>
        /// Loads Menus from the cache without comparing stamps. If menus.dat is missing or
        /// unreadable, Menus becomes empty.
        /// </summary>
        public static void ReadMenuDate()
        {
            Menus = ReadMenuDate(WebTest.Ts_update);
        }

        /// <summary>
        /// Returns an empty dictionary when menus.dat is absent or fails to decrypt or deserialize.
        /// </summary>
        private static Dictionary<long, DatabaseObject_Menu> ReadMenuDate(DateTime dateTime)
        {
            FileInfo menusFile = new FileInfo(Environment.CurrentDirectory + "/menus.dat");
            Dictionary<long, DatabaseObject_Menu> readMenus = new Dictionary<long, DatabaseObject_Menu>();
            if (menusFile.Exists)
            {
                try
                {
                    byte[] buffer =
                        EncryptDecrypt.Decrypt("MENU_CACHE_KEY_PLACEHOLDER",
                            File.ReadAllBytes(Environment.CurrentDirectory + "/menus.dat"));
                    using (var read = new MemoryStream(buffer))
                    {
                        // This known-type list must match the one in writeMenuDate so that brush
                        // and transform values held in menu objects can be deserialized.
                        List<Type> knowTypes = new List<Type>();
                        knowTypes.Add(typeof(System.Windows.Media.SolidColorBrush));
                        knowTypes.Add(typeof(System.Windows.Media.MatrixTransform));
                        DataContractSerializer serializer =
                            new DataContractSerializer(typeof(Dictionary<long, DatabaseObject_Menu>), knowTypes);

                        read.Write(buffer, 0, buffer.Length);
                        read.Position = 0;
                        readMenus = (Dictionary<long, DatabaseObject_Menu>) serializer.ReadObject(read);
                    }
                }
                catch (Exception e)
                {
                    // Deleting both files on failure makes UpDateMenus find a missing cache next
                    // time and rebuild it.
                    ExErrorOut.FileDelete(Environment.CurrentDirectory + "/menus.time");
                    ExErrorOut.FileDelete(Environment.CurrentDirectory + "/menus.dat");

                    MessageBox.Show(e.Message);
                }
            }

            return readMenus;
        }

        /// <summary>
        /// Reloads Menus, then rewrites the encrypted stamp and menu files. The old files are
        /// deleted before writing so a failed or skipped write never leaves a stale pair behind.
        /// When Menus comes back empty nothing is written, so the next UpDateMenus tries a reload
        /// again.
        /// </summary>
        private static void writeMenuDate(DateTime dateTime)
        {
            Menus = DatabaseObject_Menu.GetPostsForSql(new List<string>());
            ExErrorOut.FileDelete(Environment.CurrentDirectory + "/menus.time");
            ExErrorOut.FileDelete(Environment.CurrentDirectory + "/menus.dat");
            if (Menus.Count > 0)
            {
                try
                {
                    using (var write = new MemoryStream())
                    {
                        DataContractSerializer serializer = new DataContractSerializer(typeof(DateTime));
                        // The stamp is written before the menus. If the menus write then throws,
                        // the catch deletes both files, so a stamp is not left on disk without its
                        // data.
                        serializer.WriteObject(write, dateTime);
                        write.Position = 0;
                        byte[] buffer = EncryptDecrypt.Encrypt("MENU_CACHE_KEY_PLACEHOLDER", write.ToArray());
                        File.WriteAllBytes(Environment.CurrentDirectory + "/menus.time", buffer);
                    }

                    using (var write = new MemoryStream())
                    {
                        List<Type> knowTypes = new List<Type>();
                        knowTypes.Add(typeof(System.Windows.Media.SolidColorBrush));
                        knowTypes.Add(typeof(System.Windows.Media.MatrixTransform));
                        DataContractSerializer serializer =
                            new DataContractSerializer(
                                typeof(Dictionary<long, DatabaseObject_Menu>), knowTypes);
                        serializer.WriteObject(write, Menus);

                        write.Position = 0;
                        byte[] buffer = EncryptDecrypt.Encrypt("MENU_CACHE_KEY_PLACEHOLDER", write.ToArray());
                        File.WriteAllBytes(Environment.CurrentDirectory + "/menus.dat", buffer);
                    }
                }
                catch (Exception e)
                {
                    ExErrorOut.FileDelete(Environment.CurrentDirectory + "/menus.time");
                    ExErrorOut.FileDelete(Environment.CurrentDirectory + "/menus.dat");

                    MessageBox.Show(e.Message);
                }
            }
        }

        /// <summary>
        /// 设置权限
        /// </summary>
        public static bool SetAuth()
        {
            // A new list replaces Auths on each call, so earlier grants do not carry over.
            Auths = new List<long>();

            List<long> AllMenus = Menus.Select(s => s.Key).ToList();

            // With no menus loaded, no rights can be granted and the method reports failure.
            if (AllMenus.Count == 0) return false;

            // User takes precedence: when it is saved, Duser is not consulted at all.
            if (User.isSaved())
            {
                //管理员权限分配
                var adminMenu = DatabaseObject_Menu.getOneMenu(Menus.Values.Where(w => w.MainView == "XiTongCaiDanView").ToList());
                if (adminMenu.isSaved())
                {
                    foreach (var menu in Menus.Values.ToList().Where(w => w.Parent_id == adminMenu.GetId).Where(
                        w => w.Name == "首页" || w.Name == "系统管理"))
                    {
                        RecursiveMenu(menu);
                        Auths.Add(menu.GetId);
                    }
                }
            }
            else if (Duser.isSaved() && Duser.Auths.Count > 0)
            {
                // A stored authority is granted only if its ID is still a key of Menus. Any other
                // authority is deleted through delete(true) and not granted.
                foreach (DatabaseObject_DuserAuth duserAuth in Duser.Auths)
                {
                    if (AllMenus.Contains(duserAuth.Authority))
                    {
                        Auths.Add(duserAuth.Authority);
                    }
                    else
                    {
                        duserAuth.delete(true);
                    }
                }
            }

            // True when at least one menu ID was granted.
            return Auths.Count > 0;
        }

        //递归权限菜单
        private static void RecursiveMenu(DatabaseObject_Menu menu)
        {
            // Fills FirstMenus with the direct children and adds each child's ID to Auths; the
            // caller adds the menu's own ID.
            menu.FirstMenus =
                Menus.Values.ToList().Where(
                    w =>
                        w.Parent_id == menu.GetId).ToList();
            if (menu.FirstMenus.Count > 0)
            {
                foreach (var item in menu.FirstMenus)
                {
                    Auths.Add(item.GetId);
                    // Children with SortType "table" are granted but not descended into, so menus
                    // below a table entry are not added.
                    if (item.SortType != "table")
                    {
                        // The children computed here are computed again inside the recursive call;
                        // the count check only saves a call for leaf menus.
                        item.FirstMenus =
                            Menus.Values.ToList().Where(w => w.Parent_id == item.GetId).ToList();
                        if (item.FirstMenus.Count > 0)
                        {
                            RecursiveMenu(item);
                        }
                    }
                }
            }
        }

        #endregion

        private static string searchKeyWord;

        public static string SearchKeyWord
        {
            get { return searchKeyWord; }
            set { searchKeyWord = value; }
        }
    }
}
