/*
 * Multi-binding version of the menu name lookup. It takes the menu id from the first bound value
 * and returns that menu's name when the parameter is "Name", and "" for any other parameter.
 */
namespace Model.Templater {
    using Model.DatabaseObjects;
    using System;
    using System.Linq;
    using System.Windows.Data;
    public class MenuMultiConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (values == null) {
                throw new ArgumentNullException("values");
                }
            var _datastring = "";
            // Only values[0] is used; any other bound values serve just to trigger re-evaluation.
            var o = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == int.Parse(values[0].ToString())).ToList());
            switch (parameter) {
                case "Name":
                    _datastring = o.Name;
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
