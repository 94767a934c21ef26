/*
 * These tests run model code against a live server and PostgreSQL database (the "Server"
 * collection), and also check some calculations that need no server. The profile tests write,
 * reload, clear and delete keys through several Profile_Duser instances that share one user id, so
 * each instance sees what the others stored. The stock-day tests add three rows in the constructor
 * and remove them by id in Dispose. The calculation tests subclass CalculateService to set the
 * volume series and chip levels directly. User ids and dates come from DateTime.Now.Ticks, so
 * repeated runs seldom hit rows left by earlier runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infrastructure;
using Model;
using Model.DatabaseObjects;
using Model.Helpers;
using Model.Profiles;
using WcfClient;
using Xunit;

namespace EvdeNexDesktop.Tests
{
    /// <summary>
    /// 用户配置（Profile_Duser，dusers_profile）经 Profile.Save/load/delete 到服务器与 PostgreSQL
    /// </summary>
    [Collection("Server")]
    public class ProfileTests
    {
        [Fact]
        public void SaveLoadChangeUnsetDelete_AnotherInstanceAndTheSavingInstanceReadTheStoredKeys()
        {
            // The id is Ticks modulo 1,000,000,000, so it stays below one billion. All four
            // instances use it and so address the same rows.
            long duserId = DateTime.Now.Ticks % 1000000000;
            Profile_Duser first = new Profile_Duser(duserId);
            first.PasswordKdy = "k1";
            first.PasswordValue = "v1";
            first.IsSpecial = true;
            Assert.True(first.Save());

            Profile_Duser second = new Profile_Duser(duserId);
            second.load();
            Assert.Equal("k1", second.PasswordKdy);
            Assert.Equal("v1", second.PasswordValue);
            Assert.True(second.IsSpecial);

            // 改一个键、清空一个键（删除该行）
            second.PasswordKdy = "k2";
            second.PasswordValue = "";
            Assert.True(second.Save());

            // 保存过的实例再次 load，过滤条件仍只有 duser_id
            first.load();
            Assert.Equal("k2", first.PasswordKdy);

            Profile_Duser third = new Profile_Duser(duserId);
            third.load();
            Assert.Equal("k2", third.PasswordKdy);
            // The cleared key's row is gone, so load leaves the empty default. IsSpecial is still
            // true because second's save did not change it.
            Assert.Equal("", third.PasswordValue);
            Assert.True(third.IsSpecial);

            Assert.True(third.delete());
            Profile_Duser fourth = new Profile_Duser(duserId);
            fourth.load();
            // After delete removes every row for the user, a fresh load gives the empty string and
            // false defaults.
            Assert.Equal("", fourth.PasswordKdy);
            Assert.False(fourth.IsSpecial);
        }

        [Fact]
        public void Load_DropsAKeyStoredWithAnEmptyValue_SoSaveDoesNotInsertItAgain()
        {
            // The empty-valued row is written directly through SaveProfile with ACTION_INSERT,
            // without going through Profile_Duser.
            string db = Settings.DesktopDbName;
            string duserId = (DateTime.Now.Ticks % 1000000000).ToString();
            // 别处写入的空值行
            Assert.True(NetTcpDatabaseObjectsClient.SaveProfile(db, Profile_Duser.TABLE_NAME, new Dictionary<string, string> { { "duser_id", duserId }, { "profile_key", "passwordKdy" }, { "profile_value", "" } }, "ACTION_INSERT"));

            Profile_Duser profile = new Profile_Duser(long.Parse(duserId));
            profile.load();
            Assert.Equal("", profile.PasswordKdy);
            Assert.True(profile.Save());

            // Exactly one row must remain for the user. Two rows would mean Save inserted
            // passwordKdy again beside the stored empty one.
            Assert.Single(NetTcpDatabaseObjectsClient.GetRows(db, Profile_Duser.TABLE_NAME, $"Select profile_key,profile_value from {Profile_Duser.TABLE_NAME} where duser_id = {duserId}"));
        }

        [Fact]
        public void SaveAfterAClearedKeyIsSaved_SetsTheKeyAgainAndReportsAnEarlierFailedWrite()
        {
            long duserId = DateTime.Now.Ticks % 1000000000;
            Profile_Duser first = new Profile_Duser(duserId);
            first.PasswordKdy = "k1";
            Assert.True(first.Save());
            // Saving an empty value deletes the row. The next non-empty value then has to be
            // inserted, not updated.
            first.PasswordKdy = "";
            Assert.True(first.Save());
            // 删除后再设置同一个键：插入新行
            first.PasswordKdy = "k2";
            Assert.True(first.Save());
            Profile_Duser second = new Profile_Duser(duserId);
            second.load();
            Assert.Equal("k2", second.PasswordKdy);

            // 另一实例已删除该行，first 的更新失败；其后的插入成功，Save 仍报告失败
            second.PasswordKdy = "";
            Assert.True(second.Save());
            first.PasswordKdy = "k3";
            first.PasswordValue = "v3";
            // Before this, second's save deleted the row that first still believes exists.
            Assert.False(first.Save());
        }
    }

    /// <summary>
    /// 搜索页的表与字段列表（information_schema，经服务器）
    /// </summary>
    [Collection("Server")]
    public class SearchTableInfoTests
    {
        [Fact]
        public void GetTableInfo_ListsTheTablesWithTheirCommentAndTheDatabaseAsSchema()
        {
            List<DatabaseObject_TableInfo> tables = DatabaseObject_TableInfo.GetTableInfo(Settings.DesktopDbName);

            Assert.NotEmpty(tables);
            // Every table reports the database name as its schema, not a PostgreSQL schema name.
            Assert.All(tables, t => Assert.Equal(Settings.DesktopDbName, t.TableSchema));
            // Single throws if the table is missing or listed twice, so this also checks that each
            // table appears once.
            Assert.Equal("Cjdx股票日数据", tables.Single(t => t.TableName == "stock_cjdx_day").TableComment);
        }

        [Fact]
        public void GetTableFieldInfo_GivesTheCommentedColumnsWithTheTypesTheSearchCompares()
        {
            List<DatabaseObject_TableColumnInfo> columns = DatabaseObject_TableColumnInfo.GetTableFieldInfo(Settings.DesktopDbName, "stock_cjdx_day");

            // ToDictionary throws on a repeated column name, so this also checks that no column is
            // listed twice.
            Dictionary<string, string> types = columns.ToDictionary(c => c.ColumnName, c => c.DataType);
            // 主键 id 没有注释，不在其中
            Assert.False(types.ContainsKey("id"));
            Assert.Equal("long", types["stock_id"]);
            Assert.Equal("datetime", types["riqi"]);
            Assert.Equal("decimal", types["stock_open"]);
            Assert.Equal("int", types["cjdx_low"]);
            Assert.Equal("double", types["cyq"]);
            Assert.Equal("varchar", types["close_price_range"]);
            Assert.Equal("成交量", columns.Single(c => c.ColumnName == "stock_volume").ColumnComment);
            Assert.All(columns, c => Assert.Equal(Settings.DesktopDbName, c.TableSchema));
        }
    }

    /// <summary>
    /// 股票日数据（stock_cjdx_day）的统计与计数，经 DatabaseObject 的查询到服务器与 PostgreSQL
    /// </summary>
    [Collection("Server")]
    public class StockCjdxDayQueryTests : IDisposable
    {
        /// <summary>
        /// The date lies at least 2190-01-01 plus 0 to 9999 days, past any real trading data, so
        /// the day's statistics hold only the three rows added here.
        /// </summary>
        private readonly DateTime riqi = new DateTime(2190, 1, 1).AddDays(DateTime.Now.Ticks % 10000);
        private readonly List<long> ids = new List<long>();

        public StockCjdxDayQueryTests()
        {
            // 同一天三条：低位、无标记、中位
            foreach (string[] flags in new[] { new[] { "1", "0", "0" }, new[] { "0", "0", "0" }, new[] { "0", "0", "1" } })
            {
                var properties = new Dictionary<string, Dictionary<string, string>>
                {
                    { "stock_id", NetTcpDatabaseObjectsClientTests.P("9", "long") },
                    { "riqi", NetTcpDatabaseObjectsClientTests.P(riqi.ToString("yyyy-MM-dd HH:mm:ss"), "datetime") },
                    { "cjdx_low", NetTcpDatabaseObjectsClientTests.P(flags[0], "int") },
                    { "cjdx_high", NetTcpDatabaseObjectsClientTests.P(flags[1], "int") },
                    { "cjdx_mid", NetTcpDatabaseObjectsClientTests.P(flags[2], "int") },
                };
                // Save returns the new row's id, and Dispose deletes rows by that id.
                ids.Add(NetTcpDatabaseObjectsClient.Save(Settings.DesktopDbName, "stock_cjdx_day", "id", properties));
            }
        }

        public void Dispose()
        {
            // xUnit builds a new instance for each test and disposes it afterwards, so each test
            // adds and removes its own three rows.
            ids.ForEach(id => NetTcpDatabaseObjectsClient.Delete(Settings.DesktopDbName, "stock_cjdx_day", "id", id));
        }

        [Fact]
        public void GetStatisticsFractionNumData_CountsAsNullOnlyTheRowsWithNoFlag()
        {
            // The result is keyed first by date, then by flag name. The indexer throws if the date
            // was not grouped.
            Dictionary<string, int> day = DatabaseObject_StockCjdxDay.GetStatisticsFractionNumData()[riqi];

            // Only the all-zero row counts as null. No row sets cjdx_high, so its count is zero.
            Assert.Equal(1, day["cjdx_null"]);
            Assert.Equal(1, day["cjdx_low"]);
            Assert.Equal(1, day["cjdx_mid"]);
            Assert.Equal(0, day["cjdx_high"]);
        }

        [Fact]
        public void GetCount_AfterAPagedQueryCountsEveryRowNotThePage()
        {
            // 搜索页翻到第 2 页后的条件：GetListStu 留下的 limit 与 order
            var options = new Dictionary<string, List<string>>
            {
                { "where", new List<string> { $"stock_cjdx_day.riqi = '{riqi:yyyy-MM-dd}'" } },
                { "limit", new List<string> { "25", "25" } },
                { "order", new List<string> { "id ASC" } },
            };

            // With three matching rows, a page at offset 25 would be empty. A result of 3 shows
            // that the count ignored limit and order.
            Assert.Equal(3, DatabaseObject._GetCount(Settings.DesktopDbName, options, "stock_cjdx_day", "id"));
        }
    }

    /// <summary>
    /// 台账导出 Excel 的列：模型中可写的数字、文本与日期属性，编号（long）也在其中
    /// </summary>
    public class EPPlusToExcelTests
    {
        [Fact]
        public void CreateHeader_ListsTheLongIdColumnsThatTheLedgerExportLooksUp()
        {
            List<string> header = EPPlusToExcel.CreateHeader(typeof(DatabaseObject_ShiWuTaiZhang));

            // 一级部门、用户
            Assert.Contains("Division_id", header);
            Assert.Contains("Duser_id", header);
            // Ts_update is a date column, so it is checked beside the two long id columns.
            Assert.Contains("Ts_update", header);
        }
    }

    /// <summary>
    /// 指数分析的换手率（HSL）判断：最新一天与前一天的 27 日、3 日成交量之和相比；筹码按档摊分成交量
    /// </summary>
    public class CalculateServiceTests
    {
        /// <summary>
        /// 构造函数从日线得出的 100 天成交量与股本（日线类在 Mono 下无法载入）
        /// </summary>
        private class Series : CalculateService
        {
            public Series(IEnumerable<decimal> volumes)
            {
                // currency is set and days_100 is filled directly, so no daily-line data has to be
                // loaded. Each volume becomes a one-entry dictionary under StockVolume.
                currency = 2;
                days_100 = volumes.Select(v => new Dictionary<string, decimal> { { "StockVolume", v } }).ToList();
            }

            public void Sell(double volume)
            {
                // Sell gives the tests access to CalcVolumeRecursive, applied to the current
                // ChipDatas.
                CalcVolumeRecursive(ChipDatas, volume);
            }
        }

        private static decimal[] Volumes(params KeyValuePair<int, decimal>[] changes)
        {
            // There are 100 days of volume 1000, and the changes overwrite them by index. Index 99
            // is the latest day.
            decimal[] volumes = Enumerable.Repeat(1000m, 100).ToArray();
            foreach (var change in changes)
            {
                volumes[change.Key] = change.Value;
            }
            return volumes;
        }

        [Fact]
        public void CalculateHsl_CjdxNeedsOneRisingWindowOtherwiseBoth()
        {
            // 最新一天放量：27 日与 3 日之和都上升
            Series bothRise = new Series(Volumes(new KeyValuePair<int, decimal>(99, 2000m)));
            Assert.True(bothRise.CalculateHsl(true));
            Assert.True(bothRise.CalculateHsl(false));

            // 27 日窗口移出的那天量更大：只有 3 日之和上升
            Series dayRises = new Series(Volumes(new KeyValuePair<int, decimal>(99, 2000m), new KeyValuePair<int, decimal>(72, 5000m)));
            Assert.True(dayRises.CalculateHsl(true));
            Assert.False(dayRises.CalculateHsl(false));

            // 不足 100 天不作判断
            Assert.False(new Series(Volumes(new KeyValuePair<int, decimal>(99, 2000m)).Skip(1)).CalculateHsl(true));
        }

        [Fact]
        public void CalcVolumeRecursive_SpreadsTheUnpaidPartAgainUntilNoLevelCanPay()
        {
            // 6 分到两档各 3：持有 2 的一档付不起，这 3 再分到同样两档各 1.5，余量不足 1 记为 0
            Series mixed = new Series(new decimal[0]) { ChipDatas = new Dictionary<decimal, double> { { 10m, 10 }, { 11m, 2 } } };
            // Level 10 pays 3 and then 1.5, going 10 to 7 to 5.5. Level 11 cannot pay 3, then pays
            // 1.5 and is left with 0.5, which becomes 0.
            mixed.Sell(6);
            Assert.Equal(new[] { 5.5, 0 }, mixed.ChipDatas.Values);

            // 10 分到两档各 5：两档都付不起，分配到此为止
            Series poor = new Series(new decimal[0]) { ChipDatas = new Dictionary<decimal, double> { { 10m, 2 }, { 11m, 2 } } };
            // Each level would owe 5 but holds only 2, so both levels stay at 2.
            poor.Sell(10);
            Assert.Equal(new[] { 2d, 2d }, poor.ChipDatas.Values);
        }
    }
}
