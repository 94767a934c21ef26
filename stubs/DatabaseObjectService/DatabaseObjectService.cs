// Stand-in for the database server's IDuplex service (001_DatabaseObjectDuplexLibrary): reads and writes on PostgreSQL, server files and the logged-in client list.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using DatabaseObjectDuplexLibrary;
using Infrastructure;
using Npgsql;

namespace DatabaseObjectService
{
    /// <summary>
    /// 数据库对象服务，每个客户端会话一个实例
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class DatabaseObjectService : IDuplex
    {
        /// <summary>
        /// 配置表的值字段（Profile._valueField）
        /// </summary>
        private const string PROFILE_VALUE_FIELD = "profile_value";

        private readonly string sessionId;
        private readonly ICallback callback;

        public DatabaseObjectService()
        {
            OperationContext context = OperationContext.Current;
            sessionId = context.SessionId;
            callback = context.GetCallbackChannel<ICallback>();
            // 会话结束时注销它的登录
            context.InstanceContext.Closed += (s, e) => Clients.Close(sessionId);
            context.InstanceContext.Faulted += (s, e) => Clients.Close(sessionId);
        }

        public DateTime GetTime()
        {
            return DateTime.Now;
        }

        public string GetSessionId()
        {
            return sessionId;
        }

        public long Save(string entitieName, string table, string idField, Dictionary<string, Dictionary<string, string>> row, long duser_id)
        {
            try
            {
                string db = EncryptDecrypt.DecryptMono("entitieName", entitieName);
                string tableName = EncryptDecrypt.DecryptMono("table", table);
                List<NpgsqlParameter> parameters = new List<NpgsqlParameter>();
                List<string> fields = new List<string>();
                foreach (var property in row)
                {
                    parameters.Add(Database.TypedParameter("p" + parameters.Count, Value(property.Value, "value"), Value(property.Value, "type")));
                    fields.Add(Database.Quote(property.Key));
                }
                string sql = fields.Count == 0
                    ? $"INSERT INTO {Database.Quote(tableName)} DEFAULT VALUES RETURNING {Database.Quote(idField)}"
                    : $"INSERT INTO {Database.Quote(tableName)} ({string.Join(",", fields)}) VALUES ({string.Join(",", parameters.Select(s => "@" + s.ParameterName))}) RETURNING {Database.Quote(idField)}";
                long id = Convert.ToInt64(Database.Scalar(db, sql, parameters));
                Clients.Changed(sessionId, db, tableName);
                return id;
            }
            catch (Exception ex)
            {
                Log("Save", ex);
                return 0;
            }
        }

        public bool Update(string entitieName, string table, Dictionary<string, Dictionary<string, string>> row, long duser_id, string idField, long id = 0)
        {
            try
            {
                string db = EncryptDecrypt.DecryptMono("entitieName", entitieName);
                string tableName = EncryptDecrypt.DecryptMono("table", table);
                List<NpgsqlParameter> parameters = new List<NpgsqlParameter>();
                List<string> sets = new List<string>();
                foreach (var property in row)
                {
                    NpgsqlParameter parameter = Database.TypedParameter("p" + parameters.Count, Value(property.Value, "value"), Value(property.Value, "type"));
                    parameters.Add(parameter);
                    sets.Add(Database.Quote(property.Key) + "=@" + parameter.ParameterName);
                }
                if (sets.Count == 0)
                {
                    return false;
                }
                parameters.Add(new NpgsqlParameter("id", id));
                string sql = $"UPDATE {Database.Quote(tableName)} SET {string.Join(",", sets)} WHERE {Database.Quote(idField)}=@id";
                bool result = Database.Execute(db, sql, parameters) > 0;
                if (result)
                {
                    Clients.Changed(sessionId, db, tableName);
                }
                return result;
            }
            catch (Exception ex)
            {
                Log("Update", ex);
                return false;
            }
        }

        public bool SaveProfile(string entitieName, string table, Dictionary<string, string> row, string operating, long duser_id)
        {
            try
            {
                string db = EncryptDecrypt.DecryptMono("entitieName", entitieName);
                string tableName = EncryptDecrypt.DecryptMono("table", table);
                List<NpgsqlParameter> parameters = new List<NpgsqlParameter>();
                string sql;
                if (operating == "ACTION_INSERT")
                {
                    List<string> fields = new List<string>();
                    foreach (var field in row)
                    {
                        parameters.Add(Database.UntypedParameter("p" + parameters.Count, field.Value));
                        fields.Add(Database.Quote(field.Key));
                    }
                    sql = $"INSERT INTO {Database.Quote(tableName)} ({string.Join(",", fields)}) VALUES ({string.Join(",", parameters.Select(s => "@" + s.ParameterName))})";
                }
                else if (operating == "ACTION_UPDATE" && row.ContainsKey(PROFILE_VALUE_FIELD))
                {
                    parameters.Add(Database.UntypedParameter("v", row[PROFILE_VALUE_FIELD]));
                    sql = $"UPDATE {Database.Quote(tableName)} SET {Database.Quote(PROFILE_VALUE_FIELD)}=@v WHERE {Where(row, parameters)}";
                }
                else
                {
                    return false;
                }
                bool result = Database.Execute(db, sql, parameters) > 0;
                if (result)
                {
                    Clients.Changed(sessionId, db, tableName);
                }
                return result;
            }
            catch (Exception ex)
            {
                Log("SaveProfile", ex);
                return false;
            }
        }

        public bool Delete(string entitieName, string table, long duser_id, string idField, long id = 0)
        {
            try
            {
                string db = EncryptDecrypt.DecryptMono("entitieName", entitieName);
                string tableName = EncryptDecrypt.DecryptMono("table", table);
                string sql = $"DELETE FROM {Database.Quote(tableName)} WHERE {Database.Quote(idField)}=@id";
                bool result = Database.Execute(db, sql, new List<NpgsqlParameter> { new NpgsqlParameter("id", id) }) > 0;
                if (result)
                {
                    Clients.Changed(sessionId, db, tableName);
                }
                return result;
            }
            catch (Exception ex)
            {
                Log("Delete", ex);
                return false;
            }
        }

        public bool DeleteProfile(string entitieName, string table, Dictionary<string, string> row, long duser_id)
        {
            try
            {
                string db = EncryptDecrypt.DecryptMono("entitieName", entitieName);
                string tableName = EncryptDecrypt.DecryptMono("table", table);
                List<NpgsqlParameter> parameters = new List<NpgsqlParameter>();
                string sql = $"DELETE FROM {Database.Quote(tableName)} WHERE {Where(row, parameters)}";
                Database.Execute(db, sql, parameters);
                Clients.Changed(sessionId, db, tableName);
                return true;
            }
            catch (Exception ex)
            {
                Log("DeleteProfile", ex);
                return false;
            }
        }

        public byte[] GetRow(string entitieName, string table, string query, string _idField, Dictionary<string, Dictionary<string, string>> _properties, long duser_id)
        {
            try
            {
                string db = EncryptDecrypt.DecryptMono("entitieName", entitieName);
                List<Dictionary<string, string>> rows = Database.Query(db, EncryptDecrypt.DecryptMono("query", query), 1);
                return Database.Pack(rows.Count > 0 ? rows[0] : new Dictionary<string, string>());
            }
            catch (Exception ex)
            {
                Log("GetRow", ex);
                return null;
            }
        }

        public byte[] GetRows(string entitieName, string table, string query, long duser_id)
        {
            try
            {
                string db = EncryptDecrypt.DecryptMono("entitieName", entitieName);
                List<Dictionary<string, string>> rows = Database.Query(db, EncryptDecrypt.DecryptMono("query", query));
                // 每行 列名^值`列名^值`，由 DatabaseObject.GetProcessData 拆分
                return Database.Pack(rows.Select(r => string.Concat(r.Select(c => c.Key + "^" + c.Value + "`"))).ToList());
            }
            catch (Exception ex)
            {
                Log("GetRows", ex);
                return null;
            }
        }

        public bool UploadFile(byte[] bt, string outFilename)
        {
            try
            {
                string path = ServerPath(outFilename);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, bt ?? new byte[0]);
                return true;
            }
            catch (Exception ex)
            {
                Log("UploadFile", ex);
                return false;
            }
        }

        public bool MoveFile(string sourceFilename, string targetFilename)
        {
            try
            {
                string source = ServerPath(sourceFilename);
                string target = ServerPath(targetFilename);
                if (!File.Exists(source))
                {
                    return false;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                if (File.Exists(target))
                {
                    File.Delete(target);
                }
                File.Move(source, target);
                return true;
            }
            catch (Exception ex)
            {
                Log("MoveFile", ex);
                return false;
            }
        }

        public bool DeleteFile(string outFilename)
        {
            try
            {
                string path = ServerPath(outFilename);
                if (!File.Exists(path))
                {
                    return false;
                }
                File.Delete(path);
                return true;
            }
            catch (Exception ex)
            {
                Log("DeleteFile", ex);
                return false;
            }
        }

        public byte[] DownloadFile(string outFilename)
        {
            try
            {
                string path = ServerPath(outFilename);
                return File.Exists(path) ? Database.Compress(File.ReadAllBytes(path)) : null;
            }
            catch (Exception ex)
            {
                Log("DownloadFile", ex);
                return null;
            }
        }

        public bool BackupFile()
        {
            return false;
        }

        public void SetResult(string mess)
        {
        }

        /// <summary>
        /// 保持连接：客户端每分钟调用一次，调用本身使会话不因接收超时而关闭
        /// </summary>
        public void SetEnable()
        {
        }

        public bool IsLogin(long agency_id, long division_id, long duser_id)
        {
            return Clients.IsLogin(agency_id, division_id, duser_id);
        }

        public void Regist(long agency_id, long division_id, long duser_id)
        {
            Clients.Regist(sessionId, callback, agency_id, division_id, duser_id);
        }

        public void UnRegist(long agency_id, long division_id, long duser_id)
        {
            Clients.UnRegist(sessionId, agency_id, division_id, duser_id);
        }

        public void DisplayMess(string key, long agency_id, long division_id, long fromDuser_id, long toDuser_id = 0)
        {
        }

        /// <summary>
        /// 配置表的匹配条件：除值字段外的每个字段（过滤字段与 profile_key）
        /// </summary>
        private static string Where(Dictionary<string, string> row, List<NpgsqlParameter> parameters)
        {
            List<string> conditions = new List<string>();
            foreach (var field in row.Where(w => w.Key != PROFILE_VALUE_FIELD))
            {
                NpgsqlParameter parameter = Database.UntypedParameter("w" + parameters.Count, field.Value);
                parameters.Add(parameter);
                conditions.Add(Database.Quote(field.Key) + "=@" + parameter.ParameterName);
            }
            if (conditions.Count == 0)
            {
                throw new ArgumentException("没有匹配条件");
            }
            return string.Join(" AND ", conditions);
        }

        /// <summary>
        /// 客户端给出的服务器绝对路径，放在数据目录之下
        /// </summary>
        private static string ServerPath(string filename)
        {
            string root = ServerSettings.DataFolder;
            string relative = filename.Replace('\\', '/');
            string path = Path.GetFullPath(Path.Combine(root, relative.TrimStart('/')));
            if (!path.StartsWith(root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar))
            {
                throw new ArgumentException("路径不在数据目录内: " + filename);
            }
            return path;
        }

        /// <summary>
        /// 属性的 "value" 或 "type"，没有时为 null
        /// </summary>
        private static string Value(Dictionary<string, string> property, string name)
        {
            string value;
            return property != null && property.TryGetValue(name, out value) ? value : null;
        }

        private static void Log(string operation, Exception ex)
        {
            Console.WriteLine(operation + ": " + ex.Message);
        }
    }
}
