using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Sismologia.Forms.Converters
{
    public class QuitaMagnitudConverter : IValueConverter
    {
        private static readonly Regex PrefijoMagnitud = new Regex(@"^\s*M\s*[0-9]+([.,][0-9]+)?\s*-\s*");

        /// <summary>
        /// Removes the "M 5.3 - " prefix that titles carry, since the row shows the magnitude
        /// apart: "M 5.3 - 20 km al N de X" gives "20 km al N de X".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string titulo ? PrefijoMagnitud.Replace(titulo, string.Empty) : string.Empty;
        }

        /// <summary>
        /// One-way binding only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
