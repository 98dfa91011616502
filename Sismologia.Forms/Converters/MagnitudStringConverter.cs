/*
 * XAML value converter that shows a magnitude with exactly one decimal place; it accepts float,
 * double and int, and anything else, null included, shows as an empty string.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Sismologia.Forms.Converters
{
    public class MagnitudStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is float f)
                return f.ToString("F1");
            if (value is double d)
                return d.ToString("F1");
            // Ints also get one decimal, so 5 shows as "5.0".
            if (value is int i)
                return i.ToString("F1");
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
