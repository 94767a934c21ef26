/*
 * Decides whether a bound control is enabled or read-only from the current login's menu
 * permissions. The parameter holds three '|'-separated parts: a type name, a column name and the
 * target property. The column's display name picks the menu, and the bound value is checked
 * against it.
 */
namespace Model.Templater {
    using Model.DatabaseObjects;
    using System;
    using System.Linq;
    using System.Windows.Data;
    using Infrastructure;
    public class EnabledOrReadOnlyConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (value == null) {
                throw new ArgumentNullException("values");
                }
            if (parameter == null) {
                throw new ArgumentNullException("parameter");
                }
            // At least three segments are required; fewer throw IndexOutOfRangeException when p[1]
            // or p[2] is read.
            var p = ((string)parameter).Split('|');
            var _type = Type.GetType(p[0]);
            var _columnvalue = int.Parse(value.ToString());
            var menuName = DatabaseObject.GetCnColumnName(_type, p[1]).ToString();

            var hasPermission = false;
            var menu = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.Name == menuName).ToList());
            // If no saved menu matches, permission stays false.
            if (menu.isSaved()) {
                hasPermission = FormProcessor.ValidateDuserRoleForItem(_columnvalue, menu);
                }
            var readOnly = !hasPermission;
            // Only the exact text "IsEnabled" returns the permission itself. Any other third
            // segment returns its inverse, so a denied check gives false for IsEnabled and true
            // otherwise.
            return p[2] == "IsEnabled" ? hasPermission : readOnly;
            }

        public object ConvertBack(object value, Type targetType, object parameter,
                                     System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
            }
        }
    }
