using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Sismologia.Forms.Models;
using Sismologia.Forms.Resources;
using Sismologia.Forms.Styles;
using Sismologia.Forms.ViewModels;
using PanCardView;
using Sharpnado.TaskLoaderView;
using Sismologia.Forms.Controls;
using Sismologia.Forms.Converters;
using Lottie.Forms;

namespace Sismologia.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            // Builds the XAML card template; with XamlCompilation.Compile, binding and resource
            // errors surface at build time rather than on first display.
            InitializeComponent ();
        }
    }
}
