/*
 * Turns a menu id into the text for a menu item's header, its shortcut hint or its name, using the
 * menus cached at login. The parameter chooses which text to return, and any unmatched parameter
 * yields an empty string.
 */
namespace Model.Templater {
    using Infrastructure;
    using Model.DatabaseObjects;
    using System;
    using System.Linq;
    using System.Windows.Data;
    public class MenuItemKeyConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (value == null) {
                throw new ArgumentNullException("values");
                }
            var _datastring = "";
            // The bound value must be an integer in text form; its string is parsed and compared
            // with each menu's GetId.
            var o = DatabaseObject_Menu.getOneMenu(_InitLoginDatabaseObjects.Menus.Values.Where(w => w.GetId == int.Parse(value.ToString())).ToList());
            switch (parameter) {
                case "Header":
                    // A header gets an access-key suffix only when both the key and the modifiers
                    // are present. For example, a menu named File with key "F" becomes "File(_F)";
                    // WPF treats the underscore as the access-key marker.
                    if (!StringHelper.IsNullOrWhiteSpace(o.Chrs) && !StringHelper.IsNullOrWhiteSpace(o.ModifierKeys)) {
                        _datastring = o.Name + "(_" + o.Chrs + ")";

                        }
                    else {
                        _datastring = o.Name;
                        }
                    break;
                case "InputGestureText":
                    // For example, modifiers "Ctrl" and key "S" give "Ctrl+S"; if either is blank
                    // the hint stays "".
                    if (!StringHelper.IsNullOrWhiteSpace(o.Chrs) && !StringHelper.IsNullOrWhiteSpace(o.ModifierKeys)) {
                        _datastring = o.ModifierKeys + "+" + o.Chrs;
                        }
                    break;
                case "Name":
                    _datastring = o.Name;
                    break;
                }
            return _datastring;
            }

        public object ConvertBack(object value, Type targetType, object parameter,
                                     System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
            }
        }
    }
