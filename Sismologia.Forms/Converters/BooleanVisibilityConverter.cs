/*
 * Turns a bound value into the bool that a view's visibility binding expects.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Sismologia.Forms.Converters
{
    public class BooleanVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Visible for true, a non-zero number or a non-empty text; null is hidden. The parameter
        /// "reverse" inverts the result.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool visible;
            switch (value)
            {
                case null:
                    visible = false;
                    break;
                case bool b:
                    visible = b;
                    break;
                // Strings implement IConvertible, so this case must come before the numeric one,
                // where a non-numeric text would fail to convert.
                case string s:
                    visible = !string.IsNullOrEmpty(s);
                    break;
                // Other convertible values, enums included, are compared as doubles: 0 or 0.0
                // hides, 2 shows.
                case IConvertible n:
                    visible = System.Convert.ToDouble(n, CultureInfo.InvariantCulture) != 0;
                    break;
                // Any other object, such as a model instance, is shown.
                default:
                    visible = true;
                    break;
            }

            // Only the exact, case-sensitive string "reverse" inverts the result; any other
            // parameter is ignored.
            return "reverse".Equals(parameter) ? !visible : visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
