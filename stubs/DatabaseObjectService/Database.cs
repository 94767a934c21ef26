// Stand-in for the database server's data access: runs the client's queries and the writes it asks for on PostgreSQL (Npgsql).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using Npgsql;
using NpgsqlTypes;

namespace DatabaseObjectService
{
    /// <summary>
    /// PostgreSQL 数据访问
    /// </summary>
    public static class Database
    {
        /// <summary>
        /// 打开 entitieName 对应的数据库连接
        /// </summary>
        public static NpgsqlConnection Open(string entitieName)
        {
            string connectionString = ServerSettings.ConnectionString(entitieName);
            if (connectionString == null)
            {
                throw new ArgumentException("未知的数据库: " + entitieName);
            }
            NpgsqlConnection connection = new NpgsqlConnection(connectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// 执行查询，每行为 列名→值文本
        /// </summary>
        public static List<Dictionary<string, string>> Query(string entitieName, string query, int maxRows = int.MaxValue)
        {
            List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
            using (NpgsqlConnection connection = Open(entitieName))
            using (NpgsqlCommand command = new NpgsqlCommand(query, connection))
            using (NpgsqlDataReader reader = command.ExecuteReader())
            {
                while (rows.Count < maxRows && reader.Read())
                {
                    Dictionary<string, string> row = new Dictionary<string, string>();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[reader.GetName(i)] = ToText(reader.GetValue(i), reader.GetDataTypeName(i));
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>
        /// 执行带参数的语句，返回影响的行数
        /// </summary>
        public static int Execute(string entitieName, string sql, List<NpgsqlParameter> parameters)
        {
            using (NpgsqlConnection connection = Open(entitieName))
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters.ToArray());
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 执行带参数的语句，返回第一行第一列
        /// </summary>
        public static object Scalar(string entitieName, string sql, List<NpgsqlParameter> parameters)
        {
            using (NpgsqlConnection connection = Open(entitieName))
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters.ToArray());
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// 值转为客户端解析的文本：空值为 ""，时间 yyyy-MM-dd HH:mm:ss（date 为 yyyy-MM-dd），数字用 "." 作小数点
        /// </summary>
        public static string ToText(object value, string dataTypeName)
        {
            if (value == null || value is DBNull)
            {
                return "";
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString(dataTypeName == "date" ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            if (value is byte[])
            {
                return Convert.ToBase64String((byte[])value);
            }
            if (value is IFormattable)
            {
                return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            }
            return value.ToString();
        }

        /// <summary>
        /// 引用标识符（表名、列名）
        /// </summary>
        public static string Quote(string identifier)
        {
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// 按 DatabaseObject.add 的类型名转换值：int、long、float、double、decimal、datetime、bool，其余（chr、text）为文本；数字用 "." 作小数点；数字、时间、布尔的空值为 NULL
        /// </summary>
        public static NpgsqlParameter TypedParameter(string name, string value, string type)
        {
            switch (type)
            {
                case "int":
                    return Parameter(name, NpgsqlDbType.Integer, value, s => int.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture));
                case "long":
                    return Parameter(name, NpgsqlDbType.Bigint, value, s => long.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture));
                case "float":
                    return Parameter(name, NpgsqlDbType.Real, value, s => float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture));
                case "double":
                    return Parameter(name, NpgsqlDbType.Double, value, s => double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture));
                case "decimal":
                    return Parameter(name, NpgsqlDbType.Numeric, value, s => decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture));
                case "datetime":
                    return Parameter(name, NpgsqlDbType.Timestamp, value, s => ParseDateTime(s));
                case "bool":
                    return Parameter(name, NpgsqlDbType.Boolean, value, s => bool.Parse(s));
                default:
                    return new NpgsqlParameter(name, NpgsqlDbType.Text) { Value = value ?? "" };
            }
        }

        /// <summary>
        /// 不指定类型的参数，由 PostgreSQL 按列推断（配置表的值）
        /// </summary>
        public static NpgsqlParameter UntypedParameter(string name, string value)
        {
            return new NpgsqlParameter(name, NpgsqlDbType.Unknown) { Value = value ?? "" };
        }

        private static NpgsqlParameter Parameter(string name, NpgsqlDbType type, string value, Func<string, object> parse)
        {
            return new NpgsqlParameter(name, type) { Value = string.IsNullOrWhiteSpace(value) ? DBNull.Value : parse(value.Trim()) };
        }

        private static DateTime ParseDateTime(string value)
        {
            DateTime result;
            if (DateTime.TryParseExact(value, new[] { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                return result;
            }
            return DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out result) ? result : DateTime.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// DataContractSerializer 序列化后 Deflate 压缩（客户端以 Compression(…, Decompress) 还原）
        /// </summary>
        public static byte[] Pack<T>(T value)
        {
            using (MemoryStream xml = new MemoryStream())
            {
                new DataContractSerializer(typeof(T)).WriteObject(xml, value);
                return Compress(xml.ToArray());
            }
        }

        /// <summary>
        /// Deflate 压缩
        /// </summary>
        public static byte[] Compress(byte[] data)
        {
            using (MemoryStream output = new MemoryStream())
            {
                using (DeflateStream deflate = new DeflateStream(output, CompressionMode.Compress, true))
                {
                    deflate.Write(data, 0, data.Length);
                }
                return output.ToArray();
            }
        }
    }
}
