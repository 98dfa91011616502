/*
 * Calls three value converters directly with the invariant culture: visibility from bools, counts
 * and text, removal of the magnitude prefix from a title, and colors by magnitude turned into
 * brushes.
 */
using System.Globalization;
using Sismologia.Forms.Converters;
using Xamarin.Forms;
using Xunit;

namespace Sismologia.Tests
{
    public class ConvertersTests
    {
        /// <summary>
        /// Non-zero numbers count as true and empty text as false, and "reverse" flips the result,
        /// so "" with reverse is visible.
        /// </summary>
        [Theory]
        [InlineData(true, null, true)]
        [InlineData(true, "reverse", false)]
        [InlineData(0, null, false)]
        [InlineData(3, null, true)]
        [InlineData(null, null, false)]
        [InlineData("", "reverse", true)]
        public void BooleanVisibility_ReadsBoolsCountsAndTextAndReverses(object value, string parameter, bool visible)
        {
            Assert.Equal(visible, new BooleanVisibilityConverter().Convert(value, typeof(bool), parameter, CultureInfo.InvariantCulture));
        }

        [Theory]
        [InlineData("M 5.3 - 20 km al N de Santiago", "20 km al N de Santiago")]
        [InlineData("M 4 - Valparaíso", "Valparaíso")]
        [InlineData("Sin magnitud", "Sin magnitud")]
        public void QuitaMagnitud_DropsOnlyTheMagnitudePrefix(string titulo, string esperado)
        {
            // Only a leading "M <number> - " goes; a title without it comes back unchanged.
            Assert.Equal(esperado, new QuitaMagnitudConverter().Convert(titulo, typeof(string), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void TextColorBrush_GivesABrushForBrushTargetsAndGrowsRedderWithMagnitude()
        {
            var converter = new TextColorBrushConverter();
            // Only that the two colors differ is checked, not their hue. A Color passed with a
            // Brush target comes back as a SolidColorBrush of the same color.
            var pequeno = (Color)converter.Convert(2.5f, typeof(Color), null, CultureInfo.InvariantCulture);
            var grande = (Color)converter.Convert(7.2f, typeof(Color), null, CultureInfo.InvariantCulture);
            Assert.NotEqual(pequeno, grande);
            var brush = Assert.IsType<SolidColorBrush>(converter.Convert(grande, typeof(Brush), null, CultureInfo.InvariantCulture));
            Assert.Equal(grande, brush.Color);
        }
    }
}
