/*
 * Integration tests drive the static methods of NetTcpDatabaseObjectsClient against the in-process
 * service host that ServerFixture shares. Rows are saved, read back with GetRow and GetRows,
 * updated and deleted, and profile keys, files and login registration take the same kind of round
 * trip. The client keeps its session, endpoint and user ids in static fields, so tests that change
 * them restore them in finally blocks. The "Server" collection makes these classes run one after
 * another. NoServerTests points the client at a port with no listener to check that calls return
 * zero, false or empty results instead of throwing, then reconnects through the fixture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Infrastructure;
using WcfClient;
using Xunit;

namespace EvdeNexDesktop.Tests
{
    /// <summary>
    /// 程序的读写经 NetTcpDatabaseObjectsClient 到服务器（本进程内的宿主）与 PostgreSQL
    /// </summary>
    [Collection("Server")]
    public class NetTcpDatabaseObjectsClientTests
    {
        /// <summary>
        /// xUnit injects the single collection fixture, so every test here uses the same host and
        /// proxy.
        /// </summary>
        private readonly ServerFixture server;

        public NetTcpDatabaseObjectsClientTests(ServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// 与 DatabaseObject.add 相同的属性：value 与 type
        /// </summary>
        internal static Dictionary<string, string> P(string value, string type)
        {
            // Each property is sent as this pair, keyed by column name; for example P("7", "long")
            // gives { value: "7", type: "long" }.
            return new Dictionary<string, string> { { "value", value }, { "type", type } };
        }

        [Fact]
        public void CreateProxy_ConnectsAndGetsSessionIdAndServerTime()
        {
            // Connected holds only the result of the fixture's CreateProxy; that call must also
            // have set a session id that matches a fresh GetSessionId.
            Assert.True(server.Connected);
            Assert.False(string.IsNullOrWhiteSpace(NetTcpDatabaseObjectsClient.sessionId));
            Assert.Equal(NetTcpDatabaseObjectsClient.sessionId, NetTcpDatabaseObjectsClient.GetSessionId());
            // The host runs in this process on the same clock, so the server time must fall within
            // one minute either side of local time.
            Assert.InRange(NetTcpDatabaseObjectsClient.GetTime(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void SaveGetRowUpdateGetRowsDelete_KeepsEachValueOfARow()
        {
            string db = Settings.DesktopDbName;
            const string table = "task_tongzhi";
            const string idField = "task_id";
            // The values include edge cases: a text with single quotes, an empty datetime, and
            // DateHelper.MinValue, which is expected back as 1900-01-01 00:00:00.
            var properties = new Dictionary<string, Dictionary<string, string>>
            {
                { "duser_id", P("7", "long") },
                { "agency_id", P("1", "long") },
                { "division_id", P("2", "long") },
                { "ts_created", P("2024-03-05 08:09:10", "datetime") },
                { "ts_update", P(DateHelper.MinValue.ToString("yyyy-MM-dd HH:mm:ss"), "datetime") },
                { "status", P("S", "chr") },
                { "bianhao", P("12", "int") },
                { "title", P("通知标题", "text") },
                { "content", P("内容 'quoted'", "text") },
                { "submitdate", P("", "datetime") },
            };

            // Save returns the new row id; the no-server test expects 0 when the call fails, so a
            // positive id means the insert went through.
            long id = NetTcpDatabaseObjectsClient.Save(db, table, idField, properties);
            Assert.True(id > 0);

            // DatabaseObject.load 的查询
            string query = $"Select * from {table} where {idField} = {id}";
            // GetRow returns a dictionary of column name to string value, and it includes the id
            // column even though properties does not.
            Dictionary<string, string> row = NetTcpDatabaseObjectsClient.GetRow(db, table, idField, properties, query);
            Assert.Equal(id.ToString(), row[idField]);
            Assert.Equal("7", row["duser_id"]);
            Assert.Equal("2024-03-05 08:09:10", row["ts_created"]);
            Assert.Equal("1900-01-01 00:00:00", row["ts_update"]);
            Assert.Equal("12", row["bianhao"]);
            Assert.Equal("内容 'quoted'", row["content"]);
            // An empty datetime is read back as an empty string, not as a date.
            Assert.Equal("", row["submitdate"]);

            // Editing the nested dictionaries in place changes what Update sends, and the other
            // columns keep the values they were saved with.
            properties["title"]["value"] = "新标题";
            properties["status"]["value"] = "L";
            Assert.True(NetTcpDatabaseObjectsClient.Update(db, table, properties, idField, id));

            // Update 丢弃了该表的缓存，同一查询读到新值
            Assert.Equal("新标题", NetTcpDatabaseObjectsClient.GetRow(db, table, idField, properties, query)["title"]);

            // GetRows returns each row as one string of name^value pairs, each pair followed by a
            // backtick, with the id column first, e.g. task_id^42`…`title^新标题`.
            List<string> rows = NetTcpDatabaseObjectsClient.GetRows(db, table, $"SELECT {table}.* FROM {table} WHERE {table}.status = 'L' AND {table}.{idField} = {id} ORDER BY {table}.{idField} ASC");
            Assert.Single(rows);
            Assert.StartsWith(idField + "^" + id + "`", rows[0]);
            Assert.Contains("`title^新标题`", rows[0]);
            // An unset value appears as the name and a caret directly followed by the backtick.
            Assert.Contains("`submitdate^`", rows[0]);

            Assert.True(NetTcpDatabaseObjectsClient.Delete(db, table, idField, id));
            // After Delete the same query yields an empty dictionary, not null or an exception.
            Assert.Empty(NetTcpDatabaseObjectsClient.GetRow(db, table, idField, properties, query));
        }

        [Fact]
        public void GetRows_GivesNumbersWithPointAndCountAsColumnCount()
        {
            string db = Settings.DesktopDbName;
            const string table = "stock_cjdx_day";
            // Ticks modulo 10^9 give a stock id that rows from other runs are unlikely to share,
            // so the count below should be exactly one.
            long stockId = DateTime.Now.Ticks % 1000000000;
            var properties = new Dictionary<string, Dictionary<string, string>>
            {
                { "stock_id", P(stockId.ToString(), "long") },
                { "riqi", P("2024-03-05 00:00:00", "datetime") },
                { "stock_open", P("12.34", "decimal") },
                { "stock_volume", P("9876543210", "long") },
                { "cjdx_low", P("1", "int") },
                { "cyq", P("0.5", "double") },
            };
            long id = NetTcpDatabaseObjectsClient.Save(db, table, "id", properties);
            Assert.True(id > 0);

            // DatabaseObject._GetCount 读列 count；日期以 '…'::date 比较
            List<string> count = NetTcpDatabaseObjectsClient.GetRows(db, table, $"SELECT count(*) FROM {table} WHERE {table}.stock_id = {stockId} AND {table}.riqi = '2024-03-05'::date");
            // A count query yields one row with one column named count, so one match reads
            // "count^1`".
            Assert.Equal(new List<string> { "count^1`" }, count);

            List<string> rows = NetTcpDatabaseObjectsClient.GetRows(db, table, $"SELECT {table}.* FROM {table} WHERE {table}.stock_id = {stockId} ORDER BY {table}.id ASC LIMIT 10 OFFSET 0");
            Assert.Single(rows);
            // Decimal and double values come back with a point as separator (12.34, 0.5), and a
            // long beyond the int range keeps all its digits.
            Assert.Contains("`stock_open^12.34`", rows[0]);
            Assert.Contains("`stock_volume^9876543210`", rows[0]);
            Assert.Contains("`cyq^0.5`", rows[0]);
            // stock_high was never set, so it is present with an empty value.
            Assert.Contains("`stock_high^`", rows[0]);

            Assert.True(NetTcpDatabaseObjectsClient.Delete(db, table, "id", id));
        }

        [Fact]
        public void Save_WritesToTheDatabaseThatEntitieNameNames()
        {
            const string stamp = "2001-02-03 04:05:06";
            var properties = new Dictionary<string, Dictionary<string, string>> { { "ts_update", P(stamp, "datetime") } };
            // The first argument names the database. The row must be found there and not in
            // Settings.DesktopDbName, which shows that Save writes where it is told.
            long id = NetTcpDatabaseObjectsClient.Save("evdenexweb", "test", "id", properties);
            Assert.True(id > 0);

            // Matching on ts_update as well as on id keeps an unrelated row with the same id in
            // the other database from matching.
            string query = $"SELECT test.* FROM test WHERE test.id = {id} AND test.ts_update = '{stamp}'";
            Assert.Single(NetTcpDatabaseObjectsClient.GetRows("evdenexweb", "test", query));
            Assert.Empty(NetTcpDatabaseObjectsClient.GetRows(Settings.DesktopDbName, "test", query));

            Assert.True(NetTcpDatabaseObjectsClient.Delete("evdenexweb", "test", "id", id));
        }

        [Fact]
        public void SaveProfileDeleteProfile_InsertUpdateAndDeleteAKey()
        {
            string db = Settings.DesktopDbName;
            const string table = "dusers_profile";
            // A tick-based user id keeps this run's profile rows apart from rows left by other
            // runs.
            string duserId = (DateTime.Now.Ticks % 1000000000).ToString();
            // Profile.Save 发送的字段：过滤字段、profile_key、profile_value
            var fields = new Dictionary<string, string> { { "duser_id", duserId }, { "profile_key", "passwordKdy" }, { "profile_value", "一" } };
            // Profile.load 的查询
            string query = $"Select profile_key,profile_value from {table} where duser_id = {duserId}";

            // The action string selects insert or update, and after each call the query must
            // return exactly one key/value row.
            Assert.True(NetTcpDatabaseObjectsClient.SaveProfile(db, table, fields, "ACTION_INSERT"));
            Assert.Equal(new List<string> { "profile_key^passwordKdy`profile_value^一`" }, NetTcpDatabaseObjectsClient.GetRows(db, table, query));

            fields["profile_value"] = "二";
            Assert.True(NetTcpDatabaseObjectsClient.SaveProfile(db, table, fields, "ACTION_UPDATE"));
            Assert.Equal(new List<string> { "profile_key^passwordKdy`profile_value^二`" }, NetTcpDatabaseObjectsClient.GetRows(db, table, query));

            // 清空的值（Profile.Save 删除时发送 ""）仍删除该键
            fields["profile_value"] = "";
            Assert.True(NetTcpDatabaseObjectsClient.DeleteProfile(db, table, fields));
            Assert.Empty(NetTcpDatabaseObjectsClient.GetRows(db, table, query));
        }

        [Fact]
        public void UploadMoveDownloadDelete_KeepTheFileBytes()
        {
            // The 200,000 bytes repeat 0 to 250, so truncation or shifted bytes show up in the
            // byte-for-byte comparison after download.
            byte[] content = Enumerable.Range(0, 200000).Select(i => (byte)(i % 251)).ToArray();
            string local = Path.GetTempFileName();
            File.WriteAllBytes(local, content);
            // A GUID name keeps this file apart from files left by other runs.
            string name = Guid.NewGuid().ToString("N") + ".bin";
            // DatabaseObject_DuserFile 的路径：先传到 /tmp，保存后移到以 id 命名的文件
            string tmp = "/tmp/" + name;
            string target = "/var/www/evdenex/publicdocuments/uploaded-files/desktop/file/duser/" + name;
            try
            {
                // NetTcpDatabaseObjectsClient.UploadFile 读出本地文件后调用 Proxy.UploadFile；它引用 WPF 的
                // MessageBoxButton（空文件、过大时的提示），Mono 无法编译该方法，这里直接用同一代理上传同样的字节
                Assert.True(NetTcpDatabaseObjectsClient.Proxy.UploadFile(File.ReadAllBytes(local), tmp));
                // DownloadFile returns the full byte array from the moved path, and null once
                // DeleteFile has removed it.
                Assert.True(NetTcpDatabaseObjectsClient.MoveFile(tmp, target));
                Assert.Equal(content, NetTcpDatabaseObjectsClient.DownloadFile(target));
                Assert.True(NetTcpDatabaseObjectsClient.DeleteFile(target));
                Assert.Null(NetTcpDatabaseObjectsClient.DownloadFile(target));
            }
            finally
            {
                // Only the local temp file is removed here; the server copy is removed by
                // DeleteFile inside the try block.
                File.Delete(local);
            }
        }

        [Fact]
        public void RegistIsLoginUnRegist_TrackTheLoggedInUser()
        {
            // These static ids identify the user that Regist reports. They are reset to 0 in
            // finally so later tests see no logged-in user.
            NetTcpDatabaseObjectsClient.agency_id = 11;
            NetTcpDatabaseObjectsClient.division_id = 22;
            NetTcpDatabaseObjectsClient.duser_id = 33;
            try
            {
                Assert.False(NetTcpDatabaseObjectsClient.IsLogin());

                // Regist、UnRegist 为单向调用
                NetTcpDatabaseObjectsClient.Regist();
                // Regist returns before the server has handled it, so the check polls through
                // Eventually.
                Assert.True(Eventually(() => NetTcpDatabaseObjectsClient.IsLogin()));

                // IsLogin checks the current duser_id, so 34 must report false; the id goes back
                // to 33 so that UnRegist removes the registered user.
                NetTcpDatabaseObjectsClient.duser_id = 34;
                Assert.False(NetTcpDatabaseObjectsClient.IsLogin());
                NetTcpDatabaseObjectsClient.duser_id = 33;

                NetTcpDatabaseObjectsClient.UnRegist();
                Assert.True(Eventually(() => !NetTcpDatabaseObjectsClient.IsLogin()));
            }
            finally
            {
                NetTcpDatabaseObjectsClient.agency_id = 0;
                NetTcpDatabaseObjectsClient.division_id = 0;
                NetTcpDatabaseObjectsClient.duser_id = 0;
            }
        }

        /// <summary>
        /// Tries the condition up to 50 times with 100 ms pauses, about five seconds in all.
        /// Returns true on the first success and false if it never holds.
        /// </summary>
        private static bool Eventually(Func<bool> condition)
        {
            for (int i = 0; i < 50; i++)
            {
                if (condition())
                {
                    return true;
                }
                Thread.Sleep(100);
            }
            return false;
        }
    }

    /// <summary>
    /// 没有服务器应答时，客户端的读写不抛出异常
    /// </summary>
    [Collection("Server")]
    public class NoServerTests
    {
        private readonly ServerFixture server;

        public NoServerTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void NoServer_SaveGivesZeroAndReadsGiveEmptyResults()
        {
            // The endpoint is a static field, so it is restored in finally, and Reconnect rebuilds
            // the proxy so later tests in the collection get a working client.
            EndpointAddress saved = NetTcpDatabaseObjectsClient.endpointAddress;
            try
            {
                // The current proxy is disposed first so that CreateProxy builds a new one for the
                // changed endpoint.
                NetWork.Dispose(true);
                // The port that FreePort just released has no listener, so the connection is
                // refused and CreateProxy must return false.
                NetTcpDatabaseObjectsClient.endpointAddress = new EndpointAddress($"net.tcp://127.0.0.1:{FreePort()}/DatabaseObjectService");
                Assert.False(NetWork.CreateProxy(false));

                var properties = new Dictionary<string, Dictionary<string, string>> { { "ts_update", new Dictionary<string, string> { { "value", "2024-01-01 00:00:00" }, { "type", "datetime" } } } };
                // Each call must absorb the failure and return its failure value: 0, false or an
                // empty result.
                Assert.Equal(0, NetTcpDatabaseObjectsClient.Save(Settings.DesktopDbName, "test", "id", properties));
                Assert.False(NetTcpDatabaseObjectsClient.Update(Settings.DesktopDbName, "test", properties, "id", 1));
                Assert.Empty(NetTcpDatabaseObjectsClient.GetRows(Settings.DesktopDbName, "test", "SELECT test.* FROM test WHERE test.id = -1"));
                Assert.Empty(NetTcpDatabaseObjectsClient.GetRow(Settings.DesktopDbName, "test", "id", properties, "Select * from test where id = -1"));
                Assert.False(NetTcpDatabaseObjectsClient.Delete(Settings.DesktopDbName, "test", "id", 1));
            }
            finally
            {
                NetTcpDatabaseObjectsClient.endpointAddress = saved;
                server.Reconnect();
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the system choose a free loopback port. The listener is stopped so that
            // nothing answers on that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
