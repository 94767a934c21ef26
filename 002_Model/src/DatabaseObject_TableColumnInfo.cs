/*
 * Wraps one row of PostgreSQL's information_schema.columns as a bindable object and loads the
 * commented columns of one table in the public schema. GetTableFieldInfo builds a single query,
 * runs it through DatabaseObject.GetSqlData against the desktop database, and copies each returned
 * row into a new instance by column alias. Each property setter raises a change notification only
 * when the value actually differs, so assigning the same value again is silent.
 */
using Infrastructure;
using Microsoft.Practices.Prism.ViewModel;
using Model.DatabaseObjects;
using System;
using System.Collections.Generic;

namespace Model
{
    public class DatabaseObject_TableColumnInfo : NotificationObject
    {
        /// <summary>
        /// Passed to GetSqlData together with the SQL text.
        /// </summary>
        public const string TABLE_NAME = "information_schema.columns";
        /// <summary>
        /// Static and mutable: every call of GetTableFieldInfo reads whatever value it holds at
        /// that moment.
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

        private string columnName;
        public string ColumnName
        {
            get { return columnName;}
            set     
            {  
                if (columnName != value)
                {
                    columnName = value;
                    this.RaisePropertyChanged(()=>this.ColumnName);
                }
            }
        }

        private string dataType;
        public string DataType
        {
            get { return dataType;}
            set     
            {  
                if (dataType != value)
                {
                    dataType = value;
                    this.RaisePropertyChanged(()=>this.DataType);
                }
            }
        }

        private string columnComment;
        public string ColumnComment
        {
            get { return columnComment;}
            set     
            {  
                if (columnComment != value)
                {
                    columnComment = value;
                    this.RaisePropertyChanged(()=>this.ColumnComment);
                }
            }
        }

        /// <summary>
        /// True once TableSchema holds non-blank text. Because of the alias in the query, this
        /// happens for any instance filled by GetTableFieldInfo.
        /// </summary>
        public bool IsLoad() {
            if (!StringHelper.IsNullOrWhiteSpace(tableSchema))
                return true;

            return false;
        }
        public DatabaseObject_TableColumnInfo()
        {
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a '...' SQL literal, for example a'b
        /// becomes a''b. Null passes through unchanged.
        /// </summary>
        private static String EscapeSqlLiteral(String value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns an empty list when nothing matches. Results are never null from this method
        /// itself.
        /// </summary>
        public static List<DatabaseObject_TableColumnInfo> GetTableFieldInfo(String dbName,String tableName) 
        {
            // table_catalog (the database name) is aliased to table_schema. udt_name is mapped to
            // C#-style names, for example int4 becomes int, int8 becomes long and timestamptz
            // becomes datetime, with unknown types passed through as-is. The last WHERE condition
            // drops columns without a comment: for those col_description yields NULL, and NULL !=
            // '' is not true.
            String sql =
            "SELECT "+
            "    table_catalog AS table_schema,table_name,column_name,CASE WHEN udt_name IN ('int2','int4') THEN 'int' WHEN udt_name = 'int8' THEN 'long' WHEN udt_name = 'float4' THEN 'float' WHEN udt_name = 'float8' THEN 'double' WHEN udt_name = 'numeric' THEN 'decimal' WHEN udt_name IN ('timestamp','timestamptz','date') THEN 'datetime' ELSE udt_name END AS data_type,col_description((quote_ident(table_schema)||'.'||quote_ident(table_name))::regclass, ordinal_position) AS column_comment "+
            "FROM information_schema.columns "+
            "WHERE "+
            "   table_schema = 'public' AND table_catalog = '"+EscapeSqlLiteral(dbName)+"' AND table_name = '"+EscapeSqlLiteral(tableName)+"' AND col_description((quote_ident(table_schema)||'.'||quote_ident(table_name))::regclass, ordinal_position) != ''";

            // Each row is a dictionary keyed by the aliases in the SELECT list, so the keys read
            // below must match those aliases exactly.
            List<Dictionary<String, String>> TableItems = DatabaseObject.GetSqlData(CONNECTIONSTRING, TABLE_NAME, sql);
            List<DatabaseObject_TableColumnInfo> objs = new List<DatabaseObject_TableColumnInfo>();
            if (TableItems.Count > 0)
            {
                for (int i = 0; i < TableItems.Count; i++)
                {
                    DatabaseObject_TableColumnInfo obj = new DatabaseObject_TableColumnInfo();
                    obj.TableSchema = TableItems[i]["table_schema"];
                    obj.TableName = TableItems[i]["table_name"];
                    obj.ColumnName = TableItems[i]["column_name"];
                    obj.DataType = TableItems[i]["data_type"];
                    obj.ColumnComment = TableItems[i]["column_comment"];
                    objs.Add(obj);
                }
            }

            return objs;
        }
    }
}
