using System.Windows.Controls;

namespace ChartControls
{
    /// <summary>
    /// 日期选择框（SelectDatetimeDialog 用 SelectedDate、DisplayDate）
    /// </summary>
    public class DatePickerHideDisplayButton : DatePicker
    {
    }
}
