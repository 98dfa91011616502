using Xamarin.Forms;

namespace Sismologia.Forms.Views
{
    /// <summary>
    /// The navigation page that holds the main page and the pages opened from it.
    /// </summary>
    public class MyNavigationPage : NavigationPage
    {
        public MyNavigationPage()
        {
            BarTextColor = Color.White;
            this.SetAppThemeColor(BarBackgroundColorProperty, Color.FromHex("#FF7211"), Color.FromHex("#121212"));
        }
    }
}
