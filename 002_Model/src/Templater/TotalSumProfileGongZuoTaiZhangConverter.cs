/*
 * Sums the field at a given index of each GongZuoTaiZhang form's profile, with the index taken
 * from the parameter. It returns the float total, or "" when the input is empty or the column is
 * not numeric. Integer and float labels are parsed separately, and text that fails to parse is
 * skipped.
 */
namespace Model.Templater {
    using Infrastructure;
    using Model;
    using Model.DatabaseObjects;
    using Model.FormProcessors;
    using Model.Profiles;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Data;
    public class TotalSumProfileGongZuoTaiZhangConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (value == null) { return ""; }
            var value1 = value as IEnumerable<object>;
            // Count() walks the sequence once, and the foreach below walks it again.
            if (value1.Count() == 0) { return ""; }
            var index = int.Parse(parameter.ToString());
            var _sum = 0f;
            foreach (var obj in value1) {
                // Each element is expected to be a FormProcessor_GongZuoTaiZhang; any other
                // element gives null here and then a NullReferenceException.
                var _value1 = obj as FormProcessor_GongZuoTaiZhang;
                if (_value1.GongZuoTaiZhang.Profile.Fields.Count > index) {
                    // Rows that fail to parse are skipped with continue. For example, "3" and "x"
                    // under the integer label total 3, and "1.25" and "2" under the float label
                    // total 3.25.
                    if (_value1.GongZuoTaiZhang.Profile.Fields[index].FieldType == "整数型") {
                        int _value; if (!int.TryParse(_value1.GongZuoTaiZhang.Profile.Fields[index].FieldValue, out _value)) { continue; }
                        _sum += _value;
                        }
                    else if (_value1.GongZuoTaiZhang.Profile.Fields[index].FieldType == "浮点型") {
                        float _value; if (!float.TryParse(_value1.GongZuoTaiZhang.Profile.Fields[index].FieldValue, out _value)) { continue; }
                        _sum += _value;
                        }
                    else { return ""; }
                    }
                else { return ""; }
                }

            // The result is a boxed float, not a formatted string, so the binding target decides
            // how it is shown.
            return _sum;
            }

        public object ConvertBack(object value, Type targetType, object parameter,
                                     System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
            }
        }
    }
