/*
 * A Xamarin.Forms page with build-time compiled XAML and no added logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sismologia.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BlankPage : ContentPage
    {
        public BlankPage()
        {
            // Builds the XAML-declared content before the page is shown.
            InitializeComponent();
        }
    }
}
