/// <summary>
/// Provides a IMultiValueConverter implementation that takes the state of the software as two separate conditions.  
/// </summary>
namespace Model.Templater {
    using System;
    using System.Windows.Data;
    /// <summary>
    /// ConvertBack is unsupported, so this converter can only be used for one-way display.
    /// </summary>
    public class StatusConverter : IMultiValueConverter {
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (values == null) {
                throw new ArgumentNullException("values");
            }
            // By default the first value's text is returned unchanged. This covers unknown
            // parameters and Task codes other than S, L and D.
            var _datastring = values[0].ToString();
            switch (parameter) {
                case "Task":
                    // The single-letter codes S, L and D each map to a fixed display label.
                    if (values[0].ToString() == "S") {
                        _datastring = "经办中";
                        }
                    else if (values[0].ToString() == "L") {
                        _datastring = "经办提交";
                        }
                    else if (values[0].ToString() == "D") {
                        _datastring = "完成";
                        }
                    break;
                // For code "F", the second value is parsed as a date and shown as yyyy-MM-dd
                // HH:mm; every other code shows "".
                case "RiChangGongZuoTask":
                    if (values[0].ToString()=="F") {
                        return DateTime.Parse(values[1].ToString()).ToString("yyyy-MM-dd HH:mm");
                        }
                    _datastring = "";
                    break;
                }

            return _datastring;
            }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
                                     System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
            }
        }
    }
