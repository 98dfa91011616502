/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time; it adds no behavior.
 */
namespace Sismologia.Forms.Views
{
    using Prism.Navigation;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using AppCenterAnalytics = Microsoft.AppCenter.Analytics.Analytics;
    using Sismologia.Forms.Resources;


    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Filtros : ContentPage
    {
        public Filtros()
        {
            // Builds the page's controls from its XAML markup.
            InitializeComponent();
        }
    }
}
