/*
 * Maps one database table row to an object that other code reads and writes by field name. A
 * subclass calls __construct with the connection string, table and id column, then registers
 * columns with add(). After that, load or loadByString fetches a row through the WCF client and
 * fills the field values through _init. Save and delete send the changes back, and each runs
 * overridable pre and post hooks around the remote call. Static helpers build SELECT strings from
 * an options dictionary and parse the delimited rows the client returns. The class also holds
 * DataGrid and TreeView state flags that raise change notifications.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml;
using Infrastructure;
using Infrastructure.Attribute;
using Microsoft.Practices.Prism.ViewModel;
using WcfClient;
using DateHelper = Infrastructure.DateHelper;
using StringHelper = Infrastructure.StringHelper;

namespace Model
{
    [Serializable]
    public abstract class DatabaseObject : NotificationObject
    {
        /// <summary>
        /// Maps each registered field name to an inner dictionary with a "value" key and a "type"
        /// key. The indexer setter also adds an "updated" key holding "True". The whole map is
        /// passed to the WCF client on load, update and insert.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _properties =
            new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// These are scratch out-targets for the TryParse checks in add. Only whether the parse
        /// succeeds matters, and each call overwrites them.
        /// </summary>
        protected int _checkint;
        protected long _checklong;
        protected float _checkfloat;
        protected double _checkdouble;
        protected decimal _checkdecimal;
        protected DateTime _checkdatetime;
        /// <summary>
        /// A value of zero or less means the row has not been stored yet, which is the test isSaved
        /// uses.
        /// </summary>
        protected Int64 _id = 0;
        protected string _table;
        protected string _connectionString;
        protected string _idField;

        public string _fromMenuName = "";

        /// <summary>
        /// Must run before load, Save or delete, because those methods build their queries and
        /// remote calls from these three values.
        /// </summary>
        public void __construct(string connectionString, string table, string idField)
        {
            _connectionString = connectionString;
            _table = table;
            _idField = idField;
            _fromMenuName = GetFromMenuName(table);
        }

        /// <summary>
        /// Returns the TableComment of the first TableInfos entry whose TableName equals the table.
        /// Returns "" when no entry matches.
        /// </summary>
        public static string GetFromMenuName(string table)
        {
            var res = (from w in _InitLoginDatabaseObjects.TableInfos
                       where w.TableName == table
                       select w).ToList();
            if (res.Count > 0)
            {
                return res.FirstOrDefault().TableComment;
            }
            return "";
        }


        /// <summary>
        /// Registers a field with a normalized default value. For "int" or "long", a default that
        /// does not parse becomes "0". For "float", "double" or "decimal" it becomes "0.00". For
        /// any other type, or no type, a whitespace-only default becomes "".
        /// </summary>
        protected void add(string field, string type = null, string defaultValue = "")
        {
            if (type != null)
            {
                switch (type)
                {
                    case "int":
                        if (!int.TryParse(defaultValue, out _checkint))
                        {
                            defaultValue = "0";
                        }

                        break;

                    case "long":
                        if (!long.TryParse(defaultValue, out _checklong))
                        {
                            defaultValue = "0";
                        }

                        break;

                    case "float":
                        if (!float.TryParse(defaultValue, out _checkfloat))
                        {
                            defaultValue = "0.00";
                        }

                        break;

                    case "double":
                        if (!double.TryParse(defaultValue, out _checkdouble))
                        {
                            defaultValue = "0.00";
                        }

                        break;

                    case "decimal":
                        if (!decimal.TryParse(defaultValue, out _checkdecimal))
                        {
                            defaultValue = "0.00";
                        }

                        break;

                    // A default that parses is rewritten in the "yyyy-MM-dd HH:mm:ss" form. One
                    // that does not parse becomes DateHelper.MinValue in that same form.
                    case "datetime":
                        defaultValue = !DateTime.TryParse(defaultValue, out _checkdatetime)
                            ? DateHelper.MinValue.ToString("yyyy-MM-dd HH:mm:ss")
                            : DateTime.Parse(defaultValue).ToString("yyyy-MM-dd HH:mm:ss");

                        break;

                    default:
                        defaultValue = StringHelper.IsNullOrWhiteSpace(defaultValue)
                            ? ""
                            : defaultValue;
                        break;
                }

            }
            else
            {
                defaultValue = StringHelper.IsNullOrWhiteSpace(defaultValue)
                    ? ""
                    : defaultValue;
            }

            // Registering a field a second time replaces its whole entry, so any "updated" mark
            // set by the indexer is lost.
            if (_properties.ContainsKey(field))
            {
                this._properties[field] = new Dictionary<string, string>()
                {
                    {
                        "value", StringHelper.IsNullOrWhiteSpace(defaultValue)
                            ? ""
                            : defaultValue
                    },
                    {
                        "type", type
                    }
                };
            }
            else
            {
                this._properties.Add(field, new Dictionary<string, string>()
                {
                    {
                        "value", StringHelper.IsNullOrWhiteSpace(defaultValue)
                            ? ""
                            : defaultValue
                    },
                    {
                        "type", type
                    }
                });
            }
        }



        /// <summary>
        /// Queries by a numeric match on the field, which defaults to the id column. For example,
        /// load(42) builds "Select * from {table} where {idField} = 42". Only the id column is
        /// rejected when the id is zero or less. Other fields still run a query with that number.
        /// </summary>
        public bool load(Int64 id, string field = null)
        {
            if (StringHelper.IsNullOrWhiteSpace(field))
            {
                field = _idField;
            }

            if ((field == _idField) && (id <= 0))
            {
                return false;
            }



            // The id is written without quotes, so the column is compared as a number.
            string query = $"Select * from {_table} where {field} = {id}";

            return _load(query);
        }

        /// <summary>
        /// Returns false without querying when no field name is given. A null str becomes an empty
        /// value, so the query compares the field with ''.
        /// </summary>
        public bool loadByString(string str, string field)
        {
            if (StringHelper.IsNullOrWhiteSpace(field))
            {
                return false;
            }

            // Doubling single quotes keeps the value inside the SQL literal, so O'Neil is sent as
            // 'O''Neil'.
            string value = str?.Replace("'", "''");
            string query = $"Select * from {_table} where {field} = '{value}'";
            return _load(query);
        }

        /// <summary>
        /// The id column comes first, followed by every registered field in dictionary order, each
        /// with the prefix. With the prefix "t.", the first entry is "t.{idField}".
        /// </summary>
        protected List<string> getSelectFields(string prefix = "")
        {
            var fields = new List<string>()
            {
                prefix + _idField
            };
            foreach (var keyvPair in _properties)
            {
                fields.Add(prefix + keyvPair.Key);
            }
            return fields;
        }

        /// <summary>
        /// Returns false if the remote call throws or returns no columns. Otherwise it fills the
        /// fields and then runs postLoad. The value postLoad returns is ignored, so a loaded row
        /// always reports true.
        /// </summary>
        protected bool _load(string query)
        {
            IDictionary<string, string> data = new Dictionary<string, string>();
            try
            {
                data = WcfClient.NetTcpDatabaseObjectsClient.GetRow(_connectionString, _table, _idField, _properties, query);
            }
            catch
            {
                return false;
            }

            if (data.Count == 0)
            {
                return false;
            }

            _init(data);

            postLoad();
            return true;
        }



        /// <summary>
        /// Fills _id and every registered field from one row. Registered fields that are missing
        /// from the row, or whose value is whitespace, become "". Columns that are not registered
        /// are ignored.
        /// </summary>
        public void _init(IDictionary<string, string> row)
        {

            // Throws if the row lacks the id column or the value is not an Int64. _load does not
            // catch this, although its remote call is wrapped.
            _id = Int64.Parse(row[_idField].ToString());

            foreach (var _property in _properties)
            {
                if (!row.ContainsKey(_property.Key))
                {
                    this._properties[_property.Key]["value"] = "";
                    continue;
                }
                this._properties[_property.Key]["value"] =
                    (StringHelper.IsNullOrWhiteSpace(row[_property.Key]) ? "" : row[_property.Key]);
            }
        }


        /// <summary>
        /// Creates one object per row of the class named by Class, using its parameterless
        /// constructor, and fills it with _init. The results are keyed by GetId. When two rows
        /// share an id, the later object replaces the earlier one.
        /// </summary>
        public static IDictionary<long, object> BuildMultiple(string Class, IList<Dictionary<string, string>> data)
        {
            IDictionary<long, object> container = new Dictionary<long, object>();
            foreach (var row in data)
            {
                var classT = Type.GetType(Class);
                var obj = Activator.CreateInstance(classT);
                classT.GetMethod("_init").Invoke(obj, new object[] { row });
                // GetId is a property, so it is read with the GetProperty binding rather than
                // called as a method.
                var id = (Int64)classT.InvokeMember("GetId", BindingFlags.GetProperty, null, obj, null);
                if (!container.ContainsKey(id))
                {
                    container.Add(id, obj);
                }
                else
                {
                    container[id] = obj;
                }
            }
            return container;
        }

        /// <summary>
        /// The getter returns "" for unregistered names and whitespace values. The setter ignores
        /// unregistered names, cleans the value with FixString, and marks the field as updated.
        /// Neither accessor raises a change notification.
        /// </summary>
        public string this[string name]
        {
            get
            {
                if (!this._properties.ContainsKey(name))
                {
                    return "";
                }

                if (!StringHelper.IsNullOrWhiteSpace(this._properties[name]["value"]))
                {
                    return this._properties[name]["value"];
                }

                return "";
            }
            set
            {
                if (this._properties.ContainsKey(name))
                {
                    this._properties[name]["value"] = FixString(value);
                    // The inner dictionary holds only strings, so the flag is stored as the text
                    // "True".
                    this._properties[name]["updated"] = true.ToString();
                }
            }
        }

        /// <summary>
        /// Chooses an update or an insert by isSaved. If the matching pre hook returns false,
        /// nothing is sent. An exception from the client yields false. The final result comes from
        /// the matching post hook, which runs only after the remote call succeeds.
        /// </summary>
        public bool Save(bool useTransactions = true)
        {
            bool saved = isSaved();
            bool result;
            if (saved)
            {
                result = preUpdate();
            }
            else
            {
                result = preInsert();
            }
            if (!result)
            {
                return false;
            }

            if (saved)
            {
                try
                {
                    result = WcfClient.NetTcpDatabaseObjectsClient.Update(_connectionString, _table, _properties, _idField, _id);
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                try
                {
                    // An insert counts as successful only when the returned id is above zero. A
                    // returned zero or negative id is still stored, so the object stays unsaved.
                    _id = WcfClient.NetTcpDatabaseObjectsClient.Save(_connectionString, _table, _idField, _properties);

                }
                catch
                {
                    return false;
                }

                if (_id > 0)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            if (result)
            {
                if (saved)
                {
                    result = postUpdate();
                }
                else
                {
                    result = postInsert();
                }
            }

            return result;
        }
        /// <summary>
        /// Returns false for an object that was never saved, when preDelete returns false, or when
        /// the client throws. After a successful delete, postDelete decides the result. _id is left
        /// unchanged, so isSaved still reports true.
        /// </summary>
        public bool delete(bool useTransactions = true)
        {
            if (!isSaved())
            {
                return false;
            }
            bool result = preDelete();
            if (result)
            {
                try
                {
                    result = WcfClient.NetTcpDatabaseObjectsClient.Delete(_connectionString, _table, _idField, _id);

                }
                catch
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            if (result)
            {
                result = postDelete();
            }


            return result;
        }

        public Int64 GetId => _id;

        public bool isSaved()
        {
            return GetId > 0;
        }

        /// <summary>
        /// Subclasses override these hooks. A pre hook that returns false cancels the operation. A
        /// post hook's return value becomes the result of Save or delete.
        /// </summary>
        protected virtual bool preInsert()
        {
            return true;
        }

        protected virtual bool postInsert()
        {
            return true;
        }

        protected virtual bool preUpdate()
        {
            return true;
        }

        protected virtual bool postUpdate()
        {
            return true;
        }

        protected virtual bool preDelete()
        {
            return true;
        }

        protected virtual bool postDelete()
        {
            return true;
        }

        /// <summary>
        /// Runs after _init on each successful load. _load ignores its return value.
        /// </summary>
        protected virtual bool postLoad()
        {
            return true;
        }




        /// <summary>
        /// datagrid选中状态
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// datagrid只读状态
        /// </summary>
        private bool isReadOnly;
        /// <summary>
        /// treeview 选中展开状态
        /// </summary>
        private bool isExpanded;
        /// <summary>
        /// treeview 编辑状态
        /// </summary>
        private bool isEdit;

        /// <summary>
        /// DataGrid copy 选中数据集合
        /// </summary>
        [CnColumnNameAttribute("选中")]
        public bool IsSelected
        {
            get { return isSelected; }
            // Unlike IsEnabled and IsReadOnly, this setter raises PropertyChanged on every
            // assignment, even when the value does not change.
            set
            {
                isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }
        /// <summary>
        /// IsEnabled and IsReadOnly are kept as opposites, and each setter updates the other. The
        /// inequality checks end the back-and-forth: setting IsEnabled to false sets IsReadOnly to
        /// true, which sets IsEnabled to false again and stops there.
        /// </summary>
        private bool isEnabled = true;
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    RaisePropertyChanged(() => IsEnabled);
                    IsReadOnly = !isEnabled;
                }
            }
        }
        /// <summary>
        /// datagrid只读状态
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
            set
            {
                if (isReadOnly != value)
                {
                    isReadOnly = value;
                    RaisePropertyChanged(() => IsReadOnly);
                    IsEnabled = !isReadOnly;
                }
            }
        }

        /// <summary>
        /// DataGrid copy 序列号
        /// </summary>
        [CnColumnNameAttribute("序号")]
        public Int64 IsIndex { get; set; }
        /// <summary>
        /// TreeView 展开、收起状态属性
        /// </summary>
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                RaisePropertyChanged(() => IsExpanded);
            }
        }

        /// <summary>
        /// TreeView 编辑、非编辑状态
        /// </summary>
        public bool IsEdit
        {
            get { return isEdit; }
            set
            {
                isEdit = value;
                RaisePropertyChanged(() => IsEdit);
            }
        }

        /// <summary>
        /// TreeView 临时值
        /// </summary>
        public Int64 TmpId { get => _id; set => _id = value; }



        /// <summary>
        /// Builds the query from the options, fetches the rows, and parses each row into a
        /// column-to-value dictionary. Returns an empty list if the client throws or returns no
        /// rows.
        /// </summary>
        public static IList<Dictionary<string, string>> _GetBaseQuery(string connectionString, Dictionary<string, List<string>> options, string table, string idField)
        {

            var query = _GetBaseQueryString(options, table, idField);

            List<Dictionary<string, string>> data = new List<Dictionary<string, string>>();
            List<string> items;
            try
            {
                items = WcfClient.NetTcpDatabaseObjectsClient.GetRows(connectionString, table, query);
            }
            catch
            {
                return data;
            }

            if (items.Count == 0)
            {
                return data;
            }

            data = GetProcessData(data, items);

            return data;
        }


        /// <summary>
        /// Changes the caller's options dictionary: select becomes count(*), and order and limit
        /// become empty. Empty lists override the defaults in _GetBaseQueryString, so the default
        /// ORDER BY is dropped. Returns 0 when the query fails, returns no row, lacks a "count"
        /// column, or the value does not parse.
        /// </summary>
        public static long _GetCount(string connectionString, Dictionary<string, List<string>> options, string table, string idField)
        {
            if (options.ContainsKey("select"))
            {
                options["select"] = new List<string> { "count(*)" };
            }
            else
            {
                options.Add("select", new List<string> { "count(*)" });
            }
            if (options.ContainsKey("order"))
            {
                options["order"] = new List<string>();
            }
            else
            {
                options.Add("order", new List<string>());
            }
            options["limit"] = new List<string>();

            var query = _GetBaseQueryString(options, table, idField);
            try
            {

                return long.Parse(GetSqlData(connectionString, table, query)[0]["count"]);
            }
            catch
            {
                return 0;
            }

        }

        /// <summary>
        /// Runs a query that is already built. Any exception, including one raised while parsing
        /// the rows, yields an empty list.
        /// </summary>
        public static List<Dictionary<string, string>> GetSqlData(string dbName, string table, string query)
        {

            try
            {
                List<Dictionary<string, string>> data = new List<Dictionary<string, string>>();

                var items = NetTcpDatabaseObjectsClient.GetRows(dbName, table, query);

                if (items.Count > 0)
                {
                    data = GetProcessData(data, items);
                }
                return data;
            }
            catch
            {
                return new List<Dictionary<string, string>> { };
            }
        }
        /// <summary>
        /// Each row string has the form "name^value`name^value`". Trailing backticks are removed,
        /// the string is split on backticks, and each piece is split on carets. For example,
        /// "a^1`b^2`" becomes {a:"1", b:"2"}. A repeated name keeps its last value. A value
        /// containing a caret is cut at that caret. A piece with no caret throws. Results are
        /// appended to the list passed in, and that same list is returned.
        /// </summary>
        public static List<Dictionary<string, string>> GetProcessData(List<Dictionary<string, string>> data, List<string> rows)
        {
            foreach (var row in rows)
            {
                Dictionary<string, string> tmpData = new Dictionary<string, string>();

                foreach (var item in row.TrimEnd(new char[] { '`' }).Split(new char[] { '`' }))
                {
                    var tmpName = item.Split(new char[] { '^' });
                    if (!tmpData.ContainsKey(tmpName[0]))
                    {
                        tmpData.Add(tmpName[0], tmpName[1]);
                    }
                    else
                    {
                        tmpData[tmpName[0]] = tmpName[1];
                    }
                }
                data.Add(tmpData);

            }
            return data;

        }


        /// <summary>
        /// Starts from defaults: select "{table}.*" and order "{table}.{idField} ASC", with every
        /// other clause empty. Each option whose key is known replaces its default completely,
        /// after whitespace entries are dropped. Options with unknown keys are ignored.
        /// </summary>
        public static string _GetBaseQueryString(Dictionary<string, List<string>> options, string table, string idField)
        {

            Dictionary<string, List<string>> query = new Dictionary<string, List<string>>
            {
                {
                    "select",
                    new List<string>
                    {
                        $"{table}.*"
                    }
                },
                {
                    "inner join",
                    new List<string>()
                },
                {
                    "left outer join",
                    new List<string>()
                },
                {
                    "right outer join",
                    new List<string>()
                },
                {
                    "where",
                    new List<string>()
                },
                {
                    "or",
                    new List<string>()
                },
                {
                    "group by",
                    new List<string>()
                },
                {
                    "limit",
                    new List<string>()
                },
                {
                    "order",
                    new List<string>
                    {
                        $"{table}.{idField} ASC",
                    }
                }
            };

            foreach (var option in options)
            {
                if (query.ContainsKey(option.Key))
                {
                    var tmpOptions = (from w in options[option.Key]
                                      where !StringHelper.IsNullOrWhiteSpace(w)
                                      select w).ToList();
                    query[option.Key] = tmpOptions;
                }
            }

            var select = "SELECT " + string.Join(",", query["select"]);
            var from = "FROM " + $"{table}";
            // Each join keyword is written once, and its entries are joined with spaces. An entry
            // such as "b ON a.x = b.x" completes the clause, and later entries must carry their
            // own join syntax.
            var leftJoin = (query["left outer join"].Count == 0) ? "" : "LEFT OUTER JOIN " + string.Join(" ", query["left outer join"]);
            var rightJoin = (query["right outer join"].Count == 0) ? "" : "RIGHT OUTER JOIN " + string.Join(" ", query["right outer join"]);
            var innerJoin = (query["inner join"].Count == 0) ? "" : "INNER JOIN " + string.Join(" ", query["inner join"]);

            var where = (query["where"].Count == 0) ? "" : "WHERE " + string.Join(" AND ", query["where"]);
            var or = (query["or"].Count == 0) ? "" : "OR " + string.Join(" OR ", query["or"]);
            var groupBy = (query["group by"].Count == 0) ? "" : "GROUP BY " + string.Join(",", query["group by"]);
            var order = (query["order"].Count == 0) ? "" : "ORDER BY " + string.Join(",", query["order"]);
            // The last entry is the row count and the first is the offset. ["20","10"] gives
            // "LIMIT 10 OFFSET 20", and a single entry ["5"] gives "LIMIT 5 OFFSET 5".
            var limit = (query["limit"].Count == 0) ? "" : "LIMIT " + query["limit"].LastOrDefault() + " OFFSET " + query["limit"].FirstOrDefault() + "";


            // Clauses are joined in a fixed order, with inner joins before left and right joins.
            // Empty clauses leave extra spaces in the string.
            return $"{select} {from} {innerJoin} {leftJoin} {rightJoin} {where} {or} {groupBy} {order} {limit}";

        }


        /// <summary>

        /// XML字符串数据转换为数据集

        /// </summary>

        /// <param name="xmlData">XML字符串数据</param>

        /// <returns>数据集</returns>

        public static DataSet ConvertXMLToDataSet(string xmlData)
        {

            // Setting XmlResolver to null stops the reader from resolving external resources. On
            // failure, the error is shown in a message box and null is returned. The reader is
            // closed in every case.
            XmlTextReader xmlReader = null;

            try
            {
                DataSet ds = new DataSet();

                xmlReader = new XmlTextReader(new System.IO.StringReader(xmlData));
                xmlReader.XmlResolver = null;

                ds.ReadXml(xmlReader);

                return ds;
            }

            catch (Exception ex)
            {
                ShowMessageHeader.ShowMessage($"错误信息: ConvertXMLToDataSet ({ex.Message})  ", MessageBoxButton.OK, MessageBoxImage.Asterisk, "提示信息", true);

                return null;
            }

            finally
            {
                xmlReader?.Close();
            }

        }

        /// <summary>
        /// Despite its name, the parameter holds the text to clean. Text that parses as a DateTime
        /// is returned unchanged. Otherwise, each line has "•" replaced by "˙" and tabs, spaces and
        /// ideographic spaces trimmed from its ends. The lines are then rejoined with "\n", and
        /// leading and trailing newlines are removed. For example, "  a \n\tb " becomes "a\nb".
        /// Carriage returns are not trimmed. Null or whitespace-only input returns "".
        /// </summary>
        public string FixString(string useTransactions)
        {
            DateTime dateTime;
            if (DateTime.TryParse(useTransactions, out dateTime))
            {
                return useTransactions;
            }
            string newString = useTransactions;
            string convert = "";
            char[] charsToTrim = { (char)0x9, (char)0x20, (char)0x3000 };
            if (!StringHelper.IsNullOrWhiteSpace(newString))
            {
                List<string> lines = new List<string>(newString.Split('\n'));
                if (lines.Count > 1)
                {
                    foreach (var line in lines)
                    {
                        convert += line.Replace("•", "˙").Trim(charsToTrim) + "\n";
                    }
                    convert = convert.Trim(new char[]
                    {
                        '\n'
                    });
                }
                else
                {
                    convert = newString.Replace("•", "˙").Trim(charsToTrim);
                }
            }


            if (!StringHelper.IsNullOrWhiteSpace(convert))
            {
                return convert;
            }

            return "";
        }

        /// <summary>
        /// Reads only the first custom attribute on the property. Returns "" if the property is
        /// missing, has no attributes, or its first attribute is not a CnColumnNameAttribute.
        /// </summary>
        public static string GetCnColumnName(Type t, string columnName)
        {
            try
            {
                return (t.GetProperty(columnName).GetCustomAttributes(false)[0] as CnColumnNameAttribute).CnName;
            }
            catch
            {
                return "";
            }
        }
    }
}
