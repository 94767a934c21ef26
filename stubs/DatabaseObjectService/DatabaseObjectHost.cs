// Stand-in for the database server's WCF host: IDuplex over net.tcp (security None) at net.tcp://<ServerAddress>:50025/DatabaseObjectService.
using System;
using System.ServiceModel;
using System.Xml;
using DatabaseObjectDuplexLibrary;

namespace DatabaseObjectService
{
    /// <summary>
    /// 服务宿主
    /// </summary>
    public static class DatabaseObjectHost
    {
        /// <summary>
        /// 创建并打开服务宿主，地址取自 .config
        /// </summary>
        public static ServiceHost Open()
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None)
            {
                MaxReceivedMessageSize = int.MaxValue,
                MaxBufferSize = int.MaxValue,
                ReaderQuotas = XmlDictionaryReaderQuotas.Max
            };
            ServiceHost host = new ServiceHost(typeof(DatabaseObjectService), ServerSettings.ServiceUri);
            host.AddServiceEndpoint(typeof(IDuplex), binding, "");
            host.Open();
            return host;
        }
    }
}
