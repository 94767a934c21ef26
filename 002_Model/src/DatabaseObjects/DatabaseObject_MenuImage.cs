/*
 * Maps rows of the menus_images table, which holds a menu id, a file name and a ranking, onto
 * typed properties over string column values in the fixed "evdenexweb" database. Besides the two
 * readers shared in form with the menu-help table, it can fetch an image's bytes from the remote
 * service into a local file. getLocalPath and DownFile both name the file by the record id, not by
 * the Filename column. DownFile contacts the service only when the target file is absent.
 */
using Infrastructure;
using Infrastructure.Attribute;
using Model.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace Model.DatabaseObjects
{
    [Serializable]
    public class DatabaseObject_MenuImage : DatabaseObject
    {
        /// <summary> 
        /// 插表的名称。
        /// </summary>
        public const string TABLE_NAME = "menus_images";

        /// <summary>
        /// ID的字段名称。
        /// </summary>
        private const string ID_FIELD = "image_id";

        /// <summary>
        /// Menu images share the fixed "evdenexweb" database with menu help.
        /// </summary>
        public static string CONNECTIONSTRING = "evdenexweb";

        public DatabaseObject_MenuImage()
        {
            __construct(CONNECTIONSTRING, TABLE_NAME, ID_FIELD);
            add("menu_id", "long", "");
            add("filename", "chr", "");
            // Ranking is declared with the "int" tag and an empty default, like the other columns.
            add("ranking", "int", "");
        }
        #region PROPERTY

        public long Menu_id
        {
            // Fails on the empty default; a numeric value must be loaded or set first.
            get { return long.Parse(this["menu_id"]); }
            set { this["menu_id"] = long.TryParse(value.ToString(), out _checklong) ? value.ToString() : "0"; }
        }
        public string Filename
        {
            get { return this["filename"]; }
            set { this["filename"] = value; }
        }
        public int Ranking
        {
            // int.Parse on the empty default throws, so Ranking needs a value before it is read.
            get { return int.Parse(this["ranking"]); }
            set { this["ranking"] = int.TryParse(value.ToString(), out _checkint) ? value.ToString() : "0"; }
        }
        #endregion PROPERTY
        #region Method

        /// <summary>
        /// 保存前做一些操作
        /// </summary>
        /// <returns></returns>
        protected override bool preInsert()
        {
            // No work before insert; the hook only returns true.
            return true;
        }

        public string getLocalPath()
        {
            // Builds a path under the current working directory at call time, e.g. id 15 gives
            // "<cwd>/Startup/Image/Menu/15"; a change of working directory moves the result.
            return Directory.GetCurrentDirectory() + "/Startup/Image/Menu/" + GetId.ToString();
        }
        public void DownFile(string fileName)
        {
            // An existing file is left as is, so a copy already on disk is never refreshed.
            if (!File.Exists(fileName))
            {
                byte[] content = new byte[0];
                try
                {
                    // The remote path ends with the record id, matching the local naming in
                    // getLocalPath.
                    content = WcfClient.NetTcpDatabaseObjectsClient.DownloadFile("/var/www/evdenex/publicdocuments/uploaded-files/menu/" + GetId.ToString());
                }
                catch { }

                // Any failure in the download is swallowed above and leaves the array empty, and
                // an empty array writes nothing, so a failed download leaves no file.
                if (content.Length > 0)
                    FileHeader.SaveDocument(fileName, content, true);
            }
        }

        #endregion Method
        #region Getter

        /// <summary>
        /// 通过一组参数获得多条帖子。
        /// 
        /// 这组参数可能的键值是：
        /// $in – 整数到整数的映射。必须使用SQL语言通过整数查询帖子
        /// $range – 键到范围的映射。范围的键必须是整数。
        /// $join – 要执行的SQL连接的列表
        /// $where – 必须被执行的SQL where子句的列表
        /// $group – 要执行的SQL group by子句的列表。
        /// $sortClauses – 需要执行的SQL order子句的列表。
        /// $select – 要获得的项目名称列表。防止泄露密码和邮箱地址。
        /// </summary>
        /// <param name="options"> 参数</param>
        /// <returns> 从数据库中所有的帖子或者是与特定条件相匹配的帖子。</returns>
        public static IDictionary<long, DatabaseObject_MenuImage> GetPosts(Dictionary<string, List<string>> options)
        {
            IList<Dictionary<string, string>> resultset = _GetBaseQuery(CONNECTIONSTRING, options, TABLE_NAME, ID_FIELD);
            IDictionary<long, DatabaseObject_MenuImage> out_posts = new Dictionary<long, DatabaseObject_MenuImage>();
            // Built objects are keyed by long and cast back to this type.
            foreach (KeyValuePair<long, object> item in BuildMultiple(typeof(DatabaseObject_MenuImage).ToString(), resultset))
                out_posts.Add(item.Key, (DatabaseObject_MenuImage)item.Value);
            // Empty results return without numbering.
            if (out_posts.Count <= 0) return out_posts;
            var index = (long)1;
            foreach (var item in out_posts)
            {
                // IsIndex runs from 1 in the dictionary's enumeration order.
                out_posts[item.Key].IsIndex = index;
                index++;
            }
            return out_posts;
        }

        /// <summary>
        /// 通过一组参数获得多条帖子。
        /// 
        /// 这组参数可能的键值是：
        /// $in – 整数到整数的映射。必须使用SQL语言通过整数查询帖子
        /// $range – 键到范围的映射。范围的键必须是整数。
        /// $join – 要执行的SQL连接的列表
        /// $where – 必须被执行的SQL where子句的列表
        /// $group – 要执行的SQL group by子句的列表。
        /// $sortClauses – 需要执行的SQL order子句的列表。
        /// $select – 要获得的项目名称列表。防止泄露密码和邮箱地址。
        /// </summary>
        /// <returns> 从数据库中所有的帖子或者是与特定条件相匹配的帖子。</returns>
        public static List<DatabaseObject_MenuImage> GetPostsForSql(List<string> in_select)
        {
            // Keeps only strings that parse as long, e.g. ["2", "", "9"] gives
            // "menus_images.menu_id IN (2,9)".
            var ids = in_select.Where(s => long.TryParse(s, out long n)).ToList();
            // No numeric ids means an empty list and no query.
            if (ids.Count == 0) return new List<DatabaseObject_MenuImage>();
            var where = new Dictionary<string, List<string>>();
            where.Add("where", new List<string>() { "menus_images.menu_id IN (" + string.Join(",", ids) + ")" });
            string sql = _GetBaseQueryString(where, TABLE_NAME, ID_FIELD);
            // Runs against the same fixed database name as CONNECTIONSTRING.
            List<Dictionary<string, string>> resultset = GetSqlData("evdenexweb", TABLE_NAME, sql);
            List<DatabaseObject_MenuImage> out_posts = new List<DatabaseObject_MenuImage>();

            if (resultset.Count > 0)
            {
                // Each row must carry image_id, menu_id, filename and ranking keys, or the row
                // indexer throws.
                for (var i = 0; i < resultset.Count; i++)
                {
                    var temp = new DatabaseObject_MenuImage();
                    temp.IsIndex = i + 1;
                    // Blank key text becomes 0 instead of failing long.Parse.
                    temp.TmpId = StringHelper.IsNullOrWhiteSpace(resultset[i][ID_FIELD]) ? 0 : long.Parse(resultset[i][ID_FIELD]);
                    temp.Menu_id = StringHelper.IsNullOrWhiteSpace(resultset[i]["menu_id"]) ? 0 : long.Parse(resultset[i]["menu_id"]);
                    temp.Filename = resultset[i]["filename"];
                    // A blank ranking becomes 0, matching the setter's fallback.
                    temp.Ranking = StringHelper.IsNullOrWhiteSpace(resultset[i]["ranking"]) ? 0 : int.Parse(resultset[i]["ranking"]);
                    out_posts.Add(temp);
                }
            }
            return out_posts;
        }
        #endregion Getter

        public static string FromMenuName
        {
            get { return GetFromMenuName(TABLE_NAME); }
        }
    }

}
