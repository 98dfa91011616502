namespace Sismologia.Forms.Views
{
    using Prism.Navigation;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using AppCenterAnalytics = Microsoft.AppCenter.Analytics.Analytics;

    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class DetalleTemblor : TabbedPage
    {
        public DetalleTemblor(INavigationService navigationServce)
        {
            InitializeComponent();
            AppCenterAnalytics.TrackEvent($"Entró al View: {GetType().Name}");

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Unlike the constructor event, this fires on every appearance and adds Title; a null
            // Title interpolates as empty text.
            AppCenterAnalytics.TrackEvent($"Entró al View: {GetType().Name} y el temblor {Title} ");
        }
    }
}
