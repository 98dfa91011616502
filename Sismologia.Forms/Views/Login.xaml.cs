/*
 * Code-behind for the login page, whose XAML is compiled at build time.
 */
using Sismologia.Forms.ViewModels;
using Xamarin.Forms.Xaml;

namespace Sismologia.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login
    {
        public Login()
        {
            // Creates the page's XAML-declared controls, so it must run before they're used.
            InitializeComponent();
        }
    }
}
