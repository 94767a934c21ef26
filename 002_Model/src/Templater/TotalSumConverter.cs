/*
 * Totals one named property across a bound collection using reflection, then formats the total
 * with two fixed decimals. Elements without the property, or whose value does not parse as a
 * float, add nothing.
 */
namespace Model.Templater {
    using Infrastructure;
    using Model;
    using Model.DatabaseObjects;
    using Model.Profiles;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Data;
    public class TotalSumConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            var value1 = value as IEnumerable<object>;
            // The parameter must be non-null; it names the public property to sum.
            var field = parameter.ToString();
            if (value1 == null) { return "0.00"; }
            var _sum = 0f;
            foreach (var obj in value1) {
                // Properties are looked up on each element's runtime type, so mixed element types
                // work as long as they share the property name.
                var properties = obj.GetType().GetProperties().Where(w => w.Name == field).ToList();
                float _value;
                if (properties.Count > 0) {
                    // A null property value gives a null string, which fails to parse and is
                    // skipped; for example "1.5", "x" and 2 total "3.50".
                    if (float.TryParse(properties.FirstOrDefault().GetValue(obj)?.ToString(), out _value)) {
                        _sum += _value;
                        }
                    }
                }
            return _sum.ToString("f");
            }

        public object ConvertBack(object value, Type targetType, object parameter,
                                     System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
            }
        }
    }
