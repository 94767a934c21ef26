/*
 * Turns a Duser ID bound in values[0] into a Duser field chosen by the parameter. Only "Dusername"
 * is handled; any other parameter gives an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Infrastructure;
using Model.DatabaseObjects;

namespace Model.Templater
{
    public class DuserConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            string rtn = string.Empty;

            DatabaseObject_Duser duser = new DatabaseObject_Duser();
            try
            {
                // If the value is not an integer or load throws, the record with ID 0 is loaded
                // instead, so the converter yields that record's name rather than failing.
                duser.load(int.Parse(values[0].ToString()), null);
            }
            catch
            {
                duser = new DatabaseObject_Duser();
                duser.load(0, null);
            }

            switch ((string) parameter)
            {
                case "Dusername":
                    rtn = duser.Dusername;
                    break;
            }

            return rtn;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
