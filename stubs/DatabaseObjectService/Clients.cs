// Stand-in for the database server's client list: who is logged in (agency, division, duser) and the DisplayMess notices sent to them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DatabaseObjectDuplexLibrary;

namespace DatabaseObjectService
{
    /// <summary>
    /// 已登录的客户端
    /// </summary>
    public static class Clients
    {
        /// <summary>
        /// 一个登录：会话与其回调通道
        /// </summary>
        private class Login
        {
            public string SessionId;
            public ICallback Callback;
        }

        private static readonly object lockObj = new object();

        /// <summary>
        /// 登录表：agency_id/division_id/duser_id → 会话
        /// </summary>
        private static readonly Dictionary<string, Login> logins = new Dictionary<string, Login>();

        private static string Key(long agency_id, long division_id, long duser_id)
        {
            return agency_id + "/" + division_id + "/" + duser_id;
        }

        /// <summary>
        /// 注册：同一用户已在别的会话登录时，通知那个会话（DisplayMess(duser_id)）被登出
        /// </summary>
        public static void Regist(string sessionId, ICallback callback, long agency_id, long division_id, long duser_id)
        {
            Login old;
            lock (lockObj)
            {
                string key = Key(agency_id, division_id, duser_id);
                logins.TryGetValue(key, out old);
                logins[key] = new Login { SessionId = sessionId, Callback = callback };
            }
            if (old != null && old.SessionId != sessionId)
            {
                Send(old.Callback, duser_id.ToString());
            }
        }

        /// <summary>
        /// 注销本会话的登录（别的会话的同一用户不动）
        /// </summary>
        public static void UnRegist(string sessionId, long agency_id, long division_id, long duser_id)
        {
            lock (lockObj)
            {
                string key = Key(agency_id, division_id, duser_id);
                Login login;
                if (logins.TryGetValue(key, out login) && login.SessionId == sessionId)
                {
                    logins.Remove(key);
                }
            }
        }

        /// <summary>
        /// 会话结束：注销它的所有登录
        /// </summary>
        public static void Close(string sessionId)
        {
            lock (lockObj)
            {
                foreach (string key in logins.Where(w => w.Value.SessionId == sessionId).Select(s => s.Key).ToList())
                {
                    logins.Remove(key);
                }
            }
        }

        /// <summary>
        /// 用户是否已登录
        /// </summary>
        public static bool IsLogin(long agency_id, long division_id, long duser_id)
        {
            lock (lockObj)
            {
                return logins.ContainsKey(Key(agency_id, division_id, duser_id));
            }
        }

        /// <summary>
        /// 表有写入后通知其他会话（DisplayMess(entitieName + table)），让它们丢弃该表的缓存
        /// </summary>
        public static void Changed(string sessionId, string entitieName, string table)
        {
            List<ICallback> others;
            lock (lockObj)
            {
                others = logins.Values.Where(w => w.SessionId != sessionId).GroupBy(g => g.SessionId).Select(s => s.First().Callback).ToList();
            }
            foreach (ICallback callback in others)
            {
                Send(callback, entitieName + table);
            }
        }

        /// <summary>
        /// 在线程池上发送回调，不占用正在应答的调用
        /// </summary>
        private static void Send(ICallback callback, string message)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    callback.DisplayMess(message);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("DisplayMess: " + ex.Message);
                }
            });
        }
    }
}
