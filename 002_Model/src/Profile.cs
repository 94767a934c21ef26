/*
 * Keeps a set of name/value settings read from a table with one key column and one value column,
 * and tracks a pending action for each entry so changes can be sent back later. load fills the
 * in-memory map, the indexer and unSet change entries and mark them for insert, update or delete,
 * and Save sends each marked entry to the database service and then clears its mark. delete
 * removes rows for every known entry and field. The static helpers build SELECT text, run it
 * through the service, and group multi-row results into one instance of a named subclass per
 * filter-value combination.
 */
using Infrastructure;
using Microsoft.Practices.Prism.ViewModel;
using Model.Profiles;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using WcfClient;

namespace Model
{
    public abstract class Profile:NotificationObject
    {
        #region change types
        /// <summary>
        /// Action codes stored as strings in each entry's "action" slot; Save picks the service
        /// call from them.
        /// </summary>
        protected const string ACTION_NONE = "0";
        protected const string ACTION_UPDATE = "1";
        protected const string ACTION_INSERT = "2";
        protected const string ACTION_DELETE = "3";
        #endregion

        /// <summary>
        /// load, Save and delete read the connection string and table, so __construct must run
        /// before them.
        /// </summary>
        protected string _connectionString;
        protected string _table;
        protected string _keyField = "profile_key";
        protected string _valueField = "profile_value";

        /// <summary>
        /// Picks how the indexer setter converts a value for a key not yet present; the setter
        /// resets it to "chr" after each such assignment, so a type only applies to one new key.
        /// </summary>
        public string valueFieldtype = "chr";
        ObservableCollection<ProfileField> fields = new ObservableCollection<ProfileField>();


        #region filters
        /// <summary>
        /// Column/value pairs added as equality conditions in load and copied into the filters for
        /// every Save and delete call.
        /// </summary>
        protected Dictionary<string, string> _filters = new Dictionary<string, string>();
        #endregion

        #region properties
        /// <summary>
        /// Maps each property name to a two-slot dictionary: "value" (blank stored as "") and
        /// "action" (one of the codes above).
        /// </summary>
        protected IDictionary<string, Dictionary<string, string>> _properties = new Dictionary<string, Dictionary<string, string>>();
        #endregion
        #region constructors
        protected Profile():base()
        {

        }

        protected void __construct(string connectionString, string table)
        {
            this._connectionString = connectionString;
            this._table = table;
        }
        #endregion
        #region public methods
        public void load()
        {
            // Column order in the format arguments: {0} is the table, {1} the key column and {2}
            // the value column.
            string query = string.Format("Select {1},{2} from {0}", _table, _keyField, _valueField);
            //Apply filters
            if (_filters.Count > 0)
            {
                IList<string> filters = new List<string>();
                foreach (var value in _filters)
                {
                    // Each filter value goes into the query text unchanged, and a blank value
                    // becomes empty text after "=".
                    filters.Add(value.Key + " = " + (StringHelper.IsNullOrWhiteSpace(value.Value) ? "" : value.Value));
                }

                query += string.Format(" where {0}", string.Join(" and ", filters));
            }

            IList<Dictionary<string, string>> rows = Profile.GetResults(_connectionString, _table, query);
            foreach(var result in rows)
            {
                if (!_properties.ContainsKey(result[_keyField]))
                {
                    // Every loaded entry starts with action NONE, so it is only written back if it
                    // is changed later.
                    _properties.Add(result[_keyField], new Dictionary<string, string>() { { "value", StringHelper.IsNullOrWhiteSpace(result[_valueField])?"":result[_valueField] }, { "action", ACTION_NONE } });
                }
                else
                {
                    _properties[result[_keyField]] = new Dictionary<string, string>() { { "value", StringHelper.IsNullOrWhiteSpace(result[_valueField]) ? "" : result[_valueField] }, { "action", ACTION_NONE } };
                }

                // A blank value is marked INSERT and then passed to unSet, which removes INSERT
                // entries, so rows with blank values end up with no entry at all.
                if (StringHelper.IsNullOrWhiteSpace(_properties[result[_keyField]]["value"]))
                {
                    _properties[result[_keyField]] = new Dictionary<string, string>() { { "value", "" }, { "action", ACTION_INSERT } };

                    unSet(result[_keyField]);
                }
            }
        }

        public string this[string name]
        {
            get
            {
                // A missing name or an entry without a "value" slot both read as "", so callers
                // cannot tell absent from empty.
                if(_properties.ContainsKey(name) && _properties[name].ContainsKey("value") ){
                    return _properties[name]["value"];
                }
                else
                {
                    return "";
                }
            }
            set
            {
                if(_properties.ContainsKey(name))
                {
                    _properties[name]["value"] = StringHelper.IsNullOrWhiteSpace(value)?"":value;

                    // An entry still waiting to be inserted stays INSERT; otherwise it becomes
                    // UPDATE.
                    if (_properties[name]["action"] != ACTION_INSERT)
                        _properties[name]["action"] = ACTION_UPDATE;

                    // Clearing an existing entry passes it to unSet: a stored entry (now UPDATE)
                    // becomes DELETE, and an unsaved INSERT entry is dropped.
                    if(String.IsNullOrWhiteSpace(value))
                    {
                        unSet(name);
                    }
                }
                else
                {
                    string default_value;
                    // Converts a new value by valueFieldtype; for example with "int", "abc"
                    // becomes "0" and "42" stays "42", and with "datetime" a parsable value is
                    // rewritten as yyyy-MM-dd HH:mm:ss.
                    switch (valueFieldtype)
                    {
                        case "int":
                            default_value = (int.TryParse(value, out int ivalue) ? value : "0");
                            break;
                        case "long":
                            default_value = (long.TryParse(value, out long lvalue) ? value : "0");
                            break;
                        case "datetime":
                            default_value = (DateTime.TryParse(value, out DateTime dvalue) ? DateTime.Parse(value).ToString("yyyy-MM-dd HH:mm:ss") : DateHelper.MinValue.ToString("yyyy-MM-dd HH:mm:ss"));
                            break;
                        case "float":
                            default_value = (float.TryParse(value, out float fvalue) ? value : "0.00");
                            break;
                        default:
                            default_value = (StringHelper.IsNullOrWhiteSpace(value) ? "" : value);
                            break;
                    }

                    // Only the default "chr" case can yield a blank value, so a blank assignment
                    // to a new key adds nothing, while numeric and date types add "0", "0.00" or
                    // the minimum date.
                    if (!StringHelper.IsNullOrWhiteSpace(default_value))
                    {
                        _properties.Add(name, new Dictionary<string, string> { { "value", default_value }, { "action", ACTION_INSERT } });
                    }

                    valueFieldtype = "chr";
                }
            }
        }

        /// <summary>
        /// Returns quietly for unknown names; an entry never written to the database is removed
        /// outright, while stored ones are kept and marked DELETE so Save can remove their rows.
        /// </summary>
        public void unSet(string name)
        {
            if (!_properties.ContainsKey(name))
            {
                return;
            }
            switch(_properties[name]["action"])
            {
                case ACTION_NONE:
                case ACTION_UPDATE:
                    _properties[name]["action"] = ACTION_DELETE;
                    break;
                case ACTION_INSERT:
                    _properties.Remove(name);
                    break;
                case ACTION_DELETE:
                    break;
            }
        }

        public bool Save(bool useTransactions = true)
        {
            bool processed = true;
            // ToList takes a snapshot because the loop removes DELETE entries from _properties as
            // it goes.
            foreach (var kvp in _properties.ToList())
            {
                //Insert/update filters
                Dictionary<string, string> filters = new Dictionary<string, string>(_filters);

                // The shared filters are copied and then get this entry's key and value, so each
                // service call is limited to the one row matching both the filter columns and this
                // property.
                if (filters.ContainsKey(_keyField))
                {
                    filters[_keyField] = kvp.Key;
                }
                else
                {
                    filters.Add(_keyField, kvp.Key);
                }

                //Insert/update values
                if (filters.ContainsKey(_valueField))
                {
                    filters[_valueField] = StringHelper.IsNullOrWhiteSpace(kvp.Value["value"])?"":kvp.Value["value"];
                }
                else
                {
                    filters.Add(_valueField, StringHelper.IsNullOrWhiteSpace(kvp.Value["value"]) ? "" :kvp.Value["value"]);
                }

                switch(kvp.Value["action"])
                {
                    // Any unknown action code is treated like NONE and nothing is sent.
                    default:
                    case ACTION_NONE:
                        break;
                    case ACTION_DELETE:
                        try
                        {
                            // &= keeps false once any call reports failure, but the loop still
                            // goes on to the next entries.
                            processed &= NetTcpDatabaseObjectsClient.DeleteProfile(_connectionString, _table, filters);
                        }
                        catch
                        {
                            // An exception ends Save at once: entries already handled have been
                            // reset or removed, while later ones keep their actions for the next
                            // Save.
                            return false;
                        }
                        break;
                    case ACTION_INSERT:
                        try
                        {
                            processed &= NetTcpDatabaseObjectsClient.SaveProfile(_connectionString, _table, filters, "ACTION_INSERT");
                        }
                        catch
                        {
                            return false;
                        }
                        break;
                    case ACTION_UPDATE:
                        try
                        {
                            processed &= NetTcpDatabaseObjectsClient.SaveProfile(_connectionString, _table, filters, "ACTION_UPDATE");
                        }
                        catch
                        {
                            return false;
                        }
                        break;
                }
                // Runs whatever the service returned: deleted entries leave the map and all others
                // are reset to NONE.
                if(kvp.Value["action"] == Profile.ACTION_DELETE)
                {
                    _properties.Remove(kvp.Key);
                }
                else
                {
                    _properties[kvp.Key]["action"] = Profile.ACTION_NONE;
                }
            }

            return processed;
        }

        public bool delete()
        {
            bool processed = true;
            // Fields missing from the map are added with action DELETE so that they are deleted
            // along with the loaded entries.
            if(Fields.Count>0)
            {
                foreach(var field in Fields)
                {
                    if (!_properties.ContainsKey(field.FieldName))
                    {
                        _properties.Add(field.FieldName, new Dictionary<string, string>());
                        _properties[field.FieldName] = new Dictionary<string, string>() { { "value", string.IsNullOrWhiteSpace(field.FieldValue)?"":field.FieldValue }, { "action",  Profile.ACTION_DELETE} };
                    }
                }
            }
            // Every entry is deleted whatever its action, with its key and value as filters; the
            // map itself is left unchanged.
            foreach (var kvp in _properties)
            {
                //Filters
                Dictionary<string, string> filters = new Dictionary<string, string>(_filters);

                if (filters.ContainsKey(_keyField))
                {
                    filters[_keyField] = kvp.Key;
                }
                else
                {
                    filters.Add(_keyField, kvp.Key);
                }

                if (filters.ContainsKey(_valueField))
                {
                    filters[_valueField] = kvp.Value["value"];
                }
                else
                {
                    filters.Add(_valueField, kvp.Value["value"]);
                }

                try
                {
                    processed &= NetTcpDatabaseObjectsClient.DeleteProfile(_connectionString, _table, filters);
                }
                catch
                {
                    // The first exception stops the loop and reports failure, so later entries are
                    // not deleted.
                    return false;
                }
            }
            return processed;
        }

        #endregion

        #region static methods
        /// <summary>
        /// Produces SELECT fields FROM table WHERE col IN (ids) AND ...; for example {"user_id":
        /// [1, 2]} gives "user_id IN (1, 2)".
        /// </summary>
        public static IList<Dictionary<string, string>> GetRows(string connectionString, string table, Dictionary<string,List<long>> filters, List<string> fields)
        {
            var query = string.Format("SELECT {1} FROM {0}", table, string.Join(", ",fields));
            IList<string> _filters = new List<string>();

            foreach (var kvp in filters)
            {
                _filters.Add(kvp.Key + " IN (" + string.Join(", ", kvp.Value) + ")");
            }
            query += string.Format(" WHERE {0}", string.Join(" AND ", _filters));

            return GetResults(connectionString, table, query);
        }

        /// <summary>
        /// Service exceptions and empty results both yield an empty list, so callers cannot tell a
        /// failure from no rows.
        /// </summary>
        public static IList<Dictionary<string, string>> GetResults(string connectionString, string table, string query)
        {
            List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
            List<string> rows = new List<string>();
            try
            {
                rows = NetTcpDatabaseObjectsClient.GetRows(connectionString, table, query);
            }
            catch
            {
                return list;
            }
            if (rows.Count == 0)
            {
                return list;
            }

            // DatabaseObject.GetProcessData turns the raw row strings from the service into one
            // column-to-value dictionary per row.
            list = DatabaseObject.GetProcessData(list, rows);

            return list;
        }

        /// <summary>
        /// Class must be a name Type.GetType can resolve to a Profile subclass with a parameterless
        /// constructor; an instance is created only to read its table and column names.
        /// </summary>
        public static IDictionary<string, Profile> BuildMultiple(string connectionString, string Class, Dictionary<string, List<long>> filters, string idField)
        {
            IDictionary<string, Profile> list = new Dictionary<string, Profile>();

            Type objType = Type.GetType(Class);
            Object obj = Activator.CreateInstance(objType);

            // Reads the non-public instance fields by name through reflection, so any subclass
            // values set in its constructor are used here.
            string _table          = (String)objType.InvokeMember("_table", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField | BindingFlags.IgnoreCase, null, obj, null);
            string _keyField        = (String)objType.InvokeMember("_keyField", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField | BindingFlags.IgnoreCase, null, obj, null);
            string _valueField      = (String)objType.InvokeMember("_valueField", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField | BindingFlags.IgnoreCase, null, obj, null);

            // idField is selected with the key and value columns; each filter column used below to
            // build the group key has to be present in the returned rows.
            List<string> _fields = new List<string>();
            _fields.Add(idField);
            _fields.Add(_keyField);
            _fields.Add(_valueField);

            IList<Dictionary<string, string>> rows = Profile.GetRows(connectionString, _table, filters, _fields);

            foreach (var row in rows)
            {
                List<string> records = new List<string>();

                //Loop to construct key
                foreach (var kvp in filters)
                {
                    records.Add(row[kvp.Key]);
                }

                // The group key joins the row's filter-column values in dictionary order, for
                // example filters on a and b with a=3 and b=7 give "3,7".
                string key = string.Join(",", records);

                if (!list.ContainsKey(key))
                {
                    //Create new record
                    Object temp = Activator.CreateInstance(Type.GetType(Class));
                    list.Add(key, (Profile)temp);
                }

                //Append value at the given key
                string _fieldName = row[_keyField];
                string _fieldValue = row[_valueField];

                // Assigns by indexer, so a later row with the same property name in the same group
                // replaces the earlier one; entries start as NONE.
                list[key]._properties[_fieldName] = new Dictionary<string, string> { { "value", string.IsNullOrWhiteSpace(_fieldValue) ? "" : _fieldValue }, { "action", Profile.ACTION_NONE } };
            }

            return list;
        }
        #endregion

        #region accessors

        public string Ts_update
        {
            get
            {
                // Reads through the indexer, which returns "" for a missing name.
                try
                {
                    return this["ts_update"];
                }
                catch
                {
                    return "";
                }
            }
            set
            {
                // Goes through the indexer setter, so a new timestamp is converted by
                // valueFieldtype and marked for insert.
                this["ts_update"] = value;
            }
        }

        public ObservableCollection<ProfileField> Fields
        {
            get { return fields; }
            set
            {
                fields = value;
                // Raising the change notification lets bound views pick up the new collection;
                // changes made inside the existing collection do not raise it here.
                RaisePropertyChanged(() => Fields);
            }
        }
        #endregion
    }
}
