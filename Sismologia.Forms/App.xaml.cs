/*
 * Starts the Prism application. RegisterTypes fills the container before OnInitialized runs, so
 * OnInitialized can resolve the preferences service to pick the theme. OnInitialized subscribes to
 * two MessagingCenter messages: one carries a quake id, the other JSON with an id and an answer.
 * Both end in VerTemblor, which builds the navigation parameters and pushes the detail page over a
 * rebuilt main page. A message stored in PendingEvent before the first navigation finishes is
 * re-sent afterwards through the same subscriptions. OnResume broadcasts a refresh message to any
 * listeners.
 */
using System;
using Azure.Core;
using Azure.Core.Pipeline;
using Newtonsoft.Json;
using Prism;
using Prism.Ioc;
using Prism.Navigation;
using Sismologia.Forms.APIClient;
using Sismologia.Forms.Interfaces;
using Sismologia.Forms.Messages;
using Sismologia.Forms.Services;
using Sismologia.Forms.ViewModels;
using Sismologia.Forms.Views;
using Sismologia.Shared.Interfaces;
using Sismologia.Shared.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace Sismologia.Forms
{
    /// <summary>
    /// The app: registers the services and pages, opens the intro on the first start and the
    /// main page later, and opens a quake's detail when a notification asks for it.
    /// </summary>
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Set once the first page is shown. A notification that arrives before that is kept in
        /// PendingEvent/PendingEventParameter and handled then.
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Name of the message to re-send once startup finishes; only "VerTemblor" and
        /// "VerTemblorJson" have subscribers here, and null means nothing is waiting.
        /// </summary>
        public string PendingEvent { get; set; }

        /// <summary>
        /// Argument sent with PendingEvent: a quake id for "VerTemblor" or the JSON text for
        /// "VerTemblorJson".
        /// </summary>
        public string PendingEventParameter { get; set; }

        public App(IPlatformInitializer initializer) : base(initializer)
        {
        }

        protected override async void OnInitialized()
        {
            InitializeComponent();
            UserAppTheme = (OSAppTheme)Container.Resolve<IPreferenciasService>().ObtieneTemaSeleccionado();

            // Subscribing before navigation ensures the replayed pending message at the end of
            // this method finds a handler.
            MessagingCenter.Subscribe<App, string>(this, "VerTemblor", async (app, temblorId) =>
                await VerTemblor(temblorId, null));
            MessagingCenter.Subscribe<App, string>(this, "VerTemblorJson", async (app, json) =>
            {
                // The JSON's tid is the quake id and losenti is the answer handed on to
                // VerTemblor.
                var ver = JsonConvert.DeserializeObject<VerTemblorJson>(json);
                await VerTemblor(ver.tid, ver.losenti);
            });

            // Track must run before IsFirstLaunchEver is read on the next line.
            VersionTracking.Track();
            // An absolute URI replaces the whole navigation stack, so the intro or the main page
            // becomes the root.
            await NavigationService.NavigateAsync(VersionTracking.IsFirstLaunchEver ? "/IntroPage" : "/MyNavigationPage/MainPage");
            IsInitialized = true;

            if (PendingEvent != null)
            {
                // The message is copied and PendingEvent cleared before sending, so the handler
                // does not see it as still pending.
                var evento = PendingEvent;
                PendingEvent = null;
                MessagingCenter.Send(this, evento, PendingEventParameter);
            }
        }

        /// <summary>
        /// Opens the quake's detail above the main page; "losenti" is passed only when the
        /// notification's action answered it.
        /// </summary>
        private async System.Threading.Tasks.Task VerTemblor(string temblorId, bool? losenti)
        {
            // A null or empty id gives nothing to open, so no navigation happens.
            if (string.IsNullOrEmpty(temblorId))
                return;
            var parameters = new NavigationParameters { { "temblorId", temblorId } };
            if (losenti.HasValue)
                parameters.Add("losenti", losenti.Value);
            // The absolute path rebuilds the stack, so going back from the detail lands on the
            // main page.
            await NavigationService.NavigateAsync("/MyNavigationPage/MainPage/DetalleTemblor", parameters);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Sent on every return to the foreground so subscribed pages can reload.
            MessagingCenter.Send(this, "Refrescar");
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            var options = new SismologiaAPIClientOptions();
            // Built once with default client options; the base address comes from
            // Constants.ApiUrl, which SISMOLOGIA_URL can redirect.
            containerRegistry.RegisterInstance(new SismologiaAPIClient(new ClientDiagnostics(options), HttpPipelineBuilder.Build(options), new Uri(Constants.ApiUrl)));

            // Each interface below resolves to one shared instance for the life of the app.
            containerRegistry.RegisterSingleton<ILogger, Logger>();
            containerRegistry.RegisterSingleton<IPersistenciaService, PersistenciaService>();
            containerRegistry.RegisterSingleton<IPreferenciasService, PreferenciasService>();
            containerRegistry.RegisterSingleton<IFetchEarthquakes, FetchEarthquakesService>();
            containerRegistry.RegisterSingleton<ITembloresService, TembloresService>();
            containerRegistry.RegisterSingleton<ILoginService, LoginService>();
            containerRegistry.RegisterSingleton<IMobileService, MobileService>();
            containerRegistry.RegisterSingleton<IComentariosService, ComentariosService>();
            containerRegistry.RegisterSingleton<IPushTokenUpdater, PushTokenUpdaterService>();
            containerRegistry.RegisterSingleton<IInAppBillingHelper, InAppBillingHelper>();
            containerRegistry.RegisterSingleton<IAdsService, AdsService>();
            containerRegistry.RegisterSingleton<IResourceService, ResourceService>();
            containerRegistry.RegisterSingleton<IShareService, ShareService>();

            // Pages are registered under their class names, which are the segments used in the
            // navigation URIs above.
            containerRegistry.RegisterForNavigation<MyNavigationPage>();
            containerRegistry.RegisterForNavigation<IntroPage>();
            containerRegistry.RegisterForNavigation<MainPage>();
            containerRegistry.RegisterForNavigation<DetalleTemblor>();
            containerRegistry.RegisterForNavigation<Mapa>();
            containerRegistry.RegisterForNavigation<Login>();
            containerRegistry.RegisterForNavigation<Comentar>();
            containerRegistry.RegisterForNavigation<Preferencias>();
            containerRegistry.RegisterForNavigation<Filtros>();
            containerRegistry.RegisterForNavigation<SuscripcionPage>();
            containerRegistry.RegisterForNavigation<AboutPage>();
            containerRegistry.RegisterForNavigation<BlankPage>();
        }

        /// <summary>
        /// Empty subclass so that the abstract ClientOptions can be instantiated with its defaults.
        /// </summary>
        private class SismologiaAPIClientOptions : ClientOptions
        {
        }
    }
}
