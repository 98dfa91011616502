/*
 * Keeps four quake lists (nearby, Chile, USGS, Mexico), each a TembloresModel built from the same
 * injected services, and exposes them through ListaFuentes for tab binding. On navigation it
 * registers for push, updates the push token, checks ad visibility and then reloads every list;
 * OnResume and RefrescarCommand reach the same Refrescar. The other commands open detail, map,
 * preferences and subscription pages. When detail navigation fails, only container resolution
 * errors are logged.
 */
using Prism.AppModel;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Sismologia.Forms.Interfaces;
using Sismologia.Forms.Models;
using Sismologia.Forms.Resources;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Sismologia.Forms.ViewModels
{
    /// <summary>
    /// Lists quakes from four sources and refreshes them on navigation and on resume.
    /// </summary>
    public class MainPageViewModel : ViewModelBase, IApplicationLifecycleAware
    {
        private readonly IPushService _pushService;
        private readonly ILogger _logger;
        private readonly IPushTokenUpdater _pushTokenUpdater;
        private readonly IReviewService _reviewService;

        /// <summary>
        /// Public names of the sources. The constructor does not use them: each model gets its own
        /// key and title as arguments.
        /// </summary>
        public const string FuenteCercanos = "Cercanos";
        public const string FuenteChile = "Centro Sismológico Nacional - Universidad de Chile";
        public const string FuenteUSGS = "US Geological Survey";
        public const string FuenteMexico = "Servicio Sismológico Nacional - UNAM";
        public const string FuenteTodos = "Todos";

        public IAdsService AdsService { get; }

        public MainPageViewModel(ILocationService locationService,
            IPreferenciasService preferenciasService,
            ITembloresService temblores,
            IPushService push,
            INavigationService navigationService,
            IAdsService adsService,
            IPushTokenUpdater pushTokenUpdater,
            ILogger logger,
            IReviewService reviewService) : base(navigationService)
        {
            Title = "Sismologia";
            // A null source name marks the nearby list, which depends on the location service
            // instead of one agency.
            CercanosModel = new TembloresModel(this, null, AppResources.Nearby
                , adsService, preferenciasService, temblores, locationService, "cerca.png");
            // The second argument is the source key and the third is the shown title. USGS takes a
            // literal title, while the others come from AppResources.
            ChileModel = new TembloresModel(this, "Chile", AppResources.Chile
                , adsService, preferenciasService, temblores, locationService, "chile.png");
            USGSModel = new TembloresModel(this, "USGS", "USGS"
                , adsService, preferenciasService, temblores, locationService, "usgs.png");
            MexicoModel = new TembloresModel(this, "Mexico", AppResources.Mexico
                , adsService, preferenciasService, temblores, locationService, "mexico.png");
            this._pushService = push;
            _logger = logger;
            _pushTokenUpdater = pushTokenUpdater;
            _reviewService = reviewService;

            // Exposed read-only, and awaited in OnNavigatedTo before any list is loaded.
            AdsService = adsService;
            // Order here is the tab order; FuenteSeleccionadaIndex 0 selects the nearby list.
            ListaFuentes.Add(CercanosModel);
            ListaFuentes.Add(ChileModel);
            ListaFuentes.Add(USGSModel);
            ListaFuentes.Add(MexicoModel);

            FuenteSeleccionadaIndex = 0;
        }

        /// <summary>
        /// A plain auto property, so assigning a new collection raises no change notice. Bound
        /// views only follow Add and Remove on this instance.
        /// </summary>
        public ObservableCollection<TembloresModel> ListaFuentes { get; set; } = new ObservableCollection<TembloresModel>();

        private Temblor _temblorSeleccionado;
        /// <summary>
        /// Bound to the tapped item. MostrarTemblor sets it back to null after each navigation
        /// attempt.
        /// </summary>
        public Temblor TemblorSeleccionado
        {
            get { return _temblorSeleccionado; }
            set { SetProperty(ref _temblorSeleccionado, value); }
        }

        /// <summary>
        /// Prism calls this on every arrival, including a return from a pushed page, so each return
        /// also reloads the lists that are idle.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            _logger.Trace("Registrar Canal Push");

            // Push registration and token update run off the UI thread and are awaited before ads
            // and refresh, so the lists load only after they finish.
            await Task.Run(async () =>
            {
                await _pushService.RegisterForPushNotifications();
                await ActualizaToken();
            });

            // Awaited so that Refrescar starts only after the ad check has finished.
            await AdsService.CheckAdsVisible();
            Refrescar();
        }

        #region Comandos

        /// <summary>
        /// Created once and cached. It only calls Refrescar, so a manual refresh follows the same
        /// per-list skip rule.
        /// </summary>
        public ICommand RefrescarCommand => _refrescarCommand
            ?? (_refrescarCommand = new Command(() =>
            {
                Refrescar();
            }));

        private ICommand _refrescarCommand;


        /// <summary>
        /// Each list is skipped while its own refresh is running, so a second trigger neither
        /// clears items mid-load nor starts a parallel load.
        /// </summary>
        public void Refrescar()
        {
            // The lists are checked in the order nearby, USGS, Chile, Mexico, which is not the tab
            // order. Execute is not awaited, so the loads that start run at the same time.
            if (!CercanosModel.RefrescarCommand.IsExecuting)
            {
                // Clearing before Execute empties the list at once, so old items are not shown
                // while the load runs.
                CercanosModel.Items.Clear();
                // Passing false goes to each model's command; what it means is decided there.
                CercanosModel.RefrescarCommand.Execute(false);
            }

            // Example: if OnResume fires while the Chile load from OnNavigatedTo is still running,
            // Chile is skipped and the other three are cleared and reloaded.
            if (!USGSModel.RefrescarCommand.IsExecuting)
            {
                USGSModel.Items.Clear();
                USGSModel.RefrescarCommand.Execute(false);
            }

            if (!ChileModel.RefrescarCommand.IsExecuting)
            {
                ChileModel.Items.Clear();
                ChileModel.RefrescarCommand.Execute(false);
            }

            if (!MexicoModel.RefrescarCommand.IsExecuting)
            {
                MexicoModel.Items.Clear();
                MexicoModel.RefrescarCommand.Execute(false);
            }
        }

        private ICommand _preferenciasCommand;

        /// <summary>
        /// Created once on first read. It navigates without parameters.
        /// </summary>
        public ICommand PreferenciasCommand => _preferenciasCommand
            ?? (_preferenciasCommand = new Command(async () =>
            {
                await NavigationService.NavigateAsync("Preferencias");
            }));

        public ICommand MostrarTemblor
        {
            get
            {

                // A new command is built on every read of this property.
                return new Command<Temblor>(async (temblor) =>
                {

                    // Quakes without an Id are ignored and the selection is left as it is.
                    if (temblor == null || string.IsNullOrEmpty(temblor.Id))
                        return;
                    // The quake is passed under the "temblor" key, the same key MapaViewModel and
                    // LoginViewModel read.
                    var parameters = new NavigationParameters();
                    parameters.Add("temblor", temblor);
                    var resultado = await NavigationService.NavigateAsync("DetalleTemblor", parameters);

                    // A failed navigation is only logged; no alert is shown, and the selection is
                    // still cleared afterwards.
                    if (!resultado.Success)
                    {
                        // A direct resolution failure carries a map of errors, and each entry is
                        // logged as key and value.
                        if (resultado.Exception is Prism.Ioc.ContainerResolutionException crex)
                        {
                            foreach (var e in crex.GetErrors())
                            {
                                _logger.Error("MostrarTemblor: {0}: {1}", e.Key, e.Value);
                            }
                        }
                        if (resultado.Exception is NavigationException)
                        {
                            // Walks the InnerException chain and tests the inner exception at each
                            // level. Example: with NavigationException, then X, then
                            // ContainerResolutionException, it tests X (no match), then the
                            // resolution exception (logged), and stops because that one has no
                            // inner exception.
                            for (var ex = resultado.Exception; ex.InnerException != null; ex = ex.InnerException)
                            {
                                if (ex.InnerException is Prism.Ioc.ContainerResolutionException innerCrex)
                                {
                                    foreach (var e in innerCrex.GetErrors())
                                    {
                                        _logger.Error("MostrarTemblor: {0}: {1}", e.Key, e.Value);
                                    }
                                }
                            }

                        }

                    }

                    // Clearing the selection lets the same quake be tapped again to reopen its
                    // details.
                    TemblorSeleccionado = null;
                });
            }
        }


        #endregion

       
        /// <summary>
        /// Called from the background task in OnNavigatedTo, after push registration has finished.
        /// </summary>
        public async Task ActualizaToken()
        {
            await _pushTokenUpdater.UpdateToken();
        
        }

      
      
        #region Mapa

        /// <summary>
        /// Like MostrarTemblor, this builds a new command on every read. The coordinates are passed
        /// on unchecked.
        /// </summary>
        public ICommand MostrarMapa
        {
            get
            {

                // The tapped coordinates reach the map page under the "latlng" key.
                return new Command<LatLng>(async (ll) =>
                {

                    var parameters = new NavigationParameters();
                    parameters.Add("latlng", ll);
                    await NavigationService.NavigateAsync("Mapa", parameters);
                });
            }
        }

        #endregion

        #region PropertyChanged

        /// <summary>
        /// Each source model raises change notices. They are assigned once in the constructor, and
        /// Refrescar reads them directly.
        /// </summary>
        public TembloresModel CercanosModel
        {
            get => _cercanosModel;
            set => SetProperty(ref _cercanosModel, value);
        }

        private TembloresModel _cercanosModel;

        public TembloresModel ChileModel
        {
            get => _chileModel;
            set => SetProperty(ref _chileModel, value);
        }

        private TembloresModel _chileModel;

        public TembloresModel USGSModel
        {
            get => _usgsModel;
            set => SetProperty(ref _usgsModel, value);
        }

        private TembloresModel _usgsModel;

        public TembloresModel MexicoModel
        {
            get => _mexicoModel;
            set => SetProperty(ref _mexicoModel, value);
        }

        private TembloresModel _mexicoModel;


        #endregion

        private ICommand _comprarCommand;

        /// <summary>
        /// Cached after first use. It opens the subscription page without parameters.
        /// </summary>
        public ICommand ComprarCommand => _comprarCommand
            ?? (_comprarCommand = new Command(async () =>
            {

                await NavigationService.NavigateAsync("SuscripcionPage");
            }));


        /// <summary>
        /// Only forwards to the review service; it changes no state here.
        /// </summary>
        public async Task AskForReview()
        {
            await _reviewService.AskForReview();
        }

        /// <summary>
        /// Coming back from the background reloads every list that is not already loading.
        /// </summary>
        public void OnResume()
        {
            Refrescar();
        }

        /// <summary>
        /// Left empty: going to the background saves, cancels and clears nothing.
        /// </summary>
        public void OnSleep()
        {
        }

        /// <summary>
        /// Index into ListaFuentes, valid from 0 to 3 given the four lists added in the
        /// constructor.
        /// </summary>
        public int FuenteSeleccionadaIndex
        {
            get => _fuenteSeleccionadaIndex;
            set => SetProperty(ref _fuenteSeleccionadaIndex, value);
        }

        private int _fuenteSeleccionadaIndex;
    }
}
