/*
 * Shows the store price of the ad-removing subscription once the page is navigated to. It offers
 * commands to buy or restore that subscription and to open the terms of use and privacy policy in
 * the browser. Both buying and restoring end by asking the ads service to recheck ad visibility,
 * then report the outcome in an alert.
 */
using System.Windows.Input;
using Prism.Navigation;
using Prism.Services;
using Sismologia.Forms.Interfaces;
using Sismologia.Forms.Models;
using Sismologia.Forms.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Sismologia.Forms.ViewModels
{
    /// <summary>
    /// The subscription that removes ads: its price from the store, buying and restoring it.
    /// </summary>
    public class SuscripcionPageViewModel : ViewModelBase
    {
        private readonly IInAppBillingHelper _billing;
        private readonly IAdsService _adsService;
        private string _valorSuscripcion;

        public SuscripcionPageViewModel(IInAppBillingHelper billing,
            IAdsService adsService,
            INavigationService navigationService,
            IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
        {
            _billing = billing;
            _adsService = adsService;
        }

        /// <summary>
        /// Empty while unknown or when the store does not answer.
        /// </summary>
        public string ValorSuscripcion
        {
            get => _valorSuscripcion;
            set => SetProperty(ref _valorSuscripcion, value);
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // OnNavigatedTo is async void, so the caller cannot await the price request. The
            // binding updates only when the store answers.
            ValorSuscripcion = await _billing.ObtenerValorSuscripcion();
        }

        private ICommand _quitarPublicidadCommand;
        /// <summary>
        /// The command is created on first read and cached, so every binding gets the same
        /// instance.
        /// </summary>
        public ICommand QuitarPublicidadCommand => _quitarPublicidadCommand ?? (_quitarPublicidadCommand = new Command(async () =>
        {
            // A false result from the purchase skips both the recheck and the alert, so the user
            // sees nothing.
            if (await _billing.Comprar(PurchaseType.RemoveAds))
            {
                await _adsService.CheckAdsVisible();
                await PageDialogService.DisplayAlertAsync(AppResources.TitleMessage, AppResources.SuscripcionActiva, "Ok");
            }
        }));

        /// <summary>
        /// Asks the store again for earlier purchases; the ads follow what it reports.
        /// </summary>
        private ICommand _restaurarComprasCommand;
        public ICommand RestaurarComprasCommand => _restaurarComprasCommand ?? (_restaurarComprasCommand = new Command(async () =>
        {
            // The alert is chosen only after the recheck: ads that are still visible mean no
            // purchase was found.
            await _adsService.CheckAdsVisible();
            await PageDialogService.DisplayAlertAsync(AppResources.TitleMessage,
                _adsService.AdsVisible ? AppResources.SinCompras : AppResources.SuscripcionActiva, "Ok");
        }));

        private ICommand _terminosDeUsoCommand;
        public ICommand TerminosDeUsoCommand => _terminosDeUsoCommand ?? (_terminosDeUsoCommand = new Command(async () =>
            await Browser.OpenAsync(Constants.TermsOfUseUrl)));

        private ICommand _politicaPrivacidadCommand;
        public ICommand PoliticaPrivacidadCommand => _politicaPrivacidadCommand ?? (_politicaPrivacidadCommand = new Command(async () =>
            await Browser.OpenAsync(Constants.PrivacyPolicyUrl)));
    }
}
