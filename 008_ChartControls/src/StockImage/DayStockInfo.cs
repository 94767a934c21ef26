using System;

namespace ChartControls.StockImage
{
    /// <summary>
    /// 日线数据
    /// </summary>
    public class DayStockInfo
    {
        /// <summary>
        /// 日期
        /// </summary>
        public DateTime day { get; set; }

        /// <summary>
        /// 开盘
        /// </summary>
        public decimal OpenPrice { get; set; }

        /// <summary>
        /// 最高
        /// </summary>
        public decimal HighestPrice { get; set; }

        /// <summary>
        /// 最低
        /// </summary>
        public decimal LowestPrice { get; set; }

        /// <summary>
        /// 收盘
        /// </summary>
        public decimal ClosePrice { get; set; }

        /// <summary>
        /// 成交额
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// 成交量（手）
        /// </summary>
        public long TransCount { get; set; }

        /// <summary>
        /// 涨幅%
        /// </summary>
        public decimal QuotesChange { get; set; }

        /// <summary>
        /// 低位
        /// </summary>
        public int ShortLow { get; set; }

        /// <summary>
        /// 中位
        /// </summary>
        public int ShortMid { get; set; }

        /// <summary>
        /// 高位
        /// </summary>
        public int ShortHigh { get; set; }

        /// <summary>
        /// CYQ%
        /// </summary>
        public double Cyq { get; set; }

        /// <summary>
        /// 峰位
        /// </summary>
        public string MaxVolumePriceRange { get; set; }

        /// <summary>
        /// 峰量比
        /// </summary>
        public int MaxVolumePriceProportion { get; set; }

        /// <summary>
        /// 价位
        /// </summary>
        public string ClosePriceRange { get; set; }

        /// <summary>
        /// 价量比
        /// </summary>
        public int ClosePriceProportion { get; set; }

        /// <summary>
        /// 峰价
        /// </summary>
        public decimal MaxVolumePrice { get; set; }

        /// <summary>
        /// 代码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 10日最高%
        /// </summary>
        public double ShortChange10 { get; set; }

        /// <summary>
        /// 15日最高%
        /// </summary>
        public double ShortChange15 { get; set; }

        /// <summary>
        /// 20日最高%
        /// </summary>
        public double ShortChange20 { get; set; }

        /// <summary>
        /// 指标上限
        /// </summary>
        public int Up { get; set; }

        /// <summary>
        /// 指标下限
        /// </summary>
        public int Down { get; set; }

        /// <summary>
        /// 流通股(亿)
        /// </summary>
        public double Currency { get; set; }
    }
}
