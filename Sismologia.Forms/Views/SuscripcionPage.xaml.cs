/*
 * Code-behind for a Xamarin.Forms content page whose XAML layout is compiled at build time.
 */
namespace Sismologia.Forms.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SuscripcionPage : ContentPage
    {
        public SuscripcionPage()
        {
            // Builds the XAML-defined content; named elements stay null until this call runs.
            this.InitializeComponent();
        }
    }
}
