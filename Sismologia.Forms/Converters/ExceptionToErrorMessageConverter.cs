using System;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using Sismologia.Forms.Interfaces;
using Sismologia.Forms.Resources;
using Xamarin.Forms;

namespace Sismologia.Forms.Converters
{
    public class ExceptionToErrorMessageConverter : IValueConverter
    {
        /// <summary>
        /// Gives the text shown when a list fails to load: a connection message for network
        /// failures and time-outs, the message of a location failure, and a general error
        /// otherwise. No exception gives no text.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case null:
                    return null;
                case HttpRequestException _:
                case TaskCanceledException _:
                    return AppResources.ErrorConexion;
                case NativeLocationServicesException ex:
                    return ex.Message;
                default:
                    return AppResources.Error;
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
