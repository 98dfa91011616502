using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sismologia.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Code-behind only loads XAML; tab/card syncing is done by bindings.
        /// </summary>
        public MainPage()
        {
            // Builds the carousel and tab bindings declared in MainPage.xaml.
            InitializeComponent();
        }
    }
}
