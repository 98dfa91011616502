/*
 * Runs the whole app as a user would through Telefono.Usar. It takes a data folder, optional
 * environment settings and typed commands, and returns the text the app printed. Checks look at
 * the text after a given command with Tras, so each one is tied to the step that caused it.
 * Telefono.Iniciado gives a folder already past the intro and Servidor.NuevaCarpeta a fresh one.
 * Calling Usar again on the same folder is how a test checks what survives a restart, such as
 * preferences.json. Server-side effects are checked in Servidor.Registro.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Sismologia.Tests
{
    /// <summary>
    /// The app, used from the start program as a person would, against the server stand-in
    /// with the tests' quakes (tests/data/quakes.json, pages of two).
    /// </summary>
    public class AppTests
    {
        [Fact]
        public void Start_ShowsTheIntroOnce_RegistersForPush_ThenOpensTheMainPage()
        {
            var datos = Servidor.NuevaCarpeta();
            // Four swipes pass the intro screens before tapping comenzar, and the location
            // permission is requested during this first run.
            var primera = Telefono.Usar(datos, "swipe", "swipe", "swipe", "swipe", "tap comenzar");
            Assert.StartsWith("== IntroPage ==", primera.Trim());
            Assert.Contains("LocationWhenInUse requested: Granted", primera);
            Assert.Contains("== MainPage: Sismología ==", primera.Tras("tap comenzar"));
            // The push registration saved SuscripcionId into preferences.json, which the
            // Preferences class writes as one JSON property per key.
            Assert.Contains("\"SuscripcionId\"", File.ReadAllText(Path.Combine(datos, "preferences.json")));

            // A second run on the same folder skips the intro and opens on the Cercanos tab,
            // marked with asterisks.
            var segunda = Telefono.Usar(datos);
            Assert.DoesNotContain("IntroPage", segunda);
            Assert.Contains("Pestañas: [*Cercanos*] [Chile] [USGS] [México]", segunda);
        }

        [Fact]
        public void MainPage_ListsEachSourceAboveTheFilter_PagesAtTheEnd_AndOpensARow()
        {
            // Lists come in pages of two: rows 0 and 1 show first, and "more" adds row 2.
            var t = Telefono.Usar(Telefono.Iniciado(), "tap usgs", "more", "tap 2");
            var usgs = t.Tras("tap usgs");
            Assert.Contains("[0] ", usgs);
            Assert.Contains("Ciudad Prueba", usgs);
            Assert.Contains("Isla Lejana", usgs);
            Assert.DoesNotContain("Puerto Norte", usgs);
            Assert.Contains("[2] ", t.Tras("more"));
            Assert.Contains("Puerto Norte", t.Tras("more"));
            // The whole transcript is checked, so the Villa Baja quake must stay out of every
            // page, not only the first.
            Assert.DoesNotContain("Villa Baja", t);
            Assert.Contains("== MainPage › DetalleTemblor: M 4.1 - 60 km al N de Puerto Norte ==", t.Tras("tap 2"));
        }

        [Fact]
        public void Detail_ShowsCountsCommentsAndMap_AndAFeltReportWithItsIntensityIsCounted()
        {
            // One session: page the Chile list and open row 1, use the web and share buttons,
            // report felt with the slider at 4.6 and then 7, send, and open the comments.
            var t = Telefono.Usar(Telefono.Iniciado(), "tap chile", "more", "tap 1", "tap ver en la web", "tap compartir",
                "tap lo sentí", "slide 4.6", "slide 7", "tap enviar", "tap comentarios");
            var detalle = t.Tras("tap 1");
            Assert.Contains("DetalleTemblor: M 4.4 - 20 km al O de Costa Test", detalle);
            Assert.Contains("Point Layer", detalle);
            Assert.Contains("[Browser] http://www.sismologia.cl/sismicidad/informes/2026/12/500002.html", t);
            Assert.Contains("[Share]", t);
            // A slider value of 4.6 shows as Grado 5, and 7 as Grado 7.
            Assert.Contains("Grado 5:", t.Tras("slide 4.6"));
            Assert.Contains("Grado 7:", t.Tras("slide 7"));
            var enviado = t.Tras("tap enviar");
            // Numero reads the count after each label. After sending, both Reportes and Lo
            // sintieron are one higher than before, and the felt button is gone.
            Assert.Equal(detalle.Numero("Reportes:") + 1, enviado.Numero("Reportes:"));
            Assert.Equal(detalle.Numero("Lo sintieron:") + 1, enviado.Numero("Lo sintieron:"));
            Assert.DoesNotContain("[Lo sentí]", enviado);
        }

        [Fact]
        public void Map_ShowsTheQuake_SelectsAnotherOnTap_AndItsInfoOpensTheDetail()
        {
            // The map first shows the quake that was opened. Tapping the Isla Lejana marker
            // selects that quake, and its image button opens its detail under Mapa.
            var t = Telefono.Usar(Telefono.Iniciado(), "tap 0", "map", "map Isla Lejana", "tap botón imagen");
            Assert.Contains("› Mapa: Mapa ==", t.Tras("map"));
            Assert.Contains("M 5.8 - 30 km al O de Ciudad Prueba", t.Tras("map"));
            Assert.Contains("M 6.5 - 100 km al E de Isla Lejana", t.Tras("map Isla Lejana"));
            Assert.Contains("› Mapa › DetalleTemblor: M 6.5 - 100 km al E de Isla Lejana ==", t.Tras("tap botón imagen"));
        }

        [Fact]
        public void Comment_AsksToSignInFirst_ThenShowsInTheDetail_AndARefusedOneGivesAnAlert()
        {
            // The first comentar leads to Login, and signing in with Google continues to Comentar.
            // The second send, with nothing typed, is the one expected to end in the alert.
            var t = Telefono.Usar(Telefono.Iniciado(), "tap chile", "tap 0", "tap comentarios", "tap comentar", "tap google",
                "type Se movió la lámpara", "tap enviar", "tap comentar", "tap enviar");
            Assert.Contains("› Login: Iniciar sesión ==", t.Tras("tap comentar"));
            Assert.Contains("› Comentar: Comentar ==", t.Tras("tap google"));
            Assert.Contains("Usuario Google | Se movió la lámpara", t.Tras("tap enviar"));
            Assert.Contains("[Alerta] Error: No se pudo enviar tu comentario", t);
        }

        [Fact]
        public void SignIn_ThatFails_GivesAnAlertAndStaysOnLogin()
        {
            // The server address points at port 9 on this machine, so the sign-in request fails.
            // The notification opens the quake's detail directly instead of through a list.
            var sinServidor = new Dictionary<string, string> { ["SISMOLOGIA_URL"] = "http://127.0.0.1:9/" };
            var t = Telefono.Usar(Telefono.Iniciado(), sinServidor, "notify temblorId=USGS-us1000001 suscripcionId=s",
                "tap comentarios", "tap comentar", "tap twitter");
            Assert.Contains("[Alerta] Error: Ocurrió un error al autenticar.", t.Tras("tap twitter"));
            Assert.Contains("› Login: Iniciar sesión ==", t.Tras("tap twitter"));
        }

        [Fact]
        public void Preferences_SaveEveryValue_ReachThePushRegistration_AndSignOut()
        {
            var datos = Telefono.Iniciado();
            var t = Telefono.Usar(datos, "tap preferencias", "pick 1 5", "pick 2 6", "pick 3 500", "pick 4 oscuro",
                "tap notificar", "tap cerrar sesión", "tap política", "back");
            // Spaces and newlines are stripped from the indented JSON. An entry written over
            // several lines as "GradosMinimos": { "type": "Int32", "value": "6" } then compares as
            // "GradosMinimos":{"type":"Int32","value":"6"}. Picking Oscuro stores TemaSeleccionado
            // as 2.
            var prefs = File.ReadAllText(Path.Combine(datos, "preferences.json")).Replace(" ", "").Replace("\n", "");
            foreach (var (clave, valor) in new[] { ("FiltroMagnitudMinima", "5"), ("GradosMinimos", "6"), ("DistanciaMaxima", "500"), ("TemaSeleccionado", "2") })
                Assert.Contains($"\"{clave}\":{{\"type\":\"Int32\",\"value\":\"{valor}\"}}", prefs);
            Assert.Contains("Oscuro", t.Tras("pick 4 oscuro"));
            Assert.Contains("Notificar sismos cercanos: [no]", t.Tras("tap notificar"));
            Assert.Contains("Cerraste tu sesión.", t.Tras("tap cerrar sesión"));
            Assert.Contains("/privacidad", t.Tras("tap política"));
            // The push registration was sent again with the new minimum grade and distance.
            Assert.Contains(Servidor.Registro, l => l.Contains("suscripciones/register") && l.Contains("minGrados=6") && l.Contains("distancia=500"));

            var principal = t.Tras("back");
            // With the magnitude filter at 5, the 5.8 quake near Ciudad Prueba still shows, while
            // the 3.5 one near Villa Test is hidden.
            Assert.Contains("Ciudad Prueba", principal);
            Assert.DoesNotContain("Villa Test", principal);
            // A new run on the same folder reads the saved values back into the preferences page.
            var otraVez = Telefono.Usar(datos, "tap preferencias").Tras("tap preferencias");
            Assert.Contains("Elegir 1: 5 ", otraVez);
            Assert.Contains("Elegir 2: Oscuro ", otraVez);
            Assert.Contains("Notificar sismos cercanos: [no]", otraVez);
        }

        [Fact]
        public void Subscription_ShowsTheUnpaidStore_AndTheTermsAndPrivacy()
        {
            var t = Telefono.Usar(Telefono.Iniciado(), "tap quitar anuncios", "tap suscribirme", "tap restaurar", "tap términos", "tap política");
            Assert.Contains("› SuscripcionPage: Suscripción ==", t.Tras("tap quitar anuncios"));
            // The store has nothing to sell here, so subscribing shows Item unavailable and
            // restoring finds no earlier purchases.
            Assert.Contains("[Alerta] Mensaje: Item unavailable", t.Tras("tap suscribirme"));
            Assert.Contains("No encontramos compras anteriores.", t.Tras("tap restaurar"));
            Assert.Contains("/terminos", t.Tras("tap términos"));
            Assert.Contains("/privacidad", t.Tras("tap política"));
        }

        [Fact]
        public void About_Calls_Mails_AndShowsTheMap()
        {
            // Each About action is handed to the platform: the dialer, a mailto link, and a map at
            // fixed coordinates.
            var t = Telefono.Usar(Telefono.Iniciado(), "tap preferencias", "tap acerca", "tap llamar", "tap correo", "tap ubicación");
            Assert.Contains("› AboutPage: Acerca de ==", t.Tras("tap acerca"));
            Assert.Contains("[PhoneDialer] +56200000000", t.Tras("tap llamar"));
            Assert.Contains("mailto:contacto@contoso.example", t.Tras("tap correo"));
            Assert.Contains("-33.421106,-70.604488", t.Tras("tap ubicación"));
        }

        [Fact]
        public void Notifications_OpenTheirQuake_WhenRunningOrStartingTheApp_AndTheFeltActionAsksTheIntensity()
        {
            var datos = Telefono.Iniciado();
            // Within one run, a notification without suscripcionId leaves the main page as it is.
            // One with suscripcionId opens the quake's detail. One with action_identifier=losenti
            // opens the detail and asks for the felt intensity.
            var t = Telefono.Usar(datos, "notify temblorId=USGS-us1000003", "notify temblorId=USGS-us1000003 suscripcionId=s",
                "back", "notify temblorId=MSSN-2026-12-13-01-15-00 suscripcionId=s action_identifier=losenti");
            Assert.Contains("== MainPage: Sismología ==", t.Tras("notify temblorId=USGS-us1000003"));
            Assert.Contains("MainPage › DetalleTemblor: M 6.5 - 100 km al E de Isla Lejana ==", t.Tras("notify temblorId=USGS-us1000003 suscripcionId=s"));
            var accion = t.Tras("notify temblorId=MSSN-2026-12-13-01-15-00 suscripcionId=s action_identifier=losenti");
            Assert.Contains("DetalleTemblor: M 4.8 - 25 km al SUR de Pueblo Test, GRO ==", accion);
            Assert.Contains("Grado 5:", accion);

            // Here the app is started by the notification on a folder already past the intro. The
            // transcript begins with that command, and the detail opens over MainPage.
            var fria = Telefono.Usar(datos, "notify temblorId=SCL--sismicidad-informes-2026-12-500003.html suscripcionId=s");
            Assert.StartsWith("> notify", fria.Trim());
            Assert.Contains("MainPage › DetalleTemblor: M 3.0 - 15 km al S de Valle Test ==", fria.Tras("notify temblorId=SCL--sismicidad-informes-2026-12-500003.html suscripcionId=s"));
        }

        [Fact]
        public void HarmlessMistakes_ARowWithoutIdIsAnAdThatOpensNothing_AndDeniedLocationExplainsTheNearbyList()
        {
            // The third México row has no id: it is shown as an ad without the quake's text, and
            // tapping it stays on the main page.
            var t = Telefono.Usar(Telefono.Iniciado(), "tap mexico", "more", "tap 2");
            Assert.Contains("[2] ", t.Tras("more"));
            Assert.DoesNotContain("Sismo sin identificador", t.Tras("more"));
            Assert.Contains("== MainPage: Sismología ==", t.Tras("tap 2"));

            // On a fresh folder with permissions denied through SISMOLOGIA_PERMISSIONS, the intro
            // still completes, and the nearby list explains that no location was obtained.
            var denegado = new Dictionary<string, string> { ["SISMOLOGIA_PERMISSIONS"] = "denied" };
            var sinUbicacion = Telefono.Usar(Servidor.NuevaCarpeta(), denegado, "swipe", "swipe", "swipe", "swipe", "tap comenzar");
            Assert.Contains("LocationWhenInUse requested: Denied", sinUbicacion);
            Assert.Contains("No se pudo obtener tu ubicación", sinUbicacion.Tras("tap comenzar"));
        }
    }
}
