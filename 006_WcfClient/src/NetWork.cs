/*
 * Manages the connection lifecycle of the static proxy in NetTcpDatabaseObjectsClient.
 * NetworkAddressChanged runs InternetOn, which checks for an active connection and pings the
 * server; on success RestartService tears down the old channel, builds a new one and registers the
 * user again. Each outcome is assigned to IsReCreateProxy, whose setter empties the read cache,
 * publishes the connected or disconnected status and shows a message on the UI thread. A
 * one-minute timer, started after each successful connection, keeps calling SetEnable until
 * Dispose stops it.
 */
using DatabaseObjectDuplexLibrary;
using Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using System.Windows;

namespace WcfClient
{
    public class NetWork
    {
        /// <summary>
        /// 启动Timer,每分钟调用一次SetEnable
        /// </summary>
        public static Timer Mtimer = null;

        /// <summary>
        /// 是否重新创建了代理
        /// </summary>
        private static bool isReCreateProxy = false;

        /// <summary>
        /// The signature fits an EventHandler so this can be subscribed to an address-change event;
        /// both arguments are ignored.
        /// </summary>
        public static void NetworkAddressChanged(object sender, EventArgs e)
        {
            InternetOn();
        }

        public static void InternetOn()
        {
            //确认是否有活动的连接
            if (!Infrastructure.NetworkHandler.SafeNativeMethods.HasActiveConnection())
            {
                // Any assignment to the property, even of the value it already holds, clears the
                // cache and shows a status message, so each path here reports exactly once.
                IsReCreateProxy = false;
                return;
            }

            //ping服务器成功，说明是通的
            if (IsConnectedToInternet)
            {
                // A successful ping only shows that the host answers. RestartService must still
                // open a channel and get a session id before this becomes true.
                IsReCreateProxy = RestartService();
            }
            else
            {
                IsReCreateProxy = false;
            }
        }

        public static void SendMessage()
        {
            if (IsReCreateProxy)
            {
                EventAggregatorRepository.EventAggregator.GetEvent<WcfClientNetworkStatusEvent>().Publish("已连接");
                // Dispatcher.Invoke runs the message on the UI thread and waits for it to finish
                // before the calling thread continues.
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    ShowMessageHeader.ShowMessage("网络连接已恢复正常.", MessageBoxButton.OK, MessageBoxImage.Information, "提示信息", true);
                }));
            }
            else
            {
                EventAggregatorRepository.EventAggregator.GetEvent<WcfClientNetworkStatusEvent>().Publish("已断开");
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    ShowMessageHeader.ShowMessage("网络异常, 请检查网络本地连接!", MessageBoxButton.OK, MessageBoxImage.Information, "提示信息", true);
                }));
            }
        }

        public static bool RestartService()
        {
            bool result = false;
            try
            {
                // Unregisters and closes any existing channel and timer before building a new one.
                // An exception anywhere in the sequence yields false.
                Dispose(true);
                result = CreateProxy(false);
                if (result)
                {
                    NetTcpDatabaseObjectsClient.Regist();
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        public static bool IsReCreateProxy
        {
            get
            {
                return isReCreateProxy;
            }
            set
            {
                isReCreateProxy = value;
                // Replaces the read cache with an empty one on every assignment, so reads after a
                // reconnect or a disconnect go back to the server.
                NetTcpDatabaseObjectsClient._databaseResults = new Dictionary<string, Dictionary<string, byte[]>>();
                SendMessage();
            }
        }

        public static bool CreateProxy(bool isFirst)
        {
            bool result = false;
            try
            {
                // Each proxy gets a new NetTcpDatabaseObjectsClient as its callback instance, and
                // server pushes reach DisplayMess on that object.
                NetTcpDatabaseObjectsClient.ChannelFactory = new DuplexChannelFactory<IDuplex>(new InstanceContext(new NetTcpDatabaseObjectsClient()), NetTcpDatabaseObjectsClient.tcpBinding, NetTcpDatabaseObjectsClient.endpointAddress);
                NetTcpDatabaseObjectsClient.Proxy = NetTcpDatabaseObjectsClient.ChannelFactory.CreateChannel();
                // Success requires the factory to report Opened and the server to return a
                // non-blank session id, which is also kept in sessionId.
                if (NetTcpDatabaseObjectsClient.ChannelFactory.State == CommunicationState.Opened)
                {
                    NetTcpDatabaseObjectsClient.sessionId = NetTcpDatabaseObjectsClient.GetSessionId();
                    result = !StringHelper.IsNullOrWhiteSpace(NetTcpDatabaseObjectsClient.sessionId);
                    if (result)
                    {
                        // The timer fires at once, so SetEnable is first sent right after
                        // connecting and then every minute.
                        StartTimer();
                        if (isFirst)
                        {
                            ExErrorOut.FileDelete(Environment.CurrentDirectory + @"\login.log");
                        }
                    }
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                result = false;
                ExErrorOut.HandleException(ex.Message);
                // On a failed first attempt, login.log toggles: the first failure writes "false",
                // the next deletes the file, and the third writes it again. A successful first
                // attempt deletes it.
                if (isFirst)
                {
                    string text = "";
                    if (System.IO.File.Exists(Environment.CurrentDirectory + @"\login.log"))
                    {
                        text = ExErrorOut.FileRead(Environment.CurrentDirectory + @"\login.log");
                    }

                    if (text == "false")
                    {
                        ExErrorOut.FileDelete(Environment.CurrentDirectory + @"/login.log");
                    }
                    else
                    {
                        ExErrorOut.FileWrite("false", Environment.CurrentDirectory + @"/login.log");
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 检查是否能连接服务器
        /// </summary>
        /// <returns></returns>
        public static bool IsConnectedToInternet
        {
            // Pings the configured server address, waiting up to 5 seconds.
            get { return Ping(Settings.ServerAddress); }
        }

        /// <summary>
        /// 获取本地ip V4
        /// </summary>
        /// <returns></returns>
        public static string GetLocalIPAddress()
        {
            //检测网络是否畅通
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                // Returns the first IPv4 address among the host's DNS addresses, with
                // GetLocalIP4's result appended last. Returns null when the network is unavailable
                // or no IPv4 address is found.
                IPAddress ip4 = GetLocalIP4();
                List<IPAddress> ipAddresses = Dns.GetHostAddresses(Dns.GetHostName()).ToList();
                if (ip4 != null)
                {
                    ipAddresses.Add(ip4);
                }
                foreach (IPAddress ip in ipAddresses)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        return ip.ToString();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 获取本地ip V4
        /// </summary>
        /// <returns></returns>
        public static IPAddress GetLocalIP4()
        {
            string hostname = Dns.GetHostName();//获取主机名
            // Returns the first IPv4 entry for the local host name, or null if the list has none.
            var adds = Dns.GetHostByName(hostname).AddressList.ToList();

            foreach (IPAddress ip in adds)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip;
                }
            }
            return null;
        }

        /// <summary>
        /// IP 是否能ping通
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        public static bool Ping(string ipAddress)
        {
            Ping ping = new Ping();
            try
            {
                // Any exception from Send counts as unreachable, the same as a reply whose status
                // is not Success.
                PingReply pingReply = ping.Send(ipAddress, 5000);
                if (pingReply.Status == System.Net.NetworkInformation.IPStatus.Success)
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        public static void Thread_Timer_Method(object o)
        {
            // Runs on a thread-pool thread each time the timer fires.
            NetTcpDatabaseObjectsClient.SetEnable();
        }

        /// <summary>
        /// 启动计时器
        /// </summary>
        public static void StartTimer()
        {
            // Disposing the old timer first keeps repeated reconnects from stacking several
            // one-minute timers that would each call SetEnable.
            if (Mtimer != null)
            {
                Mtimer.Dispose();
            }
            //每分钟执行一次
            Mtimer = new Timer(Thread_Timer_Method, null, new TimeSpan(0, 0, 0), TimeSpan.FromMinutes(1));
        }

        /// <summary>
        /// 释放资源，关闭通道
        /// </summary>
        /// <param name="disposing"></param>
        public static void Dispose(bool disposing)
        {
            // With disposing false, the method does nothing.
            if (disposing)
            {
                try
                {
                    // The server is asked to unregister the user before the channel closes, and
                    // the fields are then cleared so later calls see no proxy. If UnRegist or
                    // Close throws, the method returns at once and skips the remaining steps,
                    // including the timer.
                    if (NetTcpDatabaseObjectsClient.Proxy != null)
                    {
                        //注销
                        NetTcpDatabaseObjectsClient.Proxy.UnRegist(NetTcpDatabaseObjectsClient.agency_id, NetTcpDatabaseObjectsClient.division_id, NetTcpDatabaseObjectsClient.duser_id);
                        //关闭通道
                        NetTcpDatabaseObjectsClient.ChannelFactory.Close();
                        NetTcpDatabaseObjectsClient.ChannelFactory = null;
                        NetTcpDatabaseObjectsClient.Proxy = null;
                    }
                    //取消消息提醒
                    if (Mtimer != null)
                    {
                        Mtimer.Dispose();
                    }
                }
                catch
                {
                    return;
                }
            }
        }
    }
}
