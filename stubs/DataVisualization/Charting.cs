// Stand-in for the WPF Toolkit's System.Windows.Controls.DataVisualization.Charting: Chart, LinearAxis, DateTimeAxis and LineSeries as plain controls; the chart draws only its background and its line series.
using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public enum AxisOrientation
    {
        None,
        X,
        Y
    }

    public enum DateTimeIntervalType
    {
        Auto,
        Days,
        Months,
        Years
    }

    public interface IAxis
    {
    }

    public interface ISeries
    {
    }

    /// <summary>
    /// 图表：保存给它的坐标轴与数据系列；替身只画背景和折线，不画坐标轴、图例与标题
    /// </summary>
    public class Chart : Control
    {
        private readonly PlotArea plotArea;

        public Chart()
        {
            var axes = new ObservableCollection<IAxis>();
            var series = new ObservableCollection<ISeries>();
            Axes = axes;
            Series = series;
            plotArea = new PlotArea(this);
            AddVisualChild(plotArea);
            // Only changes to the Series collection trigger a redraw here; changing a series'
            // ItemsSource or its items does not, unlike the toolkit, whose series track their
            // data.
            series.CollectionChanged += (sender, e) => plotArea.InvalidateVisual();
        }

        public Collection<IAxis> Axes { get; private set; }

        public Collection<ISeries> Series { get; private set; }

        public Style PlotAreaStyle { get; set; }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return plotArea;
        }

        /// <summary>
        /// 绘图区：铺满图表，按数据范围画出每个折线系列
        /// </summary>
        private class PlotArea : FrameworkElement
        {
            private static readonly Brush[] SeriesBrushes = { Brushes.SteelBlue, Brushes.OrangeRed, Brushes.SeaGreen, Brushes.Goldenrod, Brushes.MediumPurple, Brushes.Gray };

            private readonly Chart chart;

            public PlotArea(Chart chart)
            {
                this.chart = chart;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                var area = new Rect(RenderSize);
                drawingContext.DrawRectangle(chart.Background ?? Brushes.Transparent, null, area);

                var lines = chart.Series.OfType<LineSeries>()
                    .Select(s => s.Points().ToList())
                    .ToList();
                var all = lines.SelectMany(p => p).ToList();
                if (all.Count == 0 || area.Width <= 0 || area.Height <= 0)
                {
                    return;
                }
                double minX = all.Min(p => p.X), maxX = all.Max(p => p.X);
                double minY = all.Min(p => p.Y), maxY = all.Max(p => p.Y);
                double spanX = maxX > minX ? maxX - minX : 1;
                double spanY = maxY > minY ? maxY - minY : 1;
                for (int i = 0; i < lines.Count; i++)
                {
                    var pen = new Pen(SeriesBrushes[i % SeriesBrushes.Length], 1.5);
                    var scaled = lines[i].Select(p => new Point(
                        (p.X - minX) / spanX * area.Width,
                        area.Height - (p.Y - minY) / spanY * area.Height)).ToList();
                    for (int j = 1; j < scaled.Count; j++)
                    {
                        drawingContext.DrawLine(pen, scaled[j - 1], scaled[j]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 坐标轴的共同属性
    /// </summary>
    public abstract class Axis : Control, IAxis
    {
        public AxisOrientation Orientation { get; set; }

        public object Title { get; set; }

        public bool ShowGridLines { get; set; }
    }

    public class LinearAxis : Axis
    {
    }

    public class DateTimeAxis : Axis
    {
        public Style AxisLabelStyle { get; set; }

        public DateTimeIntervalType IntervalType { get; set; }

        public double? Interval { get; set; }

        /// <summary>
        /// Minimum, Maximum and Interval are stored but never read, so the X range always comes
        /// from the data, unlike the toolkit axis.
        /// </summary>
        public DateTime? Minimum { get; set; }

        public DateTime? Maximum { get; set; }
    }

    /// <summary>
    /// 折线系列：数据项由 ItemsSource 提供，自变量与因变量按两个绑定的路径从数据项取得
    /// </summary>
    public class LineSeries : Control, ISeries
    {
        public object Title { get; set; }

        public bool IsSelectionEnabled { get; set; }

        public Style PolylineStyle { get; set; }

        /// <summary>
        /// ItemsSource is a plain property here, so a XAML Binding on it fails, whereas the toolkit
        /// defines it as a dependency property.
        /// </summary>
        public IEnumerable ItemsSource { get; set; }

        public Binding IndependentValueBinding { get; set; }

        public Binding DependentValueBinding { get; set; }

        /// <summary>
        /// 按 ItemsSource 的顺序取出各点（日期取其刻度数），取不到数值的数据项跳过
        /// </summary>
        internal System.Collections.Generic.IEnumerable<Point> Points()
        {
            if (ItemsSource == null)
            {
                yield break;
            }
            foreach (var item in ItemsSource)
            {
                double x, y;
                if (TryGetNumber(item, IndependentValueBinding, out x) && TryGetNumber(item, DependentValueBinding, out y))
                {
                    yield return new Point(x, y);
                }
            }
        }

        private static bool TryGetNumber(object item, Binding binding, out double number)
        {
            number = 0;
            object value = item;
            if (binding != null && binding.Path != null && !string.IsNullOrEmpty(binding.Path.Path) && item != null)
            {
                // Only a single property name is looked up: dotted paths skip the item and
                // converters are ignored, unlike the toolkit, which evaluates the full binding.
                var property = item.GetType().GetProperty(binding.Path.Path);
                value = property != null ? property.GetValue(item, null) : null;
            }
            if (value is DateTime)
            {
                number = ((DateTime)value).Ticks;
                return true;
            }
            try
            {
                number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                return value != null && !double.IsNaN(number) && !double.IsInfinity(number);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
