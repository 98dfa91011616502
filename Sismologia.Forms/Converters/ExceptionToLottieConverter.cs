using System;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Sismologia.Forms.Converters
{
    public class ExceptionToLottieConverter : IValueConverter
    {
        /// <summary>
        /// Names the animation shown beside the error: one for network failures, one for any
        /// other error, none without an exception.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case null:
                    return null;
                case HttpRequestException _:
                case TaskCanceledException _:
                    return "sin_conexion.json";
                default:
                    return "error.json";
            }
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
