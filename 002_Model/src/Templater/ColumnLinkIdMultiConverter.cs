/*
 * Shows a menu's name in place of a numeric menu ID in a cell. values[0] is the cell value and
 * values[1] the column name, and a lookup happens only when that column name is a key of
 * SearchQuery.MenuComments.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Model.Templater
{
    public class ColumnLinkIdMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            var rtn = values[1].ToString();
            // For ID columns, a non-numeric value or an unsaved menu leaves rtn holding the column
            // name from values[1], and that is what gets returned.
            if (SearchQuery.MenuComments.Keys.Contains(rtn) && rtn.Contains("ID"))
            {
                int intValue;
                if (int.TryParse(values[0].ToString(), out intValue))
                {
                    int id = int.Parse(values[0].ToString());
                    var menu =
                        DatabaseObjects.DatabaseObject_Menu.getOneMenu(
                            _InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == id).ToList());
                    if (menu.isSaved())
                    {
                        rtn = menu.Name;
                    }
                }

                return rtn;
            }

            if (SearchQuery.MenuComments.Keys.Contains(rtn))
            {
                // Here int.Parse throws FormatException when the value is not an integer.
                int id = int.Parse(values[0].ToString());
                rtn = DatabaseObjects.DatabaseObject_Menu.getOneMenu(
                        _InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == id).ToList())
                    .Name;
                return rtn;
            }

            // Columns that are not in MenuComments pass the original value through unchanged.
            return values[0];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
