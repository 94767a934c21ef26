/*
 * Builds a line chart of search results over time and saves the current chart as a PNG. SetFpInfo
 * takes the rows and column metadata, picks the default period, value column and date column, then
 * calls SetItems, which splits the rows into named groups held in DataSource. OnOpenLine, bound to
 * OpenLineCommand, turns each group into one line series through Handlers.ChartDatas, sizes the
 * date axis from the period and the parsed dates, and replaces ToolkitChart with the new chart.
 * OnExportLine, bound to ExportLineCommand, renders whatever ToolkitChart holds at that moment to
 * an image. Changing the period, value column or date column clears the axes and series of the
 * current chart, so it stays empty until it is opened again.
 */
using System;
using Microsoft.Practices.Prism.Regions;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using Model;
using Model.Profiles;
using Model.DatabaseObjects;
using Microsoft.Practices.Prism.Commands;
using Infrastructure;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.IO;
using Microsoft.Practices.Prism.Events;

namespace ViewModel.RowDetailRegion
{
    /// <summary>
    /// Exported as a shared MEF part, so every importer gets the same instance and the fields below
    /// keep their values between uses.
    /// </summary>
    [Export(typeof(SearchChartDetailViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SearchChartDetailViewModel : CustomViewModelAction
    {
        /// <summary>
        /// Starts as an empty chart; OnOpenLine replaces it with a new instance rather than editing
        /// it, and the selection setters clear whichever chart is current.
        /// </summary>
        private Chart toolkitChart = new Chart();

        /// <summary>
        /// Period label; OnOpenLine matches it against six literal labels in pairs to choose a
        /// year, month or day interval, and passes it to the chart data handler.
        /// </summary>
        private string zhouQi;
        private List<FormProcessor_SearchItem> searchItems;
        private List<DatabaseObject_TableColumnInfo> dataColumnInfos;
        private DatabaseObject_TableColumnInfo dataColumnInfo;
        private List<DatabaseObject_TableColumnInfo> dateTimeColumnInfos;
        private DatabaseObject_TableColumnInfo dateTimeColumnInfo;
        DatabaseObject_TableInfo tableInfo;
        /// <summary>
        /// Maps a group display name to that group's rows; SetItems builds it, and OnOpenLine draws
        /// one line series per entry.
        /// </summary>
        private Dictionary<string, List<FormProcessor_SearchItem>> dataSource;
        /// <summary>
        /// Bound label angle for the x axis: -45 when more than 20 interval steps separate the
        /// earliest and latest plotted dates, otherwise 0.
        /// </summary>
        private double xLabelAngle;

        public event EventHandler UpdateViewRequested = delegate { };

        /// <summary>
        /// Only wires the two commands; SetFpInfo must supply the rows, columns and DataSource
        /// before OpenLineCommand can build anything.
        /// </summary>
        [ImportingConstructor]
        public SearchChartDetailViewModel()
        {
            OpenLineCommand = new DelegateCommand(OnOpenLine);
            ExportLineCommand = new DelegateCommand(OnExportLine);
        }


        private void OnOpenLine()
        {
            // dateTest is captured by the lambda below as TryParse's out target; each parse writes
            // it before the conditional reads it.
            DateTime dateTest = new DateTime();
            LinearAxis dataPointAxis;
            Chart chart = new Chart();
            // With no groups this block is skipped and a blank chart still replaces ToolkitChart,
            // which empties the view.
            if (DataSource.Count > 0)
            {
                chart.Margin = chart.BorderThickness = new Thickness
                {
                    Left = 0,
                    Top = 0,
                    Right = 0,
                    Bottom = 0
                };
                chart.Background = Brushes.White;

                chart.PlotAreaStyle = Application.Current.FindResource("PlotAreaStyle") as System.Windows.Style;

                chart.VerticalContentAlignment = VerticalAlignment.Stretch;


                dataPointAxis = new LinearAxis
                {
                    ShowGridLines = true,
                    Orientation = AxisOrientation.Y,
                    Title = DataColumnInfo.ColumnComment,
                    Style = Application.Current.FindResource("LinearAxisStyle") as System.Windows.Style,
                };
                chart.Axes.Add(dataPointAxis);

                // Rows whose date text fails to parse map to DateHelper.MinValue; duplicates are
                // dropped and the MinValue entries filtered out, so only distinct valid dates
                // remain.
                var dateTimeList = searchItems.Select(s => DateTime.TryParse(s.Profile[DateTimeColumnInfo.ColumnComment], out dateTest) ? dateTest : DateHelper.MinValue).ToList().Distinct().ToList().Where(w => w != DateHelper.MinValue).ToList();
                //获取时间轴的最大与最小值
                var minTime = DateHelper.MinValue;
                var maxTime = DateTime.MaxValue;
                // These defaults survive only when ZhouQi matches none of the labels below,
                // leaving a day interval across the widest possible range.
                DateTimeIntervalType type = DateTimeIntervalType.Days;
                var temp = new List<DateTime>();
                // An empty list means no row had a parseable date; the else branch shows a message
                // and returns before ToolkitChart is assigned, so the previous chart stays on
                // screen.
                if (dateTimeList.Count > 0 && dateTimeList.Min() != DateHelper.MinValue)
                {
                    // Each pair of labels pads the axis by one interval at each end. Example: with
                    // a yearly label and valid dates spread over three years, the axis runs from
                    // one year before the earliest date to one year after the latest.
                    switch (ZhouQi)
                    {
                        case "年累计":
                        case "年平均":
                            type = DateTimeIntervalType.Years;
                            minTime = dateTimeList.Min().AddYears(-1);
                            maxTime = dateTimeList.Max().AddYears(1);
                            break;
                        case "月累计":
                        case "月平均":
                            type = DateTimeIntervalType.Months;
                            if (dateTimeList.Count > 0)
                            {
                                minTime = dateTimeList.Min().AddMonths(-1);
                                maxTime = dateTimeList.Max().AddMonths(1);
                            }
                            break;
                        case "日累计":
                        case "日平均":
                            if (dateTimeList.Count > 0)
                            {
                                type = DateTimeIntervalType.Days;
                                if (dateTimeList.Min() != DateHelper.MinValue)
                                {
                                    minTime = dateTimeList.Min().AddDays(-1);
                                }
                                maxTime = dateTimeList.Max().AddDays(1);
                            }
                            break;
                    }

                    // Interval 1 with the chosen IntervalType places one tick per year, month or
                    // day between the padded bounds.
                    DateTimeAxis dateTimeAxis = new DateTimeAxis
                    {
                        ShowGridLines = true,
                        Orientation = AxisOrientation.X,
                        Title = DateTimeColumnInfo.ColumnComment,
                        Style = Application.Current.FindResource("DateTimeAxisStyle") as System.Windows.Style,
                        AxisLabelStyle = Application.Current.FindResource("DateTimeAxisLabelStyle") as System.Windows.Style,
                        IntervalType = type,
                        Interval = 1,
                        Minimum = minTime,
                        Maximum = maxTime
                    };
                    chart.Axes.Add(dateTimeAxis);



                    foreach (var item in DataSource)
                    {
                        // The dictionary key becomes the legend title, so each group shows as its
                        // own named line.
                        LineSeries lineSeries = new LineSeries
                        {
                            Title = $"{item.Key}",
                            IsSelectionEnabled = true,
                        };
                        lineSeries.PolylineStyle = Application.Current.FindResource("PolylineStyle") as System.Windows.Style;
                        lineSeries.VerticalContentAlignment = VerticalAlignment.Stretch;
                        // Uses the backing fields, which hold the same values as the
                        // DateTimeColumnInfo and DataColumnInfo properties; the handler returns
                        // date/value pairs for this group and period.
                        var chartDatas = Handlers.ChartDatas.getSearchLineDatas(dateTimeColumnInfo, dataColumnInfo, ZhouQi, item.Value);
                        // temp gathers the distinct x dates across all series; the label count
                        // below is measured over this union.
                        temp = temp.Union(chartDatas.Select(s => s.Key).ToList()).ToList();
                        // Sorted by date so the polyline connects points left to right instead of
                        // in row order; the Key and Value bindings read each KeyValuePair.
                        lineSeries.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<KeyValuePair<DateTime, double>>((chartDatas.OrderBy(x => x.Key)));
                        lineSeries.IndependentValueBinding = new System.Windows.Data.Binding("Key");
                        lineSeries.DependentValueBinding = new System.Windows.Data.Binding("Value");
                        chart.Series.Add(lineSeries);
                    }

                    // Counts how many whole intervals step from the earliest to the latest plotted
                    // date. Example: with a day interval and dates 24 days apart, the loop runs 24
                    // times, which exceeds 20, so labels tilt to -45.
                    int maxXLabelCount = 0;
                    switch (type)
                    {
                        case DateTimeIntervalType.Years:
                            DateTime checkTimeYear = temp.Min();
                            while (temp.Max().CompareTo(checkTimeYear) > 0)
                            {
                                maxXLabelCount++;
                                checkTimeYear = checkTimeYear.AddYears(1);
                            }
                            break;
                        case DateTimeIntervalType.Months:
                            DateTime checkTimeMonth = temp.Min();
                            while (temp.Max().CompareTo(checkTimeMonth) > 0)
                            {
                                maxXLabelCount++;
                                checkTimeMonth = checkTimeMonth.AddMonths(1);
                            }
                            break;
                        case DateTimeIntervalType.Days:
                            DateTime checkTimeDay = temp.Min();
                            while (temp.Max().CompareTo(checkTimeDay) > 0)
                            {
                                maxXLabelCount++;
                                checkTimeDay = checkTimeDay.AddDays(1);
                            }
                            break;

                    }
                    if (maxXLabelCount > 20)
                    {
                        XLabelAngle = -45;
                    }
                    else
                    {
                        XLabelAngle = 0;
                    }
                }
                else
                {
                    MessageBox.Show("日期中存在无效值", "提示信息");
                    return;
                }


            }

            // The setter raises PropertyChanged, so the view swaps to the new chart; later
            // selection changes clear this instance.
            ToolkitChart = chart;
        }

        private void OnExportLine()
        {
            // Only the series count is checked; a chart with axes but no series is reported as
            // having nothing to output.
            if (ToolkitChart.Series.Count > 0)
            {
                //Export to PNG
                Rect r = VisualTreeHelper.GetDescendantBounds(ToolkitChart);

                RenderTargetBitmap bmp = new RenderTargetBitmap((int)r.Width, (int)r.Height, 96, 96, PixelFormats.Pbgra32);

                DrawingVisual dv = new DrawingVisual();
                using (DrawingContext ctx = dv.RenderOpen())
                {
                    // The white rectangle is drawn first because a Pbgra32 bitmap starts
                    // transparent; the chart is then painted over it through a VisualBrush at the
                    // same size.
                    ctx.DrawRectangle(Brushes.White, null, new Rect(new System.Windows.Point(), r.Size));
                    ctx.DrawRectangle(new VisualBrush(ToolkitChart), null, new Rect(new System.Windows.Point(), r.Size));
                }
                bmp.Render(dv);

                //Saves the PNG to given location
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.FileName = "line";
                sfd.DefaultExt = ".png";
                // ShowDialog returns a nullable bool, and only an explicit true saves;
                // FileMode.Create overwrites an existing file of that name.
                if (sfd.ShowDialog() == true)
                {
                    using (FileStream _stream = new FileStream(sfd.FileName, FileMode.Create))
                    {
                        PngBitmapEncoder enc = new PngBitmapEncoder();
                        enc.Frames.Add(BitmapFrame.Create(bmp));
                        enc.Save(_stream);
                    }
                }
            }
            else
            {
                MessageBox.Show("提示信息: 没有可输出的数据");
            }
        }

        /// <summary>
        /// A real change raises PropertyChanged and then empties the current chart's axes and
        /// series; setting the same label again leaves the chart as it is.
        /// </summary>
        public string ZhouQi
        {
            get { return zhouQi; }
            set
            {
                if (zhouQi != value)
                {
                    zhouQi = value;
                    RaisePropertyChanged(() => ZhouQi);
                    toolkitChart.Axes.Clear();
                    toolkitChart.Series.Clear();
                }
            }
        }

        public List<FormProcessor_SearchItem> SearchItems
        {
            get { return searchItems; }
            set
            {
                if (searchItems != value)
                {
                    searchItems = value;
                    RaisePropertyChanged(() => SearchItems);
                }
            }
        }

        public List<DatabaseObject_TableColumnInfo> DataColumnInfos
        {
            get { return dataColumnInfos; }
            set
            {
                if (dataColumnInfos != value)
                {
                    dataColumnInfos = value;
                    RaisePropertyChanged(() => DataColumnInfos);
                }
            }
        }

        /// <summary>
        /// Like ZhouQi, a new value column empties the current chart until OnOpenLine rebuilds it.
        /// </summary>
        public DatabaseObject_TableColumnInfo DataColumnInfo
        {
            get { return dataColumnInfo; }
            set
            {
                if (dataColumnInfo != value)
                {
                    dataColumnInfo = value;
                    RaisePropertyChanged(() => DataColumnInfo);
                    toolkitChart.Axes.Clear();
                    toolkitChart.Series.Clear();
                }
            }
        }

        public List<DatabaseObject_TableColumnInfo> DateTimeColumnInfos
        {
            get { return dateTimeColumnInfos; }
            set
            {
                if (dateTimeColumnInfos != value)
                {
                    dateTimeColumnInfos = value;
                    RaisePropertyChanged(() => DateTimeColumnInfos);
                }
            }
        }

        /// <summary>
        /// A new date column also empties the current chart, since the axis title and parsed dates
        /// both come from this column.
        /// </summary>
        public DatabaseObject_TableColumnInfo DateTimeColumnInfo
        {
            get { return dateTimeColumnInfo; }
            set
            {
                if (dateTimeColumnInfo != value)
                {
                    dateTimeColumnInfo = value;
                    RaisePropertyChanged(() => DateTimeColumnInfo);
                    toolkitChart.Axes.Clear();
                    toolkitChart.Series.Clear();
                }
            }
        }


        public DatabaseObject_TableInfo TableInfo
        {
            get { return tableInfo; }
            set
            {
                if (tableInfo != value)
                {
                    tableInfo = value;
                    RaisePropertyChanged(() => TableInfo);
                }
            }
        }

        /// <summary>
        /// Null until SetItems runs; OnOpenLine reads Count on it and iterates its entries.
        /// </summary>
        public Dictionary<string, List<FormProcessor_SearchItem>> DataSource
        {
            get
            {
                return dataSource;
            }
            set
            {
                if (dataSource != value)
                {
                    dataSource = value;
                    RaisePropertyChanged(() => DataSource);
                }
            }
        }


        public Chart ToolkitChart
        {
            get { return toolkitChart; }
            set
            {
                if (toolkitChart != value)
                {
                    toolkitChart = value;
                    RaisePropertyChanged(() => ToolkitChart);
                }
            }
        }

        public double XLabelAngle
        {
            get { return xLabelAngle; }
            set
            {
                if (xLabelAngle != value)
                {
                    xLabelAngle = value;

                    RaisePropertyChanged(() => XLabelAngle);
                }
            }
        }

        /// <summary>
        /// Chooses a grouping field by checking two field-name fragments in order against the first
        /// row's fields, then builds a name-to-rows dictionary and assigns it to DataSource.
        /// </summary>
        public void SetItems()
        {


            Dictionary<string, List<FormProcessor_SearchItem>> items = new Dictionary<string, List<FormProcessor_SearchItem>>();
            var searchGroup = new List<IGrouping<string, FormProcessor_SearchItem>>();

            string groupName = "";
            // Only the first row is inspected; when SearchItems is empty the ?. chain yields null,
            // the comparison is false, and no grouping field is chosen.
            if (SearchItems.FirstOrDefault()?.Profile.Fields.Where(w => w.FieldName.Contains("所属一级部门ID")).ToList().Count > 0)
            {
                groupName = "所属一级部门ID";
            }
            else if (SearchItems.FirstOrDefault()?.Profile.Fields.Where(w => w.FieldName.Contains("供汽站")).ToList().Count > 0)
            {
                groupName = "供汽站";
            }

            //按照所属单位分类加载
            if (StringHelper.IsNullOrWhiteSpace(groupName))
            {
                // Without a grouping field all rows go into one entry keyed by the logged-in
                // agency's name.
                items.Add(_InitLoginDatabaseObjects.Agency.Name, SearchItems);
            }
            else
            {
                // Groups rows by their text in the chosen field; for the first field that text is
                // an id, resolved to a name below.
                searchGroup = SearchItems.GroupBy(g => g.Profile[groupName]).ToList();

                foreach (IGrouping<string, FormProcessor_SearchItem> searchItems in searchGroup)
                {
                    if (groupName == "所属一级部门ID")
                    {
                        // Finds the menus whose GetId.ToString() equals the group key and uses the
                        // Name of the one getOneMenu returns; Dictionary.Add requires every
                        // resolved name to be distinct.
                        items.Add(DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w=>w.GetId.ToString()==searchItems.Key).ToList()).Name, searchItems.ToList());
                    }
                    else
                    {
                        items.Add(searchItems.Key, searchItems.ToList());
                    }
                }


            }


            // Assigning raises PropertyChanged but does not draw; the chart is built only when
            // OpenLineCommand runs.
            DataSource = items;
        }

        public ICommand ExportLineCommand { get; private set; }
        public ICommand OpenLineCommand { get; private set; }



        /// <summary>
        /// Initialization entry point; throws ArgumentNullException for a null region manager or
        /// event aggregator before any state is changed.
        /// </summary>
        public void SetFpInfo(IRegionManager regionManager, IEventAggregator eventAggregator, DatabaseObject_TableInfo tableInfo, List<DatabaseObject_TableColumnInfo> tableColumnInfos, List<FormProcessor_SearchItem> items)
        {
            if (regionManager == null)
                throw new ArgumentNullException(nameof(regionManager));
            if (eventAggregator == null)
                throw new ArgumentNullException(nameof(eventAggregator));
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            // Set before SetItems at the end, which groups these rows; setting it does not clear
            // the chart.
            SearchItems = items;
            TableInfo = tableInfo;
            ZhouQi = "日累计";
            // Columns are split on an exact DataType of "datetime": every other column is a value
            // candidate, and the first of each list becomes the default, or null when a list is
            // empty.
            DataColumnInfos = tableColumnInfos.Where(w => w.DataType != "datetime").ToList();
            DataColumnInfo = DataColumnInfos.FirstOrDefault();

            DateTimeColumnInfos = tableColumnInfos.Where(w => w.DataType == "datetime").ToList();
            DateTimeColumnInfo = DateTimeColumnInfos.FirstOrDefault();

            // Runs last because it reads SearchItems, and the fields it inspects come from those
            // rows.
            SetItems();


        }
    }
}
