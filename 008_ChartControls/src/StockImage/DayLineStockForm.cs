/*
 * Builds a WinForms chart of one stock as two stacked panes: candlesticks of open, high, low and
 * close above, volume bars below. Both series are filled in one pass over the days and share the
 * same X values. Both panes use an ordinal date axis, so days without data leave no gaps.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZedGraph;

namespace ChartControls.StockImage
{
    /// <summary>
    /// 日K线图（上为K线，下为成交量），按交易日排列
    /// </summary>
    public class DayLineStockForm : UserControl
    {
        private readonly ZedGraphControl zedGraph;

        /// <summary>
        /// 日K线图
        /// </summary>
        /// <param name="days">日线数据（按日期先后）</param>
        /// <param name="code">代码</param>
        /// <param name="name">名称</param>
        public DayLineStockForm(List<DayStockInfo> days, string code, string name)
        {
            this.zedGraph = new ZedGraphControl();
            this.zedGraph.Dock = DockStyle.Fill;
            this.Controls.Add(this.zedGraph);

            StockPointList prices = new StockPointList();
            PointPairList volumes = new PointPairList();
            foreach (DayStockInfo day in days)
            {
                // XDate turns the date into ZedGraph's double date value, the X shared by both
                // series.
                double x = new XDate(day.day);
                // StockPointList takes high, low, open, close, then volume; the decimal prices are
                // cast to double.
                prices.Add(x, (double)day.HighestPrice, (double)day.LowestPrice, (double)day.OpenPrice, (double)day.ClosePrice, day.TransCount);
                volumes.Add(x, day.TransCount);
            }

            //K线
            GraphPane pricePane = new GraphPane();
            pricePane.Title.Text = name + "(" + code + ") 日K线";
            pricePane.XAxis.Title.Text = "日期";
            pricePane.YAxis.Title.Text = "价格";
            SetDateAxis(pricePane);
            JapaneseCandleStickItem candle = pricePane.AddJapaneseCandleStick("日K线", prices);
            candle.Stick.IsAutoSize = true;
            candle.Stick.Color = Color.Black;
            candle.Stick.RisingFill = new Fill(Color.Red);
            candle.Stick.FallingFill = new Fill(Color.Green);

            //成交量
            GraphPane volumePane = new GraphPane();
            volumePane.Title.Text = "成交量";
            volumePane.YAxis.Title.Text = "手";
            SetDateAxis(volumePane);
            BarItem bar = volumePane.AddBar("成交量", volumes, Color.SteelBlue);
            bar.Bar.Fill = new Fill(Color.SteelBlue);
            bar.Bar.Border.IsVisible = false;

            MasterPane master = this.zedGraph.MasterPane;
            // The default pane is removed so the master holds exactly the two panes added below,
            // price first.
            master.PaneList.Clear();
            master.Title.IsVisible = false;
            master.Add(pricePane);
            master.Add(volumePane);
            // SetLayout needs a Graphics to measure pane text; SingleColumn stacks the panes
            // vertically in the order they were added.
            using (Graphics g = this.zedGraph.CreateGraphics())
            {
                master.SetLayout(g, PaneLayout.SingleColumn);
            }
            // AxisChange then computes both panes' axis ranges from their data.
            this.zedGraph.AxisChange();
        }

        /// <summary>
        /// 日期轴：只排交易日，不留停牌/节假日的空档
        /// </summary>
        private static void SetDateAxis(GraphPane pane)
        {
            // DateAsOrdinal places points by their index and only labels them with dates, so days
            // must arrive in date order to be drawn in date order.
            pane.XAxis.Type = AxisType.DateAsOrdinal;
            pane.XAxis.Scale.Format = "yyyy-MM-dd";
            pane.XAxis.MajorGrid.IsVisible = true;
            pane.YAxis.MajorGrid.IsVisible = true;
            pane.Legend.IsVisible = false;
        }
    }
}
