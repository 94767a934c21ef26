// Stand-in for the database server's settings: read from the host program's .config (appSettings and connectionStrings).
using System;
using System.Configuration;
using System.IO;

namespace DatabaseObjectService
{
    /// <summary>
    /// 服务器设置，取自 .config
    /// </summary>
    public static class ServerSettings
    {
        /// <summary>
        /// 服务端口（客户端固定使用 50025）
        /// </summary>
        public const int Port = 50025;

        /// <summary>
        /// 监听地址，appSettings 的 ServerAddress，默认本机
        /// </summary>
        public static string ServerAddress
        {
            get { return ConfigurationManager.AppSettings["ServerAddress"] ?? "127.0.0.1"; }
        }

        /// <summary>
        /// 服务地址
        /// </summary>
        public static Uri ServiceUri
        {
            get { return new Uri($"net.tcp://{ServerAddress}:{Port}/DatabaseObjectService"); }
        }

        /// <summary>
        /// 服务器文件的根目录，appSettings 的 DataFolder（相对路径以程序目录为准）
        /// </summary>
        public static string DataFolder
        {
            get
            {
                string folder = ConfigurationManager.AppSettings["DataFolder"];
                if (string.IsNullOrWhiteSpace(folder))
                {
                    folder = "data";
                }
                return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder));
            }
        }

        /// <summary>
        /// 数据库连接串，connectionStrings 中以 entitieName 命名；没有时返回 null
        /// </summary>
        public static string ConnectionString(string entitieName)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[entitieName ?? ""];
            return settings == null ? null : settings.ConnectionString;
        }
    }
}
