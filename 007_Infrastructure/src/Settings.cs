/*
 * Holds process-wide settings as mutable static fields, set once when the class is first used. The
 * server address comes from appSettings with a local fallback, and every local folder path is
 * built from the application base directory.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Infrastructure
{
    /// <summary>
    /// 程序设置
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// 桌面数据库名
        /// </summary>
        public static string DesktopDbName = "evdenexdesktop";

        /// <summary>
        /// 数据服务器地址，取自程序的 .config（appSettings 的 ServerAddress），默认本机
        /// </summary>
        public static string ServerAddress = ConfigurationManager.AppSettings["ServerAddress"] ?? "127.0.0.1";

        /// <summary>
        /// 上传文件的最大字节数
        /// </summary>
        public static int maxReceivedMessageSize = 50 * 1024 * 1024;

        /// <summary>
        /// 主程序的程序集信息
        /// </summary>
        public static GetAllAssembly MainGetAllAssembly;

        /// <summary>
        /// 单位信息
        /// </summary>
        public static OrganizationInfo OrganizationInfo = new OrganizationInfo();

        /// <summary>
        /// 本机 IPv4 地址
        /// </summary>
        public static string LocalIp
        {
            get
            {
                // Resolves the host name on every read, so each access may block on DNS; only the
                // first IPv4 address is used.
                IPAddress ip = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                // With no IPv4 address the result is an empty string, not null.
                return ip == null ? "" : ip.ToString();
            }
        }

        /// <summary>
        /// 本地文件目录
        /// </summary>
        public static string LOCAL_DATA_PATH = AppDomain.CurrentDomain.BaseDirectory + "Data/";
        /// <summary>
        /// Static initialisers run in declaration order, so LOCAL_DATA_PATH must stay above these;
        /// e.g. base C:\App\ gives C:\App\Data/Tmp/.
        /// </summary>
        public static string LOCAL_TMP_PATH = LOCAL_DATA_PATH + "Tmp/";
        public static string LOCAL_XPS_PATH = LOCAL_DATA_PATH + "Xps/";
        public static string LOCAL_ANNEXS_PATH = LOCAL_DATA_PATH + "Annexs/";
        public static string LOCAL_SHIWUTAIZHANG_PATH = LOCAL_DATA_PATH + "ShiWuTaiZhang/";
        public static string LOCAL_GONGZUOTAIZHANG_PATH = LOCAL_DATA_PATH + "GongZuoTaiZhang/";
    }
}
