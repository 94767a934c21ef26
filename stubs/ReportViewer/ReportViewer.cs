// Stand-in for Microsoft.Reporting.WinForms (ReportViewer for WinForms): a plain control that keeps the report definition, data sources, parameters and display settings it is given; it renders and prints nothing.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public enum ProcessingMode
    {
        Local
    }

    public enum DisplayMode
    {
        Normal,
        PrintLayout
    }

    public enum ZoomMode
    {
        Percent,
        PageWidth
    }

    /// <summary>
    /// 报表查看控件：保存给它的处理方式、本地报表、显示方式与缩放
    /// </summary>
    public class ReportViewer : UserControl
    {
        private readonly LocalReport localReport = new LocalReport();

        public ProcessingMode ProcessingMode { get; set; }

        public LocalReport LocalReport
        {
            get { return localReport; }
        }

        public ZoomMode ZoomMode { get; set; }

        public int ZoomPercent { get; set; } = 100;

        public DisplayMode DisplayMode { get; private set; }

        public void SetDisplayMode(DisplayMode mode)
        {
            DisplayMode = mode;
        }

        /// <summary>
        /// 重新显示报表（替身不绘制报表，只重绘控件）
        /// </summary>
        public void RefreshReport()
        {
            Invalidate();
        }

        /// <summary>
        /// 打印：这里没有打印机，替身不打印，按取消返回
        /// </summary>
        public DialogResult PrintDialog()
        {
            return DialogResult.Cancel;
        }
    }

    public class LocalReport
    {
        private readonly ReportDataSourceCollection dataSources = new ReportDataSourceCollection();

        public ReportDataSourceCollection DataSources
        {
            get { return dataSources; }
        }

        /// <summary>
        /// 已加载的报表定义（RDLC 文本）
        /// </summary>
        public string ReportDefinition { get; private set; }

        /// <summary>
        /// 读入整个报表定义；调用方随后可以关闭流
        /// </summary>
        public void LoadReportDefinition(Stream report)
        {
            using (var reader = new StreamReader(report))
            {
                ReportDefinition = reader.ReadToEnd();
            }
        }

        /// <summary>
        /// 报表参数：保存给它的参数
        /// </summary>
        public IList<ReportParameter> Parameters { get; private set; } = new List<ReportParameter>();

        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            // The given list replaces every earlier parameter, and names are not checked against
            // the report definition; the real LocalReport sets only the named parameters and
            // rejects a name the report does not define.
            Parameters = new List<ReportParameter>(parameters);
        }
    }

    public class ReportDataSourceCollection : Collection<ReportDataSource>
    {
    }

    public class ReportDataSource
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }

    public class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Values = new StringCollection { value };
        }

        public string Name { get; private set; }

        public StringCollection Values { get; private set; }
    }
}
