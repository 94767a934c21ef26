/*
 * Starts the database service host inside the test process and builds the client proxy the way the
 * program does. Both are shared with every test class in the "Server" collection. Reconnect
 * disposes and rebuilds the proxy for tests that changed the endpoint, and Dispose tears down the
 * proxy before closing the host.
 */
using System;
using System.ServiceModel;
using WcfClient;
using Xunit;

namespace EvdeNexDesktop.Tests
{
    /// <summary>
    /// 测试用服务器：在本进程内启动数据库服务（stubs/DatabaseObjectService，127.0.0.1:50025），
    /// 再按程序的方式（NetWork.CreateProxy）建立客户端代理。需要 PostgreSQL 中已载入 002_Model/sql 的两个库。
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public ServiceHost Host { get; private set; }

        /// <summary>
        /// CreateProxy 的结果
        /// </summary>
        public bool Connected { get; private set; }

        public ServerFixture()
        {
            Host = DatabaseObjectService.DatabaseObjectHost.Open();
            // A failed connection is kept in Connected instead of throwing, so a test can assert
            // on it.
            Connected = NetWork.CreateProxy(false);
        }

        /// <summary>
        /// 重新建立客户端代理（改过 endpointAddress 的测试用它恢复）
        /// </summary>
        public bool Reconnect()
        {
            NetWork.Dispose(true);
            Connected = NetWork.CreateProxy(false);
            return Connected;
        }

        public void Dispose()
        {
            NetWork.Dispose(true);
            Host.Close();
        }
    }

    /// <summary>
    /// 用到服务器的测试都放进这个集合，共用一个宿主与代理，依次运行
    /// </summary>
    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
