/*
 * Exercises FetchEarthquakesService's API queries, its per-agency feeds and the caching of their
 * results against the test server, then TembloresService's mapping built on the same service. One
 * test swaps the server address for a short-lived local listener to feed malformed and missing
 * pages.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Sismologia.Forms.Services;
using Sismologia.Shared.Models;
using Sismologia.Shared.Services;
using Xunit;

namespace Sismologia.Tests
{
    /// <summary>
    /// FetchEarthquakesService's fetches against the server stand-in's feeds and API.
    /// </summary>
    public class FetchEarthquakesTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test starts with an empty
        /// cache.
        /// </summary>
        private readonly FetchEarthquakesService _fetch = new FetchEarthquakesService();

        [Fact]
        public async Task FetchAPI_ListsAnAgencyNewestFirstAboveTheMagnitudeAndPagesWithLast()
        {
            // Magnitude 3 and pages of two give us1000001 then us1000003, newest first. The page
            // before us1000001's Updated time, passed in UTC, starts at us1000003.
            var lista = await _fetch.FetchAPI("USGS", true, null, 3);
            Assert.Equal(new[] { "USGS-us1000001", "USGS-us1000003" }, lista.Select(t => t.Id));
            Assert.True(lista[0].CantidadComentarios >= 2);
            // The web link is built from the id with its USGS- prefix dropped.
            Assert.Equal(new Uri("https://earthquake.usgs.gov/earthquakes/eventpage/us1000001"), lista[0].Web);

            var antes = await _fetch.FetchAPI("USGS", true, lista[0].Updated.ToUniversalTime(), 3);
            Assert.Equal(new[] { "USGS-us1000003", "USGS-us1000004" }, antes.Select(t => t.Id));

            Assert.Equal(new[] { "MSSN-2026-12-13-01-15-00", "MSSN-2026-12-12-20-00-00" }, (await _fetch.FetchAPI("Mexico", true, null, 3)).Select(t => t.Id));
            // Not awaited: for an agency the service doesn't know, FetchAPI returns null itself
            // rather than a task.
            Assert.Null(_fetch.FetchAPI("Peru", true, null));
        }

        [Fact]
        public async Task FetchNearbyAPI_KeepsQuakesWithinTheDistance()
        {
            // Nearby results mix agencies, and Agencia tells the USGS quake from the Chile one.
            var cerca = await _fetch.FetchNearbyAPI(100, -33.45, -70.66, true, null, 0);
            Assert.Equal(new[] { ("USGS-us1000001", Earthquake.DbAgency.USGS), ("SCL--sismicidad-informes-2026-12-500001.html", Earthquake.DbAgency.Chile) },
                cerca.Select(t => (t.Id, t.Agencia)));

            var masAntiguos = await _fetch.FetchNearbyAPI(100, -33.45, -70.66, true, cerca[1].Updated.ToUniversalTime(), 0);
            Assert.Equal(new[] { "USGS-us1000002" }, masAntiguos.Select(t => t.Id));
        }

        [Fact]
        public async Task ApiResults_AreCachedPerQueryUntilReload()
        {
            var primera = await _fetch.FetchAPI("Chile", false, null, 3);
            // The same query gives the same list instance from the cache. Setting the reload flag
            // or changing the magnitude gives a new one.
            Assert.Same(primera, await _fetch.FetchAPI("Chile", false, null, 3));
            Assert.NotSame(primera, await _fetch.FetchAPI("Chile", true, null, 3));
            Assert.NotSame(primera, await _fetch.FetchAPI("Chile", false, null, 4));
        }

        [Fact]
        public async Task ApiErrors_ReachTheCaller()
        {
            // Unlike FetchAPI with an unknown agency, ObtenerTembloresAPI with "XX" passes the
            // HTTP failure on as HttpRequestException.
            await Assert.ThrowsAsync<HttpRequestException>(() => _fetch.ObtenerTembloresAPI("XX", true, null, 0));
        }

        [Fact]
        public async Task Feeds_ParseEachAgencyWithTheApiIds()
        {
            var usgs = await _fetch.Fetch(FetchEarthquakesService.AgencyUSGS, false);
            var t = usgs.Single(q => q.Id == "USGS-us1000001");
            Assert.Equal((5.8f, -33.40, -70.90, 35f), (t.Magnitud, t.Latitud, t.Longitud, t.Profundidad));
            Assert.Equal(new DateTime(2026, 12, 13, 10, 0, 0, DateTimeKind.Utc), t.Updated.ToUniversalTime());
            // AgencyUSGS and the plain "USGS" name hit the same cache entry, and a reload bypasses
            // it.
            Assert.Same(usgs, await _fetch.Fetch("USGS", false));
            Assert.NotSame(usgs, await _fetch.Fetch("USGS", true));

            var chile = await _fetch.Fetch(FetchEarthquakesService.AgencyChile, true);
            var c = chile.Single(q => q.Id == "SCL--sismicidad-informes-2026-12-500001.html");
            // A Chile id is "SCL-" plus the report path with slashes turned into dashes.
            Assert.Equal(("M 3.5 - 10 km al N de Villa Test", 90f, Earthquake.DbAgency.Chile), (c.Title, c.Profundidad, c.Agencia));

            var mexico = await _fetch.Fetch(FetchEarthquakesService.AgencyMexico, true);
            var m = mexico.Single(q => q.Id == "MSSN-2026-12-13-01-15-00");
            Assert.Equal(("M 4.8 - 25 km al SUR de Pueblo Test, GRO", 12f), (m.Title, m.Profundidad));
            // The Mexico time must convert to the expected UTC instant, and its Kind must match
            // the USGS entry's.
            Assert.Equal((new DateTime(2026, 12, 13, 7, 15, 0), t.Updated.Kind), (m.Updated.ToUniversalTime(), m.Updated.Kind));
        }

        [Fact]
        public async Task Feeds_ABadMagnitudeReadsAsZero_AndAMissingFeedIsNullOrAnError()
        {
            // A one-off HttpListener serves a single Chile table row for any path under
            // /sismicidad/ and 404 for everything else.
            var url = Servidor.UrlLibre();
            using var sitio = new HttpListener();
            sitio.Prefixes.Add(url);
            sitio.Start();
            _ = Task.Run(async () =>
            {
                while (sitio.IsListening)
                {
                    var ctx = await sitio.GetContextAsync();
                    if (ctx.Request.Url.AbsolutePath.StartsWith("/sismicidad/"))
                    {
                        var html = Encoding.UTF8.GetBytes("<tr><td><a href=\"/informes/1.html\">2026-12-13 10:00:00</a><br>Lugar</td>" +
                            "<td>2026-12-13 10:00:00</td><td>-33.4<br>-70.6</td><td>35 km</td><td class=\"magnitud\">3.2</td></tr>");
                        ctx.Response.OutputStream.Write(html);
                    }
                    else
                        ctx.Response.StatusCode = 404;
                    ctx.Response.Close();
                }
            });

            var servidor = Environment.GetEnvironmentVariable("SISMOLOGIA_URL");
            // The service was created before this change, so it reads SISMOLOGIA_URL when it
            // fetches. The finally block restores the address for other tests.
            Environment.SetEnvironmentVariable("SISMOLOGIA_URL", url);
            try
            {
                var sinEscala = Assert.Single(await _fetch.Fetch("Chile", true));
                // The link /informes/1.html becomes SCL--informes-1.html. The magnitude cell in
                // this layout reads as 0, and "35 km" gives a depth of 35.
                Assert.Equal(("SCL--informes-1.html", 0f, 35f), (sinEscala.Id, sinEscala.Magnitud, sinEscala.Profundidad));
                // A 404 feed gives null for USGS but an HttpRequestException for Mexico.
                Assert.Null(await _fetch.Fetch("USGS", true));
                await Assert.ThrowsAsync<HttpRequestException>(() => _fetch.Fetch("Mexico", true));
            }
            finally
            {
                Environment.SetEnvironmentVariable("SISMOLOGIA_URL", servidor);
            }
        }

        [Fact]
        public async Task TembloresService_MapsQuakesForTheScreens()
        {
            var servicio = new TembloresService(new Logger(), _fetch);
            var usgs = await servicio.ObtenerTemblores("USGS", true, 0, 0, 0, 3, null);
            var t = usgs.First();
            // Magnitude 5.8 maps to Grado 5 and the coordinates go into Location. Comments are not
            // carried over, even though the API counts them.
            Assert.Equal(("USGS-us1000001", 5, -33.40, -70.90), (t.Id, t.Grado, t.Location.lat, t.Location.lng));
            Assert.Empty(t.Comentarios);

            // "Cercanos" with a distance and coordinates gives the same two quakes as
            // FetchNearbyAPI above.
            var cercanos = await servicio.ObtenerTemblores("Cercanos", true, 100, -33.45, -70.66, 3, null);
            Assert.Equal(new[] { "USGS-us1000001", "SCL--sismicidad-informes-2026-12-500001.html" }, cercanos.Select(x => x.Id));
        }
    }
}
