/*
 * WinForms chart control that starts empty and is filled by CreateStatisticsFraction. Each call
 * clears the curves and draws one line per distinct item name across all dates, so the method can
 * be called again to redraw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZedGraph;

namespace ChartControls
{
    /// <summary>
    /// 统计曲线图
    /// </summary>
    public class ZedGraphUserControl : UserControl
    {
        private readonly ZedGraphControl zedGraph;

        /// <summary>
        /// Colours repeat in a cycle; the eighth item gets Gray again.
        /// </summary>
        private static readonly Color[] colors = { Color.Gray, Color.Green, Color.Red, Color.Blue, Color.Orange, Color.Purple, Color.Brown };

        /// <summary>
        /// 统计曲线图
        /// </summary>
        public ZedGraphUserControl()
        {
            this.zedGraph = new ZedGraphControl();
            this.zedGraph.Dock = DockStyle.Fill;
            this.Controls.Add(this.zedGraph);
        }

        /// <summary>
        /// 按日期画出各统计项的数量，每个统计项一条曲线
        /// </summary>
        /// <param name="group">日期 → (统计项 → 数量)</param>
        /// <param name="indexType">统计类型（图表标题）</param>
        public void CreateStatisticsFraction(Dictionary<DateTime, Dictionary<string, int>> group, string indexType)
        {
            GraphPane pane = this.zedGraph.GraphPane;
            pane.CurveList.Clear();
            pane.Title.Text = indexType;
            pane.XAxis.Title.Text = "日期";
            pane.YAxis.Title.Text = "数量";
            pane.XAxis.Type = AxisType.Date;
            pane.XAxis.Scale.Format = "yyyy-MM-dd";
            pane.XAxis.MajorGrid.IsVisible = true;
            pane.YAxis.MajorGrid.IsVisible = true;

            // Names come from every date, so an item missing on some dates still gets a curve:
            // {d1: {A:1}, d2: {A:2, B:5}} gives A with two points and B with one.
            List<string> keys = group.Values.SelectMany(s => s.Keys).Distinct().ToList();
            for (int i = 0; i < keys.Count; i++)
            {
                PointPairList points = new PointPairList();
                // Dates are sorted for each curve so lines run left to right; dates without the
                // item are skipped, so the line joins its neighbours instead of dropping to zero.
                foreach (var day in group.OrderBy(o => o.Key))
                {
                    int count;
                    if (day.Value.TryGetValue(keys[i], out count))
                    {
                        points.Add(new XDate(day.Key), count);
                    }
                }
                pane.AddCurve(keys[i], points, colors[i % colors.Length], SymbolType.None);
            }
            this.zedGraph.AxisChange();
            // Invalidate forces a repaint when the control is already shown and the method is
            // called again.
            this.zedGraph.Invalidate();
        }
    }
}
