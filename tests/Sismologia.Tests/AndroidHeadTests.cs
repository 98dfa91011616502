/*
 * Drives the Android head inside the test process and checks start-up, page registration,
 * navigation, banner sizing, retries after a failed push token, and the generated API client
 * against the server whose log Servidor.Registro holds. One MainActivity is built lazily and
 * shared by every test. Reading the App property is how a test forces that start, after which the
 * Xamarin.Forms App and its Prism container come from Application.Current. Pages and renderers are
 * read from HeadlessPlatform only after MainLoop has gone idle, and element properties are read
 * inside MainLoop.Run.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Azure;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Sismologia.Forms;
using Sismologia.Forms.APIClient;
using Sismologia.Forms.Controls;
using Sismologia.Forms.Droid;
using Sismologia.Forms.Droid.Renderers;
using Sismologia.Forms.Interfaces;
using Sismologia.Forms.Services;
using Sismologia.Forms.ViewModels;
using Sismologia.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using Comentario = Sismologia.Forms.APIClient.Models.Comentario;

namespace Sismologia.Tests
{
    /// <summary>
    /// The Android head in this process, started as Android starts it: MainApplication, then
    /// MainActivity with the launcher Intent, on a phone that has been through the intro.
    /// </summary>
    public class AndroidHeadTests
    {
        /// <summary>
        /// Built on first use and shared by all tests in the class. Telefono.Iniciado gives the
        /// data folder, and SISMOLOGIA_DATA is set before MainApplication exists so start-up sees
        /// it. The order matches Android's: application create, then activity create with the
        /// launcher intent, then resume. WaitUntilIdle lets the queued start-up work finish before
        /// any test reads pages.
        /// </summary>
        private static readonly Lazy<MainActivity> Actividad = new Lazy<MainActivity>(() =>
        {
            Environment.SetEnvironmentVariable("SISMOLOGIA_DATA", Telefono.Iniciado());
            var application = Android.App.Application.Instantiate<MainApplication>();
            application.PerformCreate();
            var activity = new MainActivity();
            activity.PerformCreate(new Intent(Intent.ActionMain));
            activity.PerformResume();
            MainLoop.WaitUntilIdle();
            return activity;
        });

        private static App App
        {
            get
            {
                // Touching Actividad.Value starts the head the first time; without it
                // Application.Current may not be set yet.
                _ = Actividad.Value;
                return (App)Xamarin.Forms.Application.Current;
            }
        }

        private static Page Navegar(string nombre, NavigationParameters parametros = null)
        {
            var navegacion = App.Container.Resolve<INavigationService>();
            // The navigation result must report Success, so a page name Prism doesn't know fails
            // here instead of later.
            Assert.True(MainLoop.Invoke(() => navegacion.NavigateAsync(nombre, parametros)).Success);
            MainLoop.WaitUntilIdle();
            // Pages whose parent is a TabbedPage are tab children and are skipped, so the last
            // remaining visible page is taken as the one just reached.
            return HeadlessPlatform.VisiblePages.Last(p => !(p.Parent is TabbedPage));
        }

        private static AdViewRenderer Banner(Page pagina)
        {
            // The fixed sleep comes before the idle wait, so work scheduled some time after
            // navigation is already queued when WaitUntilIdle runs.
            Thread.Sleep(2500);
            MainLoop.WaitUntilIdle();
            // More than one banner renderer may exist at a time. The one kept is the last whose
            // element has the given page among its ancestors, with the walk done on the main loop.
            return HeadlessPlatform.Renderers.OfType<AdViewRenderer>().Last(r => MainLoop.Run(() => Ancestros(r.Element).Contains(pagina)));
        }

        /// <summary>
        /// Walks up Parent recursively: the element first, then each ancestor up to the root. A
        /// null element gives an empty array, which ends the recursion.
        /// </summary>
        private static Element[] Ancestros(Element e) => e == null ? new Element[0] : new[] { e }.Concat(Ancestros(e.Parent)).ToArray();

        [Fact]
        public void StartUp_ReachesTheMainPage_AndSizesEachBanner()
        {
            var principal = Assert.IsType<MainPage>(HeadlessPlatform.CurrentPage);
            Assert.True(App.IsInitialized);
            var banner = Banner(principal);
            Assert.Equal(58, MainLoop.Run(() => banner.Element.HeightRequest));

            var detalle = Navegar("DetalleTemblor", new NavigationParameters { { "temblorId", "USGS-us1000004" } });
            Assert.IsType<DetalleTemblor>(detalle);
            var grande = Banner(detalle);
            // The detail page switches its banner to AdSize.LARGE_BANNER with a height request of
            // 100, against 58 on the main page.
            Assert.Equal((AdSize.LARGE_BANNER, 100d), MainLoop.Run(() => (grande.Element.AdSize, grande.Element.HeightRequest)));
            // All tests share one navigation stack, so going back leaves the main page on top for
            // the next test.
            MainLoop.Invoke(() => App.Container.Resolve<INavigationService>().GoBackAsync());
        }

        [Fact]
        public void Filtros_IsRegisteredForNavigation_AndListsTheMagnitudes()
        {
            var filtros = Navegar("Filtros");
            var vm = Assert.IsType<FiltrosViewModel>(MainLoop.Run(() => filtros.BindingContext));
            Assert.Equal(new[] { 2, 3, 4, 5, 6, 7 }, vm.Magnitudes);
            MainLoop.Invoke(() => App.Container.Resolve<INavigationService>().GoBackAsync());
        }

        [Fact]
        public void BlankPage_RelaysToItsView_AndIsSkippedOnTheWayBack()
        {
            var antes = HeadlessPlatform.CurrentPage;
            // BlankPage gets the target page name in "vista" plus that page's own parameter.
            // Exactly one DetalleTemblor is then expected, for the quake named in temblorId.
            Navegar("BlankPage", new NavigationParameters { { "vista", "DetalleTemblor" }, { "temblorId", "USGS-us1000003" } });
            // Navegar's idle wait is not enough for the relay, so a further second passes before
            // idling again.
            Thread.Sleep(1000);
            MainLoop.WaitUntilIdle();
            var detalle = Assert.Single(HeadlessPlatform.VisiblePages.OfType<DetalleTemblor>());
            Assert.Equal("M 6.5 - 100 km al E de Isla Lejana", MainLoop.Run(() => detalle.Title));

            // One back press must return to the page seen before navigating, which means BlankPage
            // does not stay in the stack under the detail.
            MainLoop.Run(() => Xamarin.Forms.Application.Current.MainPage.SendBackButtonPressed());
            Thread.Sleep(1000);
            MainLoop.WaitUntilIdle();
            Assert.Same(antes, HeadlessPlatform.CurrentPage);
        }

        [Fact]
        public void PushRegistration_GoesOnAfterAFailedToken()
        {
            // The first GetToken call throws synchronously instead of returning a faulted task,
            // and the second returns "t-reintento". Calling UpdateToken twice checks that the
            // first failure does not block the second registration.
            var push = new PushSinConexion();
            var actualizador = new PushTokenUpdaterService(push, App.Container.Resolve<IPreferenciasService>(), App.Container.Resolve<ILocationService>(),
                App.Container.Resolve<IEventAggregator>(), App.Container.Resolve<SismologiaAPIClient>());
            actualizador.UpdateToken();
            actualizador.UpdateToken();
            // The registration is awaited by polling the server log: up to 50 checks 100 ms apart,
            // about 5 seconds.
            for (var i = 0; i < 50 && !Servidor.Registro.Any(l => l.Contains("token=t-reintento")); i++)
                Thread.Sleep(100);
            Assert.Contains(Servidor.Registro, l => l.Contains("suscripciones/register") && l.Contains("token=t-reintento"));
        }

        private class PushSinConexion : IPushService
        {
            public int Llamadas;
            public Task<string> GetToken() => ++Llamadas == 1 ? throw new InvalidOperationException("sin conexión") : Task.FromResult("t-reintento");
            public int GetPlatformId() => 9;
            public Task RegisterForPushNotifications() => Task.CompletedTask;
        }

        [Fact]
        public async Task ApiClient_FromTheApp_CallsEveryOperationOfTheServer()
        {
            // Uses the client registered in the app's container, so it calls the same server the
            // head was started with.
            var api = App.Container.Resolve<SismologiaAPIClient>();

            var detalle = (await api.DetalleAsync("USGS-us1000001")).Value;
            Assert.Equal((5.8, -33.40), (detalle.Magnitud, detalle.Latitud));
            Assert.Contains(detalle.Comentarios, c => c.UserName == "Ana Prueba");
            // The synchronous Detail call returns the comments alone and must list as many as the
            // detail embeds.
            Assert.Equal(detalle.Comentarios.Count, api.Detail("USGS-us1000001").Value.Count);

            var nuevo = (await api.NewAsync(new Comentario { TemblorId = "USGS-us1000004", SuscripcionId = "s-api", ComentarioLoSenti = false })).Value;
            Assert.False(string.IsNullOrEmpty(nuevo.Id));
            Assert.Contains((await api.DetailAsync("USGS-us1000004")).Value, c => c.Id == nuevo.Id);
            // A comment without SuscripcionId is refused with status 400, which surfaces as
            // RequestFailedException.
            var rechazo = await Assert.ThrowsAsync<RequestFailedException>(() => api.NewAsync(new Comentario { TemblorId = "USGS-us1000004" }));
            Assert.Equal(400, rechazo.Status);

            var suscripcion = (await api.RegisterAsync(plataforma: 9, token: "t", distancia: 300, minGrados: 4)).Value;
            // Updating by id with only distancia changes the distance to 100 and keeps minGrados
            // at 4 from the first registration.
            var otra = api.Register(suscripcion.Id, distancia: 100).Value;
            Assert.Equal((suscripcion.Id, 100, 4.0), (otra.Id, otra.Distancia, otra.MinGrados));

            Assert.Equal("USGS-us1000001", Assert.Single((await api.LastcountAsync()).Value).Id);
            // With minimum magnitude 3 and pages of two, the first page is us1000001 and
            // us1000003. The page before the first item's Updated time is us1000003 and us1000004.
            // Skipping two leaves only us1000004.
            var ultimos = (await api.UltimosAsync("USGS", 3)).Value;
            Assert.Equal(new[] { "USGS-us1000001", "USGS-us1000003" }, ultimos.Select(t => t.Id));
            Assert.Equal(new[] { "USGS-us1000003", "USGS-us1000004" }, api.UltimosAntesDe("USGS", ultimos[0].Updated.Value, 3).Value.Select(t => t.Id));
            Assert.Equal(new[] { "USGS-us1000004" }, api.Ultimos("USGS", 3, skip: 2).Value.Select(t => t.Id));
            // Within 100 km of the point, one USGS quake and one Chile quake come back. Asking
            // before the second one's Updated time gives only us1000002.
            var cerca = (await api.CercanosAsync(100, -33.45, -70.66)).Value;
            Assert.Equal(new[] { "USGS-us1000001", "SCL--sismicidad-informes-2026-12-500001.html" }, cerca.Select(t => t.Id));
            Assert.Equal(new[] { "USGS-us1000002" }, (await api.CercanosAntesDeAsync(100, -33.45, -70.66, cerca[1].Updated)).Value.Select(t => t.Id));

            // LoginAsync answers 401, and an unknown id answers 404 through the synchronous call
            // too.
            Assert.Equal(401, (await Assert.ThrowsAsync<RequestFailedException>(() => api.LoginAsync("Google"))).Status);
            Assert.Equal(404, Assert.Throws<RequestFailedException>(() => api.Detalle("no-existe")).Status);
        }
    }
}
