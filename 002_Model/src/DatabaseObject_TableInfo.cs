/*
 * Lists the base tables in the public schema of a given database, each with its table comment, as
 * bindable objects. GetTableInfo first fetches the table names, then runs one extra query per
 * table to read its comment through obj_description. TableColumnInfos is not filled here. Callers
 * such as SearchQuery expect it to be assigned separately, for instance from
 * DatabaseObject_TableColumnInfo.GetTableFieldInfo.
 */
using Infrastructure;
using Microsoft.Practices.Prism.ViewModel;
using Model.DatabaseObjects;
using System;
using System.Collections.Generic;

namespace Model
{
    public class DatabaseObject_TableInfo : NotificationObject
    {
        public const string TABLE_NAME = "information_schema.tables";
        /// <summary>
        /// Static and mutable: read at each call of GetTableInfo.
        /// </summary>
        public static string CONNECTIONSTRING = Settings.DesktopDbName;

        private string tableSchema;
        public string TableSchema
        {
            get { return tableSchema;}
            set     
            {  
                if (tableSchema != value)
                {
                    tableSchema = value;
                    this.RaisePropertyChanged(()=>this.TableSchema);
                }
            }
        }
        private string tableName;
        public string TableName
        {
            get { return tableName;}
            set     
            {  
                if (tableName != value)
                {
                    tableName = value;
                    this.RaisePropertyChanged(()=>this.TableName);
                }
            }
        }

        private string tableComment;
        public string TableComment
        {
            get { return tableComment;}
            set     
            {  
                if (tableComment != value)
                {
                    tableComment = value;
                    this.RaisePropertyChanged(()=>this.TableComment);
                }
            }
        }

        private List<DatabaseObject_TableColumnInfo> tableColumnInfos;
        public List<DatabaseObject_TableColumnInfo> TableColumnInfos
        {
            get { return tableColumnInfos;}
            set     
            {  
                if (tableColumnInfos != value)
                {
                    tableColumnInfos = value;
                    this.RaisePropertyChanged(()=>this.TableColumnInfos);
                }
            }
        }

        /// <summary>
        /// GetTableInfo sets TableSchema to the database it lists, which the search page then uses
        /// as the database to search; a freshly constructed instance reports false.
        /// </summary>
        public bool IsLoad() {
            // Any non-blank TableSchema counts as loaded. Whitespace-only text counts as not
            // loaded.
            if (!StringHelper.IsNullOrWhiteSpace(tableSchema))
                return true;

            return false;
        }
        public DatabaseObject_TableInfo()
        {
        }

        /// <summary>
        /// Same quote doubling as in the column class: a'b becomes a''b.
        /// </summary>
        private static String EscapeSqlLiteral(String value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns an empty list when no table matches. One round trip is made per table found,
        /// plus the first one.
        /// </summary>
        public static List<DatabaseObject_TableInfo> GetTableInfo(String dbName) 
        {
            // table_type='BASE TABLE' leaves views out of the list.
            String sql =
            "SELECT"+
            "    table_name "+
            "FROM information_schema.tables "+
            "WHERE "+
            "   table_schema='public' AND table_type='BASE TABLE' AND table_catalog = '"+EscapeSqlLiteral(dbName)+"'";

            List<Dictionary<String, String>> TableItems = DatabaseObject.GetSqlData(CONNECTIONSTRING, TABLE_NAME, sql);
            List<DatabaseObject_TableInfo> objs = new List<DatabaseObject_TableInfo>();
            if (TableItems.Count > 0)
            {
                for (int i = 0; i < TableItems.Count; i++)
                {
                    DatabaseObject_TableInfo obj = new DatabaseObject_TableInfo();
                    obj.TableName = TableItems[i]["table_name"];
                    // The schema column was not selected, so the database name passed in is stored
                    // here. This is what makes IsLoad report true.
                    obj.TableSchema = dbName;

                    // The name is first quoted as an SQL identifier, then escaped for the
                    // surrounding string literal. For example my"tab becomes "my""tab", and a'b
                    // becomes "a''b". This keeps mixed-case or odd names resolvable by ::regclass.
                    sql = "select obj_description('public." + EscapeSqlLiteral("\"" + obj.TableName.Replace("\"", "\"\"") + "\"") + "'::regclass)";
                    List<Dictionary<String, String>> TableItems2 = DatabaseObject.GetSqlData(CONNECTIONSTRING, TABLE_NAME, sql);
                    // With no row returned, TableComment keeps its default null.
                    if (TableItems2.Count > 0)
                    {
                        obj.TableComment = TableItems2[0]["obj_description"];
                    }

                    objs.Add(obj);
                }
            }

            return objs;
        }
    }
}
