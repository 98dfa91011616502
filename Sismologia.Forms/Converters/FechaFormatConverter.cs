/*
 * XAML value converter that shows a UTC DateTime as local time in the short date and short time
 * pattern ("g"); any other value, including null, becomes an empty string.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Sismologia.Forms.Converters
{
    public class FechaFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime fecha)
                return TimeZoneInfo.ConvertTimeFromUtc(fecha, TimeZoneInfo.Local).ToString("g");

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
