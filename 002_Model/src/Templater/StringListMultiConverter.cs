/*
 * Turns the values of a multi-binding into a List<string> in binding order, to be used as a
 * command parameter; only the forward direction is supported.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Model.Templater
{
    /// <summary>
    /// 把各绑定值按顺序转成字符串列表，作为控制器命令的参数（IList&lt;string&gt;），
    /// 例如打印的 [id, rdlc名, 报表视图名, 报表视图模型名]
    /// </summary>
    public class StringListMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            // Null values stay null instead of becoming empty strings, so list positions still
            // match the binding order.
            return values.Select(s => s == null ? null : s.ToString()).ToList();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
