/*
 * Shows a device run status as a label: null becomes "-", "L" becomes 关, and any other value
 * becomes 开. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Model.Templater
{
    public class DeviceRunStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "-";
            }
            return value.ToString() == "L" ? "关" : "开";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
