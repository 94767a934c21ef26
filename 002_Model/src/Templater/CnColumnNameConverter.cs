/*
 * Converts a column name into its display name through DatabaseObject.GetCnColumnName. The type
 * name, and optionally a fixed column, come from a "TypeName|column" converter parameter.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Model.DatabaseObjects;

namespace Model.Templater
{
    public class CnColumnNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string[] s = ((string) parameter).Split('|');
            Type type = Type.GetType(s[0]);
            // With two parts the bound value is ignored, so "T|Name" always looks up Name on T.
            // More than two parts yields an empty string.
            if (s.Count() == 2)
            {
                return DatabaseObject.GetCnColumnName(type, s[1]).ToString();
            }

            if (s.Count() == 1)
            {
                //没有赋值时保持列名不变
                return DatabaseObject.GetCnColumnName(type, value.ToString());
            }
            
            return "";

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
