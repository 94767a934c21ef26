/*
 * Builds a WinForms scatter chart of every day in every group against its later highest gain. Each
 * day adds three points with the same Y, one per X measure (Cyq, MaxVolumePriceProportion,
 * ClosePriceProportion). Group keys are ignored, so all groups merge into three series. The static
 * analysisDayNumber is read during construction, so it must be set before the control is created.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ChartControls.StockImage;
using Infrastructure;
using ZedGraph;

namespace ChartControls
{
    /// <summary>
    /// 数据分析散点图：横轴为 CYQ%、峰量比、价量比，纵轴为其后 analysisDayNumber 日的最高涨幅%
    /// </summary>
    public class DataAnalyzeZedGraph : UserControl
    {
        /// <summary>
        /// 分析的天数（10、15 或 20 日最高涨幅）
        /// </summary>
        public static int analysisDayNumber = 20;

        private readonly ZedGraphControl zedGraph;

        /// <summary>
        /// 数据分析散点图
        /// </summary>
        /// <param name="stocks">分组 → 日线数据</param>
        /// <param name="cyq">筹码分析项</param>
        /// <param name="type">数据类型（cjdx / sma）</param>
        public DataAnalyzeZedGraph(Dictionary<ShortType, List<DayStockInfo>> stocks, string cyq, string type)
        {
            this.zedGraph = new ZedGraphControl();
            this.zedGraph.Dock = DockStyle.Fill;
            this.Controls.Add(this.zedGraph);

            GraphPane pane = this.zedGraph.GraphPane;
            pane.Title.Text = type + " " + cyq;
            pane.XAxis.Title.Text = "CYQ% / 峰量比 / 价量比";
            pane.YAxis.Title.Text = analysisDayNumber + "日最高%";
            // The X range is fixed at 0 to 100 and no longer auto-scales; points outside it are
            // not shown, while the Y axis stays automatic.
            pane.XAxis.Scale.Min = 0;
            pane.XAxis.Scale.Max = 100;
            pane.XAxis.MajorGrid.IsVisible = true;
            pane.YAxis.MajorGrid.IsVisible = true;

            PointPairList cyqPoints = new PointPairList();
            PointPairList maxVolumePoints = new PointPairList();
            PointPairList closePoints = new PointPairList();
            foreach (DayStockInfo day in stocks.Values.SelectMany(s => s))
            {
                // One gain value per day is shared by all three points, so they line up
                // horizontally.
                double change = ShortChange(day);
                cyqPoints.Add(day.Cyq, change);
                maxVolumePoints.Add(day.MaxVolumePriceProportion, change);
                closePoints.Add(day.ClosePriceProportion, change);
            }
            AddPoints(pane, "CYQ%", cyqPoints, Color.Red);
            AddPoints(pane, "峰量比", maxVolumePoints, Color.Blue);
            AddPoints(pane, "价量比", closePoints, Color.Green);
            // AxisChange computes the automatic Y range from the added points; without it the axes
            // would not fit the data.
            this.zedGraph.AxisChange();
        }

        /// <summary>
        /// 取 analysisDayNumber 日的最高涨幅%
        /// </summary>
        private static double ShortChange(DayStockInfo day)
        {
            // Any value other than 10 or 15 selects the 20-day field.
            switch (analysisDayNumber)
            {
                case 10:
                    return day.ShortChange10;
                case 15:
                    return day.ShortChange15;
                default:
                    return day.ShortChange20;
            }
        }

        private static void AddPoints(GraphPane pane, string label, PointPairList points, Color color)
        {
            LineItem curve = pane.AddCurve(label, points, color, SymbolType.Circle);
            // With the line hidden the curve is a scatter of filled circles; joining lines would
            // be meaningless because points are in data order, not X order.
            curve.Line.IsVisible = false;
            curve.Symbol.Size = 4;
            curve.Symbol.Fill = new Fill(color);
        }
    }
}
