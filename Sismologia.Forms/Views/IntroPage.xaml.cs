/*
 * Code-behind for a XAML page whose markup is compiled at build time.
 */
using Prism.Mvvm;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Ioc;

namespace Sismologia.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntroPage : ContentPage
    {
        public IntroPage()
        {
            // Loads the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
