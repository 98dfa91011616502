using System;
using System.Globalization;
using Sismologia.Forms.Models;
using Xamarin.Forms;

namespace Sismologia.Forms.Converters
{
    public class TextColorBrushConverter : IValueConverter
    {
        /// <summary>
        /// A Color is passed through, a number is read as a magnitude and given its colour. The
        /// result is a brush for brush targets (an Ellipse's Fill) and a colour otherwise.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Color color;
            if (value is Color c)
                color = c;
            else if (value is IConvertible && !(value is string) && value != null)
                color = Temblor.ColorPorMagnitud(System.Convert.ToDouble(value, CultureInfo.InvariantCulture));
            else
                color = Color.Default;

            return typeof(Brush).IsAssignableFrom(targetType) ? new SolidColorBrush(color) : (object)color;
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
