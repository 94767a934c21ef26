/*
 * Finds the menu whose MainView equals the bound value and returns its Name when the parameter is
 * "Name". Other parameters give an empty string, and a null value throws.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Infrastructure;
using Model.DatabaseObjects;

namespace Model.Templater
{
    public class MainViewConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("values");
            }

            string rtn = string.Empty;
            // Each conversion scans all of _InitLoginDatabaseObjects.Menus, so results depend on
            // the menus having been loaded first.
            var menu =
                DatabaseObject_Menu.getOneMenu(
                    _InitLoginDatabaseObjects.Menus.Values.Where(w => w.MainView == value.ToString()).ToList());

            switch ((string) parameter)
            {
                case "Name":
                    rtn = menu.Name;
                    break;
            }

            return rtn;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
