/*
 * Wraps a WCF duplex proxy to a database service in static methods that the client calls for
 * reads, writes, file transfer and session upkeep, and also serves as the callback object the
 * server pushes messages to. Reads in GetRow and GetRows go through a two-level in-memory cache,
 * keyed by entity name plus table and then by query text, that holds decompressed DataContract XML
 * bytes. Every write drops the whole cache entry for its entity and table before calling the
 * server, and the DisplayMess callback drops entries the server names. Proxy and ChannelFactory
 * are assigned and cleared by NetWork. While Proxy is null the methods skip the server call and
 * return their fallback value.
 */
using DatabaseObjectDuplexLibrary;
using Infrastructure;
using Microsoft.Win32;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Timers;
using System.Windows;
using System.Xml;

namespace WcfClient
{
    /// <summary>
    /// Multiple concurrency with no synchronization context lets WCF run callbacks such as
    /// DisplayMess on its own worker threads, possibly at the same time, which is why that method
    /// hands all UI work to the WPF dispatcher.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class NetTcpDatabaseObjectsClient : ICallback
    {
        /// <summary>
        /// NetWork.CreateProxy assigns the factory and NetWork.Dispose sets it to null. Methods in
        /// this class only read these two fields and check Proxy for null before each server call.
        /// </summary>
        public static DuplexChannelFactory<IDuplex> ChannelFactory;
        public static IDuplex Proxy;
        public static int _second;
        public static int Second;
        /// <summary>
        /// The outer key is entitieName + table joined, the inner key is the raw query string, and
        /// the value is decompressed response bytes. A null value marks a query that is registered
        /// but has no usable result yet. NetWork.IsReCreateProxy replaces the whole dictionary on
        /// every assignment.
        /// </summary>
        public static Dictionary<string, Dictionary<string, byte[]>> _databaseResults = new Dictionary<string, Dictionary<string, byte[]>>();
        public static CacheHelper CacheHelper = new CacheHelper();
        /// <summary>
        /// These identity values all start at 0 and are not assigned anywhere in this class. All
        /// three go with Regist, UnRegist and IsLogin; duser_id also goes with every data call and
        /// is compared against DisplayMess messages.
        /// </summary>
        public static long agency_id = 0;
        public static long division_id = 0;
        public static long duser_id = 0;
        public static string sessionId = "";
        /// <summary>
        /// Guards the changes to _databaseResults that AddDatabaseResult and RemoveDatabaseResult
        /// make.
        /// </summary>
        private static readonly object lockObj = new object();
        /// <summary>
        /// The binding uses no transport or message security and raises size and quota limits to
        /// their maximums so large buffered replies fit. Opening times out after 30 s, sending
        /// after 60 s, and receive or close after 5 minutes.
        /// </summary>
        public static NetTcpBinding tcpBinding = new NetTcpBinding() { Name = "duplexnetTcpBinding", ListenBacklog = int.MaxValue, MaxBufferPoolSize = long.MaxValue, MaxConnections = 1000, MaxBufferSize = int.MaxValue, MaxReceivedMessageSize = int.MaxValue, CloseTimeout = TimeSpan.FromMinutes(5), OpenTimeout = TimeSpan.FromSeconds(30), ReceiveTimeout = TimeSpan.FromMinutes(5), SendTimeout = TimeSpan.FromSeconds(60), PortSharingEnabled = true, TransactionFlow = false, TransferMode = TransferMode.Buffered, TransactionProtocol = TransactionProtocol.OleTransactions, HostNameComparisonMode = HostNameComparisonMode.StrongWildcard, ReaderQuotas = XmlDictionaryReaderQuotas.Max, Security = new NetTcpSecurity() { Mode = SecurityMode.None, Message = new MessageSecurityOverTcp() { ClientCredentialType = MessageCredentialType.None }, Transport = new TcpTransportSecurity() { ClientCredentialType = TcpClientCredentialType.None, ProtectionLevel = System.Net.Security.ProtectionLevel.None } } };
        /// <summary>
        /// The address is built once, when the class is first used, so the Settings.ServerAddress
        /// value at that moment is the one every later proxy connects to on port 50025.
        /// </summary>
        public static EndpointAddress endpointAddress = new EndpointAddress($"net.tcp://{Settings.ServerAddress}:50025/DatabaseObjectService");

        /// <summary>
        /// 获取服务器时间
        /// </summary>
        /// <returns></returns>
        public static DateTime GetTime()
        {
            // Falls back to the local clock when there is no proxy, and to DateHelper.MinValue
            // when the server call throws, so a failed call and a missing connection give
            // different results.
            DateTime result = DateTime.Now;
            try
            {
                // Most server calls share this guard: only when background init has not happened
                // and background running is enabled does it start the background run. It sets
                // isBackgroundRunStart first so a second call during this one does not start it
                // again. The flag is cleared after the call and again in finally, so an exception
                // cannot leave it set.
                if (BackgroundServer.isBackgroundInit == false)
                {
                    if (BackgroundServer.isBackgroundRun && BackgroundServer.isBackgroundRunStart == false)
                    {
                        BackgroundServer.isBackgroundRunStart = true;
                        BackgroundServer.StartBackgroundRun();
                    }
                }

                if (Proxy != null)
                {
                    result = Proxy.GetTime();
                }

                BackgroundServer.isBackgroundRunStart = false;
            }
            catch
            {
                result = DateHelper.MinValue;
            }
            finally
            {
                BackgroundServer.isBackgroundRunStart = false;
            }
            return result;
        }

        /// <summary>
        /// 获取会话Id
        /// </summary>
        /// <returns></returns>
        public static string GetSessionId()
        {
            // Returns an empty string when there is no proxy or the call fails.
            // NetWork.CreateProxy treats a blank id as a failed connection.
            string result = "";
            try
            {
                if (Proxy != null)
                {
                    result = Proxy.GetSessionId();
                }
            }
            catch (Exception ex)
            {
                ExErrorOut.HandleException(ex.Message + ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="entitieName"></param>
        /// <param name="table"></param>
        /// <param name="properties"></param>
        /// <param name="idField"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool Update(string entitieName, string table, Dictionary<string, Dictionary<string, string>> properties, string idField, long id)
        {
            // Drops every cached query for this entity and table before the write, so the next
            // GetRow or GetRows for them goes back to the server. The key is joined the same way
            // as in AddDatabaseResult.
            if (_databaseResults.ContainsKey(entitieName + table))
            {
                RemoveDatabaseResult(entitieName + table);
            }
            bool result = false;
            try
            {
                if (BackgroundServer.isBackgroundInit == false)
                {
                    if (BackgroundServer.isBackgroundRun && BackgroundServer.isBackgroundRunStart == false)
                    {
                        BackgroundServer.isBackgroundRunStart = true;
                        BackgroundServer.StartBackgroundRun();
                    }
                }

                if (Proxy != null)
                {
                    // The entity and table names pass through EncryptDecrypt.EncryptMono with a
                    // label naming the argument. idField, the property map and id are sent
                    // unchanged, and duser_id is added as the acting user.
                    result = Proxy.Update(EncryptDecrypt.EncryptMono("entitieName", entitieName), EncryptDecrypt.EncryptMono("table", table), properties, duser_id, idField, id);
                }

                BackgroundServer.isBackgroundRunStart = false;
            }
            catch (Exception ex)
            {
                // A failure is logged and returned as false, the same value as when there is no
                // proxy.
                ExErrorOut.HandleException(ex.Message);
            }
            finally
            {
                BackgroundServer.isBackgroundRunStart = false;
            }
            return result;
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="entitieName"></param>
        /// <param name="table"></param>
        /// <param name="idField"></param>
        /// <param name="properties"></param>
        /// <returns></returns>
        public static long Save(string entitieName, string table, string idField, Dictionary<string, Dictionary<string, string>> properties)
        {
            if (_databaseResults.ContainsKey(entitieName + table))
            {
                RemoveDatabaseResult(entitieName + table);
            }
            // The result stays 0 when the proxy is missing or the call throws, so 0 is the failure
            // value for this method.
            long result = 0;
            try
            {
                if (BackgroundServer.isBackgroundInit == false)
                {
                    if (BackgroundServer.isBackgroundRun && BackgroundServer.isBackgroundRunStart == false)
                    {
                        BackgroundServer.isBackgroundRunStart = true;
                        BackgroundServer.StartBackgroundRun();
                    }
                }

                if (Proxy != null)
                {
                    result = Proxy.Save(EncryptDecrypt.EncryptMono("entitieName", entitieName), EncryptDecrypt.EncryptMono("table", table), idField, properties, duser_id);
                }

                BackgroundServer.isBackgroundRunStart = false;
            }
            catch (Exception ex)
            {
                ExErrorOut.HandleException(ex.Message);
            }
            finally
            {
                BackgroundServer.isBackgroundRunStart = false;
            }
            return result;
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="entitieName"></param>
        /// <param name="table"></param>
        /// <param name="idField"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool Delete(string entitieName, string table, string idField, long id)
        {
            if (_databaseResults.ContainsKey(entitieName + table))
            {
                RemoveDatabaseResult(entitieName + table);
            }
            bool result = false;
            try
            {
                if (BackgroundServer.isBackgroundInit == false)
                {
                    if (BackgroundServer.isBackgroundRun && BackgroundServer.isBackgroundRunStart == false)
                    {
                        BackgroundServer.isBackgroundRunStart = true;
                        BackgroundServer.StartBackgroundRun();
                    }
                }

                if (Proxy != null)
                {
                    // Follows the same invalidate, guard, call and cleanup sequence as Update and
                    // Save.
                    result = Proxy.Delete(EncryptDecrypt.EncryptMono("entitieName", entitieName), EncryptDecrypt.EncryptMono("table", table), duser_id, idField, id);
                }

                BackgroundServer.isBackgroundRunStart = false;
            }
            catch (Exception ex)
            {
                ExErrorOut.HandleException(ex.Message);
            }
            finally
            {
                BackgroundServer.isBackgroundRunStart = false;
            }
            return result;
        }

        /// <summary>
        /// 删除配置文件
        /// </summary>
        /// <param name="entitieName"></param>
        /// <param name="table"></param>
        /// <param name="options"></param>
        public static bool DeleteProfile(string entitieName, string table, Dictionary<string, string> options)
        {
            if (_databaseResults.ContainsKey(entitieName + table))
            {
                RemoveDatabaseResult(entitieName + table);
            }
            bool result = false;
            try
            {
                if (BackgroundServer.isBackgroundInit == false)
                {
                    if (BackgroundServer.isBackgroundRun && BackgroundServer.isBackgroundRunStart == false)
                    {
                        BackgroundServer.isBackgroundRunStart = true;
                        BackgroundServer.StartBackgroundRun();
                    }
                }

                if (Proxy != null)
                {
                    // Only the two names are passed through EncryptMono; the options map goes to
                    // the server as it is.
                    result = Proxy.DeleteProfile(EncryptDecrypt.EncryptMono("entitieName", entitieName), EncryptDecrypt.EncryptMono("table", table), options, duser_id);
                }

                BackgroundServer.isBackgroundRunStart = false;
            }
            catch (Exception ex)
            {
                ExErrorOut.HandleException(ex.Message);
            }
            finally
            {
                BackgroundServer.isBackgroundRunStart = false;
            }
            return result;
        }

        /// <summary>
        /// 配置文件
        /// </summary>
        /// <param name="entitieName"></param>
        /// <param name="table"></param>
        /// <param name="options"></param>
        /// <param name="operating">0--add，1--update</param>
        public static bool SaveProfile(string entitieName, string table, Dictionary<string, string> options, string operating)
        {
            if (_databaseResults.ContainsKey(entitieName + table))
            {
                RemoveDatabaseResult(entitieName + table);
            }
            // Returns false both when there is no proxy and when the call fails. operating is
            // forwarded unchanged.
            bool result = false;
            try
            {
                if (BackgroundServer.isBackgroundInit == false)
                {
                    if (BackgroundServer.isBackgroundRun && BackgroundServer.isBackgroundRunStart == false)
                    {
                        BackgroundServer.isBackgroundRunStart = true;
                        BackgroundServer.StartBackgroundRun();
                    }
                }

                if (Proxy != null)
                {
                    result = Proxy.SaveProfile(EncryptDecrypt.EncryptMono("entitieName", entitieName), EncryptDecrypt.EncryptMono("table", table), options, operating, duser_id);
                }

                BackgroundServer.isBackgroundRunStart = false;
            }
            catch (Exception ex)
            {
                ExErrorOut.HandleException(ex.Message);
            }
            finally
            {
                BackgroundServer.isBackgroundRunStart = false;
            }
            return result;
        }

        /// <summary>
        /// 获取一行结果
        /// </summary>
        /// <param name="entitieName"></param>
        /// <param name="table"></param>
        /// <param name="idField"></param>
        /// <param name="properties"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetRow(string entitieName, string table, string idField, Dictionary<string, Dictionary<string, string>> properties, string query)
        {
            byte[] result = null;
            // Sets status text for the background indicator: "sending" first, then "success" or
            // "failure" once a result is known.
            BackgroundServer.backgroundMess = "正在发送数据请求";
            // Registers the query with a null placeholder before fetching. The later store in
            // write mode only fills an entry that still exists, so an invalidation during the
            // fetch wins.
            AddDatabaseResult(entitieName, table, query, true);
            // A null here is either a fresh placeholder or an earlier fetch that produced no
            // bytes, so both cases fetch again. Only non-null bytes are served from the cache.
            if (GetDatabaseResult(entitieName, table, query) == null)
            {
                try
                {
                    if (Proxy != null)
                    {
                        result = Proxy.GetRow(EncryptDecrypt.EncryptMono("entitieName", entitieName), EncryptDecrypt.EncryptMono("table", table), EncryptDecrypt.EncryptMono("query", query), idField, properties, duser_id);
                        // The server reply is Deflate-compressed. Compression returns null if it
                        // cannot be inflated, and that null is stored and then reported as a
                        // failure below.
                        result = Compression(result, CompressionMode.Decompress);
                    }

                    BackgroundServer.isBackgroundRunStart = false;
                }
                catch (Exception ex)
                {
                    ExErrorOut.HandleException(ex.Message);
                    // A thrown call returns an empty dictionary without storing anything, leaving
                    // the null placeholder so the next request retries.
                    return new Dictionary<string, string>();
                }
                finally
                {
                    BackgroundServer.isBackgroundRunStart = false;
                }
                // Stores the bytes under entity+table and query, or stores null when there was no
                // proxy or decompression failed.
                AddDatabaseResult(entitieName, table, query, false, result);
            }
            else
            {
                result = GetDatabaseResult(entitieName, table, query);
            }
            // A missing result becomes an empty dictionary. Otherwise the bytes are read back as
            // the XML form of a Dictionary<string, string>, and a parse error at that step is not
            // caught here.
            if (result != null)
            {
                BackgroundServer.backgroundMess = "获取数据成功";
            }
            else
            {
                BackgroundServer.backgroundMess = "获取数据失败";
                return new Dictionary<string, string>();
            }
            using (MemoryStream ms = new MemoryStream())
            {
                DataContractSerializer xml = new DataContractSerializer(typeof(Dictionary<string, string>));
                ms.Write(result, 0, result.Length);
                // The stream is rewound to 0 after writing so ReadObject starts at the first byte
                // instead of the end.
                ms.Position = 0;
                object o = xml.ReadObject(ms);
                return o as Dictionary<string, string>;
            }
        }



        /// <summary>
        /// 获取多行结果
        /// </summary>
        /// <param name="entitieName"></param>
        /// <param name="table"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        public static List<string> GetRows(string entitieName, string table, string query)
        {
            byte[] result = null;
            BackgroundServer.backgroundMess = "正在发送数据请求";
            // Uses the same cache sequence as GetRow, with the background-run guard inside the
            // fetch and a List<string> as the payload.
            AddDatabaseResult(entitieName, table, query, true);
            if (GetDatabaseResult(entitieName, table, query) == null)
            {
                try
                {
                    if (BackgroundServer.isBackgroundInit == false)
                    {
                        if (BackgroundServer.isBackgroundRun && BackgroundServer.isBackgroundRunStart == false)
                        {
                            BackgroundServer.isBackgroundRunStart = true;
                            BackgroundServer.StartBackgroundRun();
                        }
                    }

                    if (Proxy != null)
                    {
                        result = Proxy.GetRows(EncryptDecrypt.EncryptMono("entitieName", entitieName), EncryptDecrypt.EncryptMono("table", table), EncryptDecrypt.EncryptMono("query", query), duser_id);
                        result = Compression(result, CompressionMode.Decompress);
                    }

                    BackgroundServer.isBackgroundRunStart = false;
                }
                catch (Exception ex)
                {
                    ExErrorOut.HandleException(ex.Message);
                    // An exception yields an empty list and leaves the placeholder null, so the
                    // query is fetched again next time.
                    return new List<string>();
                }
                finally
                {
                    BackgroundServer.isBackgroundRunStart = false;
                }
                AddDatabaseResult(entitieName, table, query, false, result);
            }
            else
            {
                result = GetDatabaseResult(entitieName, table, query);
            }

            if (result != null)
            {
                BackgroundServer.backgroundMess = "获取数据成功";
            }
            else
            {
                BackgroundServer.backgroundMess = "获取数据失败";
                return new List<string>();
            }

            using (MemoryStream ms = new MemoryStream())
            {
                // Parsed the same way as in GetRow. An empty list stands for both "no data" and
                // "failure", so callers cannot tell them apart.
                DataContractSerializer xml = new DataContractSerializer(typeof(List<string>));
                ms.Write(result, 0, result.Length);
                ms.Position = 0;
                object o = xml.ReadObject(ms);
                return o as List<string>;
            }
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="openFileName"></param>
        /// <param name="outFilename"></param>
        /// <returns></returns>
        public static bool UploadFile(string openFileName, string outFilename)
        {
            bool result = false;
            // Starts empty, so a file that cannot be opened or read ends up in the same
            // empty-content branch below as a zero-byte file.
            byte[] buff = new byte[0];
            try
            {
                using (FileStream fileStream = new FileStream(openFileName, FileMode.Open, FileAccess.Read))
                {
                    fileStream.Seek(0, SeekOrigin.Begin);
                    buff = new byte[fileStream.Length];
                    int length = (int)fileStream.Length;
                    int offset = 0;
                    // Read may return fewer bytes than requested, so the loop advances offset and
                    // shrinks length until nothing is left or Read returns 0. For example, a
                    // 2500-byte file read as 1024, 1024 and 452 bytes fills offsets 0, 1024 and
                    // 2048.
                    while (length > 0)
                    {
                        int bytesRead = fileStream.Read(buff, offset, length);
                        if (bytesRead == 0)
                        {
                            break;
                        }
                        offset += bytesRead;
                        length -= bytesRead;
                    }
                }
            }
            catch (Exception ex)
            {
                ExErrorOut.HandleException(ex.Message);
            }

            if (buff.Length == 0)
            {
                ShowMessageHeader.ShowMessage("文件的内容不能为空", MessageBoxButton.OK, MessageBoxImage.Information, "提示信息", true);
                return result;
            }

            // Files larger than Settings.maxReceivedMessageSize are rejected before sending. Both
            // rejections show a message and return false without contacting the server.
            if (buff.Length > Settings.maxReceivedMessageSize)
            {
                ShowMessageHeader.ShowMessage("上传文件不能大于" + Settings.maxReceivedMessageSize.ToString() + "字节", MessageBoxButton.OK, MessageBoxImage.Information, "提示信息", true);
                return result;
            }
            try
            {
                if (BackgroundServer.isBackgroundInit == false)
                {
                    if (BackgroundServer.isBackgroundRun && BackgroundServer.isBackgroundRunStart == false)
                    {
                        BackgroundServer.isBackgroundRunStart = true;
                        BackgroundServer.StartBackgroundRun();
                    }
                }

                if (Proxy != null)
                {
                    // The raw bytes are sent without going through Compression, while DownloadFile
                    // inflates its reply.
                    result = Proxy.UploadFile(buff, outFilename);
                }

                BackgroundServer.isBackgroundRunStart = false;
            }
            catch (Exception ex)
            {
                ExErrorOut.HandleException(ex.Message);
            }
            finally
            {
                BackgroundServer.isBackgroundRunStart = false;
            }
            return result;
        }

        public static bool MoveFile(string sourceFilename, string targetFilename)
        {
            // Unlike the other file calls, this has no try/catch or background guard, so
            // exceptions from the proxy reach the caller. It returns false when there is no proxy
            // or when the server returns false.
            return Proxy != null && Proxy.MoveFile(sourceFilename, targetFilename);
        }


        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="outFilename"></param>
        public static bool DeleteFile(string outFilename)
        {
            bool result = false;
            try
            {
                if (BackgroundServer.isBackgroundInit == false)
                {
                    if (BackgroundServer.isBackgroundRun && BackgroundServer.isBackgroundRunStart == false)
                    {
                        BackgroundServer.isBackgroundRunStart = true;
                        BackgroundServer.StartBackgroundRun();
                    }
                }

                if (Proxy != null)
                {
                    // Goes through the same guard and cleanup as UploadFile. Any failure is logged
                    // and reported as false.
                    result = Proxy.DeleteFile(outFilename);
                }

                BackgroundServer.isBackgroundRunStart = false;
            }
            catch (Exception ex)
            {
                ExErrorOut.HandleException(ex.Message);
            }
            finally
            {
                BackgroundServer.isBackgroundRunStart = false;
            }
            return result;
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="outFilename"></param>
        /// <returns></returns>
        public static byte[] DownloadFile(string outFilename)
        {
            // Returns null when there is no proxy, the call throws, or the reply cannot be
            // inflated; otherwise it returns the decompressed file bytes.
            byte[] result = null;
            try
            {
                if (BackgroundServer.isBackgroundInit == false)
                {
                    if (BackgroundServer.isBackgroundRun && BackgroundServer.isBackgroundRunStart == false)
                    {
                        BackgroundServer.isBackgroundRunStart = true;
                        BackgroundServer.StartBackgroundRun();
                    }
                }

                if (Proxy != null)
                {
                    result = Proxy.DownloadFile(outFilename);
                    result = Compression(result, CompressionMode.Decompress);
                }

                BackgroundServer.isBackgroundRunStart = false;
            }
            catch (Exception ex)
            {
                ExErrorOut.HandleException(ex.Message);
            }
            finally
            {
                BackgroundServer.isBackgroundRunStart = false;
            }
            return result;
        }

        /// <summary>
        /// 备份文件
        /// </summary>
        /// <returns></returns>
        public static bool BackupFile()
        {
            try
            {
                // Reports false both for a missing proxy and for an exception, which is logged.
                if (Proxy != null)
                {
                    return Proxy.BackupFile();
                }
                return false;
            }
            catch (Exception ex)
            {
                ExErrorOut.HandleException(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 设置新状态
        /// </summary>
        public static void SetResult(string mess)
        {
            try
            {
                // The message is sent without a reply; errors are only logged.
                if (Proxy != null)
                {
                    Proxy.SetResult(mess);
                }
            }
            catch (Exception ex)
            {
                ExErrorOut.HandleException(ex.Message);
            }
        }

        /// <summary>
        /// 启用服务
        /// </summary>
        public static void SetEnable()
        {
            try
            {
                // NetWork's timer calls this every minute after a connection succeeds. Errors are
                // logged and do not stop the timer.
                if (Proxy != null)
                {
                    Proxy.SetEnable();
                }
            }
            catch (Exception ex)
            {
                ExErrorOut.HandleException(ex.Message);
            }
        }

        /// <summary>
        /// 检查用户是否已登录
        /// </summary>
        /// <returns></returns>
        public static bool IsLogin()
        {
            try
            {
                if (Proxy != null)
                {
                    // Sends all three identity values. A missing proxy or a failed call counts as
                    // not logged in.
                    return Proxy.IsLogin(agency_id, division_id, duser_id);
                }
                return false;
            }
            catch (Exception ex)
            {
                ExErrorOut.HandleException(ex.Message);
                return false;
            }
        }


        /// <summary>
        /// 注销
        /// </summary>
        public static void UnRegist()
        {
            try
            {
                if (Proxy != null)
                {
                    // NetWork.Dispose calls UnRegist on the proxy directly rather than through
                    // this method.
                    Proxy.UnRegist(agency_id, division_id, duser_id);
                }
            }
            catch (Exception ex)
            {
                ExErrorOut.HandleException(ex.Message);
            }
        }

        /// <summary>
        /// 注册
        /// </summary>
        public static void Regist()
        {
            try
            {
                if (Proxy != null)
                {
                    // NetWork.RestartService calls this after a new proxy is created.
                    Proxy.Regist(agency_id, division_id, duser_id);
                }
            }
            catch (Exception ex)
            {
                ExErrorOut.HandleException(ex.Message);
            }
        }
        /// <summary>
        /// 压缩/解压数据 Deflate CompressionMode.Compress 有些图片不会压缩
        /// </summary>
        /// <param name="data">数据流</param>
        /// <param name="mode">压缩/解压</param>
        /// <returns></returns>
        public static byte[] Compression(byte[] data, CompressionMode mode)
        {
            // Any exception, such as a null data array or bytes that are not valid Deflate, makes
            // this return null. GetRow, GetRows and DownloadFile pass that null on as a missing
            // result.
            try
            {
                using (MemoryStream fs = new MemoryStream())
                {
                    if (mode == CompressionMode.Compress)
                    {
                        // Disposing the DeflateStream before ToArray is what writes its final
                        // compressed block into fs. leaveOpen true keeps fs open until the using
                        // block ends.
                        DeflateStream compressedzipStream = new DeflateStream(fs, CompressionMode.Compress, true);
                        compressedzipStream.Write(data, 0, data.Length);
                        compressedzipStream.Dispose();
                        return fs.ToArray();
                    }
                    else
                    {
                        fs.Write(data, 0, data.Length);
                        fs.Flush();
                        // Copies the compressed bytes into fs and rewinds it so the DeflateStream
                        // reads from the start.
                        fs.Position = 0;
                        DeflateStream compressedzipStream = new DeflateStream(fs, CompressionMode.Decompress, true);
                        using (MemoryStream outBuffer = new MemoryStream())
                        {
                            // Inflates in 1 KB blocks into outBuffer until a read returns 0. For
                            // example, 2500 inflated bytes could come out as reads of 1024, 1024
                            // and 452, then a 0 that is retried once before the loop stops.
                            int block_size = 1024;
                            byte[] block = new byte[block_size];
                            int bytesRead = 0;
                            do
                            {
                                bytesRead = compressedzipStream.Read(block, 0, block_size);
                                if (bytesRead == 0)
                                {
                                    //解压有的文件大小不会解压完，再解压一遍
                                    bytesRead = compressedzipStream.Read(block, 0, block_size);
                                }
                                // When the retry also returns 0, Write adds nothing and the while
                                // condition ends the loop.
                                outBuffer.Write(block, 0, bytesRead);
                            } while (bytesRead != 0);
                            compressedzipStream.Dispose();
                            return outBuffer.ToArray();
                        }
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The server calls this through the duplex channel with a string. If it equals the current
        /// user's id, the app shuts down; if it matches a cache key, that entry is invalidated; any
        /// other string is ignored.
        /// </summary>
        public void DisplayMess(string result)
        {
            if (!StringHelper.IsNullOrWhiteSpace(result))
            {
                if (result == duser_id.ToString())
                {
                    // Shutdown runs on the UI thread: NetWork.Dispose unregisters and closes the
                    // channel and stops the timer, the message is shown, and the process exits
                    // with code 1.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        NetWork.Dispose(true);
                        MessageBox.Show("当前用户已重复登录,系统自动登出!");
                        Environment.Exit(1);
                    }));
                }
                else if (_databaseResults.ContainsKey(result))
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The entry is removed on the UI thread. Two specific keys also publish
                        // their Prism notice event with payload 0 to the aggregator's subscribers;
                        // any other key is only removed.
                        RemoveDatabaseResult(result);
                        switch (result)
                        {
                            case "evdenexdesktopstock_cjdx":
                                EventAggregatorRepository.EventAggregator.GetEvent<WcfClientNoticeEvent_Cjdx>().Publish(0);
                                break;

                            case "evdenexdesktopstock_sma":
                                EventAggregatorRepository.EventAggregator.GetEvent<WcfClientNoticeEvent_Sma>().Publish(0);
                                break;

                            default:
                                break;
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Drops the whole entity+table entry, and with it every cached query under that entry. A
        /// missing key does nothing.
        /// </summary>
        public static void RemoveDatabaseResult(string result)
        {
            lock (lockObj)
            {
                if (_databaseResults.ContainsKey(result))
                {
                    _databaseResults.Remove(result);
                }
            }
        }

        /// <summary>
        /// With isRead true, it ensures the outer entry and a null placeholder for the query exist,
        /// keeping any bytes already stored. With isRead false, it writes value only if the outer
        /// entry still exists, so bytes fetched across a removal are discarded.
        /// </summary>
        private static void AddDatabaseResult(string entitieName, string table, string query, bool isRead, byte[] value = null)
        {
            lock (lockObj)
            {
                if (!isRead)
                {
                    if (_databaseResults.ContainsKey(entitieName + table))
                    {
                        _databaseResults[entitieName + table][query] = value;
                    }
                }
                else
                {
                    if (!_databaseResults.ContainsKey(entitieName + table))
                    {
                        _databaseResults.Add(entitieName + table, new Dictionary<string, byte[]>());
                    }
                    if (!_databaseResults[entitieName + table].ContainsKey(query))
                    {
                        _databaseResults[entitieName + table].Add(query, null);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown entity+table, an unknown query, or a placeholder; callers
        /// treat all three the same way and fetch again.
        /// </summary>
        private static byte[] GetDatabaseResult(string entitieName, string table, string query)
        {
            if (_databaseResults.ContainsKey(entitieName + table))
            {
                if (_databaseResults[entitieName + table].ContainsKey(query))
                {
                    return _databaseResults[entitieName + table][query];
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
    }
}
