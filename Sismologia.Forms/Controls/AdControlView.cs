using Xamarin.Forms;

namespace Sismologia.Forms.Controls
{
    public enum AdSize
    {
        MEDIUM_RECTANGLE,
        BANNER,
        FULL_BANNER,
        LARGE_BANNER,
        SMART_BANNER,
        Adaptative,
        LargeBanner = LARGE_BANNER
    }

    /// <summary>
    /// A banner ad; each platform head renders it with its ad SDK.
    /// </summary>
    public class AdControlView : View
    {
        public static readonly BindableProperty AdSizeProperty =
            BindableProperty.Create(nameof(AdSize), typeof(AdSize), typeof(AdControlView), AdSize.Adaptative);

        public AdSize AdSize
        {
            get => (AdSize)GetValue(AdSizeProperty);
            set => SetValue(AdSizeProperty, value);
        }
    }
}
