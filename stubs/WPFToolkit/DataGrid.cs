// Stand-in for the WPF Toolkit DataGrid (Microsoft.Windows.Controls.DataGrid in WPFToolkit.dll): WPF's own DataGrid under the toolkit's name and XML namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/wpf/2008/toolkit", "Microsoft.Windows.Controls")]

namespace Microsoft.Windows.Controls
{
    /// <summary>
    /// 工具包数据表格，即 WPF 自带的 DataGrid（沿用其默认样式）
    /// </summary>
    public class DataGrid : System.Windows.Controls.DataGrid
    {
    }
}
