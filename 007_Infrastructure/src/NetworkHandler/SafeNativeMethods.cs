/*
 * Reports network availability by delegating to NetworkInterface.GetIsNetworkAvailable.
 */
using System.Net.NetworkInformation;

namespace Infrastructure.NetworkHandler
{
    /// <summary>
    /// 网络连接状态
    /// </summary>
    public static class SafeNativeMethods
    {
        /// <summary>
        /// 是否有活动的网络连接
        /// </summary>
        public static bool HasActiveConnection()
        {
            // True when any interface is up and is not loopback or tunnel; it says nothing about
            // internet reach.
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
