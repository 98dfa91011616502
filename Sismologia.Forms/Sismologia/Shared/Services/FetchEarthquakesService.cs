/*
 * Loads earthquake lists for three agencies, either straight from each agency's own feed or from a
 * shared quakes API, and maps every record to Earthquake. Fetch picks a direct loader by agency
 * name: USGS GeoJSON, a scraped Chile HTML catalogue page, or a Mexico RSS feed. FetchAPI and
 * FetchNearbyAPI page through the API instead. Each direct loader keeps its last list in its own
 * field and returns it unless reload is true, while the API methods share one dictionary keyed by
 * their query and guarded by a lock. Bad records are skipped one at a time, but a failed request
 * surfaces differently per loader: as null, as an empty list, or as a thrown exception.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Net.Http;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Sismologia.Shared.Models;
using System.Xml;
using System.Globalization;
using System.Threading.Tasks;
using Sismologia.Shared.Interfaces;
using System.Threading;
using Sismologia.Forms;

namespace Sismologia.Shared.Services
{
    public class FetchEarthquakesService : IFetchEarthquakes
    {
        #region properties
        /// <summary>
        /// Shared by ObtenerTembloresAPI and FetchNearbyAPI. Keys are built from each query's
        /// parameters, and every read and write takes a lock on this dictionary.
        /// </summary>
        private Dictionary<string, List<Earthquake>> _cache = new Dictionary<string, List<Earthquake>>();
        /// <summary>
        /// Last result of each direct loader. A null value makes the next call fetch again even
        /// without reload.
        /// </summary>
        private List<Earthquake> _tembloresUsgs;
        private List<Earthquake> _tembloresChile;
        private List<Earthquake> _tembloresMexico;
        /// <summary>
        /// Tried first for Chile catalogue dates; the invariant culture is the fallback.
        /// </summary>
        CultureInfo culturaChile = new CultureInfo("es-CL");
        /// <summary>
        /// regp and rega unwrap a &lt;p ...&gt; or &lt;a ...&gt; element to its inner text; regkm
        /// keeps the text before " km".
        /// </summary>
        Regex regp = new Regex(pattern_p);
        Regex rega = new Regex(pattern_a);
        Regex regkm = new Regex("(.*) km");
        /// <summary>
        /// Looked up on the first Mexico fetch and reused afterwards.
        /// </summary>
        TimeZoneInfo tzMexico;

        /// <summary>
        /// Milliseconds before the direct loaders cancel their request. The API methods use
        /// Constants.HttpTimeout instead.
        /// </summary>
        private const int DEFAULT_TIMEOUT = 10000;
        private const string pattern_p = @"<p [^>]*>(.*)</p>";
        private const string pattern_a = @"<a [^>]*>(.*)</a>";
        #endregion properties

        public const string AgencyUSGS = "USGS";
        public const string AgencyChile = "Chile";
        public const string AgencyMexico = "Mexico";

        /// <summary>
        /// Returns null, not a task, for an unknown agency, so a caller that awaits the result
        /// directly gets a NullReferenceException.
        /// </summary>
        public Task<List<Earthquake>> Fetch(string agency, bool reload)
        {
            switch (agency)
            {
                case AgencyUSGS:
                    return ObtenerTembloresUSGS(reload);
                case AgencyChile:
                    return ObtenerTembloresChile(reload);
                case AgencyMexico:
                    return ObtenerTembloresMexico(reload);
                default:
                    return null;
            }
        }
        
        /// <summary>
        /// Maps the public agency names to the API's own codes: USGS stays USGS, Chile becomes SCL
        /// and Mexico becomes MSSN. Unknown names give null, as in Fetch.
        /// </summary>
        public Task<List<Earthquake>> FetchAPI(string agency, bool reload, DateTime? last, float minGrados = 0)
        {
            switch (agency)
            {
                case FetchEarthquakesService.AgencyUSGS:
                    return ObtenerTembloresAPI("USGS", reload, last, minGrados);
                case FetchEarthquakesService.AgencyChile:
                    return ObtenerTembloresAPI("SCL", reload, last, minGrados);
                case FetchEarthquakesService.AgencyMexico:
                    return ObtenerTembloresAPI("MSSN", reload, last, minGrados);
                default:
                    return null;
            }
        }

        #region Service USGS

        public async Task<List<Earthquake>> ObtenerTembloresUSGS(bool recargar)
        {
            List<Earthquake> lista = null;

            // Without reload, a cached non-null list is returned with no request made.
            if (!recargar && _tembloresUsgs != null) return _tembloresUsgs;

            try
            {
                // The handler decodes gzip or deflate responses when the platform supports it;
                // otherwise the body is read as sent.
                var handler = new HttpClientHandler();
                if (handler.SupportsAutomaticDecompression)
                {
                    handler.AutomaticDecompression = System.Net.DecompressionMethods.GZip |
                        System.Net.DecompressionMethods.Deflate;
                }

                using var http = new HttpClient(handler);

                using var cancellationTokenSource = new CancellationTokenSource();
                // A timeout cancels the request and throws into the empty catch below, so the
                // method returns null.
                cancellationTokenSource.CancelAfter(DEFAULT_TIMEOUT);

                string url = Constants.UsgsUrl + "earthquakes/feed/v1.0/summary/2.5_week.geojson";

                using var response = await http.GetAsync(url, cancellationTokenSource.Token);
                response.EnsureSuccessStatusCode();

                string json = await response.Content.ReadAsStringAsync();

                // An empty body returns before the cache assignment, so the previous cached list
                // is kept.
                if (string.IsNullOrEmpty(json))
                {
                    return null;
                }

                // GeoJSON coordinates come as longitude, latitude, depth, hence indexes 1 and 0
                // below. Times are epoch milliseconds turned into local time by ConvertTimestamp,
                // and depth text is unwrapped by CleanPA before parsing.
                GeoJSON reader = JsonConvert.DeserializeObject<GeoJSON>(json);

                // El último en arriba!
                lista = reader.features.Select(item => new Earthquake()
                {
                    Id = "USGS-" + item.id,
                    Title = item.properties.title,
                    Updated = ConvertTimestamp(item.properties.time),
                    Latitud = item.geometry.coordinates[1],
                    Longitud = item.geometry.coordinates[0],
                    Profundidad = float.Parse(CleanPA(item.geometry.coordinates[2].ToString())),
                    Magnitud = (float)item.properties.mag,
                    Web = new Uri(item.properties.url),
                    Agencia = Earthquake.DbAgency.USGS
                }
                ).OrderByDescending(s => s.Updated).ToList();
            }
            catch
            {
            }

            // Any exception above leaves lista null. Storing it clears the cached list, so the
            // next call fetches again.
            _tembloresUsgs = lista;

            return lista;
        }

        #endregion Service USGS

        #region Service Chile

        public async Task<List<Earthquake>> ObtenerTembloresChile(bool recargar)
        {
            if (!recargar && _tembloresChile != null) return _tembloresChile;

            string html;

            try
            {
                var handler = new HttpClientHandler();
                if (handler.SupportsAutomaticDecompression)
                {
                    handler.AutomaticDecompression = System.Net.DecompressionMethods.GZip |
                        System.Net.DecompressionMethods.Deflate;
                }

                using var http = new HttpClient(handler);

                // The catalogue page is per UTC day, so only today's quakes are read. For example,
                // 17 Aug 2018 gives sismicidad/catalogo/2018/08/20180817.html.
                DateTime now = DateTime.UtcNow;

                string url = string.Format(Constants.ChileUrl + "sismicidad/catalogo/{0}/{1}/{2}.html", now.Year, now.ToString("MM"), now.ToString("yyyyMMdd"));

                using var cancellationTokenSource = new CancellationTokenSource();
                cancellationTokenSource.CancelAfter(DEFAULT_TIMEOUT);

                using var response = await http.GetAsync(url, cancellationTokenSource.Token);
                response.EnsureSuccessStatusCode();

                html = await response.Content.ReadAsStringAsync();
            }
            catch (Exception)
            {
                // A failed download returns null and leaves _tembloresChile as it was.
                return null;
            }

            // Matches one table row per quake. The groups are: 1 link path, 2 link text, 3 place,
            // 4 date, 5 latitude, 6 longitude, 7 depth text and 8 magnitude text.
            string pattern = "<tr>\\s*" +
                "<td><a href=\"([^\"]*)\">([^<]*)</a><br>([^<]*)</td>\\s*" +
                "<td>([^<]*)</td>\\s*" +
                "<td>([^<]*)<br>([^<]*)</td>\\s*" +
                "<td>([^<]*)</td>\\s*" +
                "<td class=\"magnitud\">([^<]*)</td>\\s*" +
                "</tr>";

            Regex r = new Regex(pattern);
            Match m = r.Match(html);

            List<Earthquake> lista = new List<Earthquake>();

            // A row that throws while parsing is skipped by the inner catch, and the loop still
            // moves to the next match.
            while (m.Success)
            {
                var t = new Earthquake();

                try
                {
                    // <td>2018-08-17 18:41:46</td>
                    if (DateTime.TryParse(m.Groups[4].Value, culturaChile, DateTimeStyles.AssumeLocal, out var tfecha ))
                    {
                        t.Updated = tfecha;
                    }
                    else if (DateTime.TryParse(m.Groups[4].Value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out tfecha))
                    {
                        t.Updated = tfecha;
                    }
                    else
                    {
                        // Dates that neither culture can read get a fixed 1 Jan 2000 instead of
                        // dropping the row.
                        t.Updated = new DateTime(2000, 1, 1);
                    }

                    // Coordinates and depth use the invariant culture, so a decimal point is
                    // expected whatever the device culture.
                    t.Latitud = double.Parse(m.Groups[5].Value, CultureInfo.InvariantCulture);
                    t.Longitud = double.Parse(m.Groups[6].Value, CultureInfo.InvariantCulture);
                    // Slashes in the link path become dashes, so "/a/b.html" gives the Id
                    // "SCL--a-b.html".
                    t.Id = "SCL-" + m.Groups[1].Value.Replace("/", "-");
                    t.Profundidad = float.Parse(CleanKM(m.Groups[7].Value), CultureInfo.InvariantCulture);
                    t.Magnitud = ParseGradoCL(m.Groups[8].Value);
                    t.Title = "M " + t.Magnitud.ToString("F1") + " - " + m.Groups[3].Value;
                    // The link path is relative, so it is joined to the agency site.
                    t.Web = new Uri("http://www.sismologia.cl" + m.Groups[1].Value);
                    t.Agencia = Earthquake.DbAgency.Chile;

                    lista.Add(t);
                }
                catch (Exception)
                {
                }

                m = m.NextMatch();
            }

            // An empty list, such as when no row matches the pattern, is cached like any other
            // result.
            _tembloresChile = lista;

            return lista;
        }

        #endregion Service Chile

        #region Service Mexico

        public async Task<List<Earthquake>> ObtenerTembloresMexico(bool recargar)
        {
            if (!recargar && _tembloresMexico != null) return _tembloresMexico;

            if (tzMexico == null)
            {
                // The IANA zone id is the one that mobile devices know. If it doesn't exist, the
                // lookup throws to the caller before any request.
                tzMexico = TimeZoneInfo.FindSystemTimeZoneById("America/Mexico_City");
            }

            List<Earthquake> temblores = new List<Earthquake>();

            using HttpClient http = new HttpClient();

            // Unlike the other direct loaders, this request is outside any try. Network errors,
            // timeouts and non-success statuses therefore throw to the caller and leave the cache
            // untouched.
            string url = Constants.MexicoUrl + "rss/ultimos-sismos.xml";

            using var cancellationTokenSource = new CancellationTokenSource();
            cancellationTokenSource.CancelAfter(DEFAULT_TIMEOUT);

            using var response = await http.GetAsync(url, cancellationTokenSource.Token);
            response.EnsureSuccessStatusCode();

            string xml = await response.Content.ReadAsStringAsync();

            try
            {
                XmlReader xmlReader = XmlReader.Create(new StringReader(xml));
                // If the XML can't be deserialized, or has no channel or no item list, the outer
                // catch leaves the list empty, and that empty list is then cached.
                Rss data = (Rss)(new System.Xml.Serialization.XmlSerializer(typeof(Rss))).Deserialize(xmlReader);

                foreach (Item item in data.Channel.Item)
                {
                    Earthquake quake = new Earthquake();

                    try
                    {
                        // The description carries the local date, time and depth. If it doesn't
                        // match, the groups are empty, and the depth parse below throws, which
                        // drops only this item.
                        Match mdesc = Regex.Match(item.Description, "<p>Fecha:([0-9-]*) ([0-9:]*) [^<]*<br/>[^<]*<br/>Profundidad: ([0-9.]*)[^<]*</p>");

                        if (DateTime.TryParse(mdesc.Groups[1].Value + " " + mdesc.Groups[2].Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var utime))
                        {
                            // The feed times are Mexico local time. Converting to device-local
                            // time, as the USGS times are, keeps them comparable with the other
                            // sources.
                            quake.Updated = TimeZoneInfo.ConvertTime(utime, tzMexico, TimeZoneInfo.Local);
                        }

                        // A title such as "4.1, place" gives magnitude 4.1 and the stored title "M
                        // 4.1 - place".
                        Match mtitle = Regex.Match(item.Title, "([0-9\\.]*), (.*)");

                        quake.Profundidad = float.Parse(mdesc.Groups[3].Value, CultureInfo.InvariantCulture);
                        quake.Latitud = float.Parse(item.Lat, CultureInfo.InvariantCulture);
                        quake.Longitud = float.Parse(item.Long, CultureInfo.InvariantCulture);
                        quake.Magnitud = float.Parse(mtitle.Groups[1].Value, CultureInfo.InvariantCulture);
                        quake.Title = "M " + quake.Magnitud.ToString("F1") + " - " + mtitle.Groups[2].Value;
                        // Every quake links to the feed itself; the item's own link isn't used.
                        quake.Web = new Uri(url);

                        // The Id comes from the local date and time, so 2018-08-17 and 18:41:46
                        // give MSSN-2018-08-17-18-41-46. Items sharing that moment keep only the
                        // first one seen.
                        quake.Id = "MSSN-" + mdesc.Groups[1].Value + "-" + mdesc.Groups[2].Value.Replace(':', '-');
                        quake.Agencia = Earthquake.DbAgency.Mexico;

                        if (!temblores.Any(x => x.Id == quake.Id))
                            temblores.Add(quake);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }

            _tembloresMexico = temblores;
            return temblores;
        }

        #endregion Service Mexico

        #region API

        /// <summary>
        /// The cache key includes the agency, the magnitude and, for paging, the "before" time.
        /// Different pages are cached separately. Without reload, the cached list is returned.
        /// </summary>
        public async Task<List<Earthquake>> ObtenerTembloresAPI(string agency, bool reload, DateTime? last, float minGrados)
        {
            string key;

            // With last, the key also holds the page's time bound. For example, "SCL-2.5" is the
            // first page at magnitude 2.5, and later pages add "-" and the time.
            if (last.HasValue)
            {
                // The key holds the full magnitude that the URL sends, so 2.54 and 2.5 are cached
                // apart.
                key = string.Concat(agency, "-", minGrados.ToString(CultureInfo.InvariantCulture), "-", last.Value.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                key = agency + "-" + minGrados.ToString(CultureInfo.InvariantCulture);
            }

            // Reload skips the lookup but still overwrites the cache entry below.
            if (!reload)
            {
                lock (_cache)
                {
                    if (_cache.ContainsKey(key)) return _cache[key];
                }
            }
            var handler = new HttpClientHandler();
            if (handler.SupportsAutomaticDecompression)
            {
                handler.AutomaticDecompression = System.Net.DecompressionMethods.GZip |
                                                 System.Net.DecompressionMethods.Deflate;
            }
            using var http = new HttpClient(handler);
            http.Timeout = Constants.HttpTimeout;

            string url;
            if (last.HasValue)
            {
                // The "u" format writes last as yyyy-MM-dd HH:mm:ssZ without converting it to UTC,
                // so the value passed in decides which moment is sent.
                url = Constants.QuakesApiUrl + "temblores/ultimosAntesDe/" + agency + "/" + last.Value.ToString("u") + "?minGrados=" + minGrados.ToString(CultureInfo.InvariantCulture) + "&comentarios=false";
            }
            else
            {
                url = Constants.QuakesApiUrl + "temblores/ultimos/" + agency + "?minGrados=" + minGrados.ToString(CultureInfo.InvariantCulture) + "&comentarios=false";
            }

            // The response is streamed into the deserializer. GetStreamAsync throws on a failed
            // request or a non-success status, so errors reach the caller and nothing is cached.
            JsonSerializer serializer = new JsonSerializer();

            using (Stream stream = await http.GetStreamAsync(url))
            using (StreamReader sreader = new StreamReader(stream))
            using (JsonTextReader reader = new JsonTextReader(sreader))
            {
                // A missing depth becomes 0. A null or malformed Url makes new Uri throw, which
                // fails the whole list.
                var lista = serializer.Deserialize<List<Shared.Models.DbTemblor>>(reader)
                    .Select(t => new Earthquake()
                    {
                        Id = t.Id,
                        Latitud = t.Latitud,
                        Longitud = t.Longitud,
                        Magnitud = (float)t.Magnitud,
                        Profundidad = (float)(t.Profundidad ?? 0),
                        Title = t.Title,
                        Updated = t.Updated,

                        Web = new Uri(t.Url),
                        Comentarios = t.Comentarios,
                        Agencia = t.Agencia,

                        CantidadComentarios = t.CantidadComentarios
                    })
                    .ToList();

                lock (_cache)
                {
                    _cache[key] = lista;
                }

                return lista;
            }
        }

        #endregion API

        #region cercanos

        /// <summary>
        /// Follows the same flow as ObtenerTembloresAPI but filters by distance from a point, in
        /// the same shared cache.
        /// </summary>
        public async Task<List<Earthquake>> FetchNearbyAPI(int distancia, double lat, double lng, bool reload, DateTime? last, float minGrados)
        {

            string key;

            if (last.HasValue)
            {
                key = string.Concat(distancia.ToString(CultureInfo.InvariantCulture), "-", lat.ToString(CultureInfo.InvariantCulture), "-", lng.ToString(CultureInfo.InvariantCulture), "-", minGrados.ToString(CultureInfo.InvariantCulture), "-", last.Value.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                // The key starts with the distance rather than an agency code. For example, 100,
                // -33.45, -70.66 and 2.5 give "100--33.45--70.66-2.5".
                key = distancia.ToString(CultureInfo.InvariantCulture) + "-"
                    + lat.ToString(CultureInfo.InvariantCulture) + "-"
                    + lng.ToString(CultureInfo.InvariantCulture) + "-"
                    + minGrados.ToString(CultureInfo.InvariantCulture);
            }

            if (!reload)
            {
                lock (_cache)
                {
                    if (_cache.ContainsKey(key)) return _cache[key];
                }
            }

            var handler = new HttpClientHandler();
            if (handler.SupportsAutomaticDecompression)
            {
                handler.AutomaticDecompression = System.Net.DecompressionMethods.GZip |
                                                 System.Net.DecompressionMethods.Deflate;
            }

            using var http = new HttpClient(handler);
            http.Timeout = Constants.HttpTimeout;

            string url;

            if (last.HasValue)
            {
                // Here the time bound is sent as the before query parameter rather than as a path
                // segment.
                url = Constants.QuakesApiUrl + "temblores/cercanosAntesDe?distancia=" + distancia.ToString(CultureInfo.InvariantCulture) + "&lat=" + lat.ToString(CultureInfo.InvariantCulture) + "&lng=" + lng.ToString(CultureInfo.InvariantCulture) + "&before=" + last.Value.ToString("u") + "&minGrados=" + minGrados.ToString(CultureInfo.InvariantCulture) + "&comentarios=false";
            }
            else
            {
                url = Constants.QuakesApiUrl + "temblores/cercanos?distancia=" + distancia.ToString(CultureInfo.InvariantCulture) + "&lat=" + lat.ToString(CultureInfo.InvariantCulture) + "&lng=" + lng.ToString(CultureInfo.InvariantCulture) + "&minGrados=" + minGrados.ToString(CultureInfo.InvariantCulture) + "&comentarios=false";
            }

            JsonSerializer serializer = new JsonSerializer();
            using (Stream stream = await http.GetStreamAsync(url))
            using (StreamReader sreader = new StreamReader(stream))
            using (JsonTextReader reader = new JsonTextReader(sreader))
            {

                var lista = serializer.Deserialize<List<Shared.Models.DbTemblor>>(reader)
                .Select(t => new Earthquake()
                {
                    Id = t.Id,
                    Latitud = t.Latitud,
                    Longitud = t.Longitud,
                    Magnitud = (float)t.Magnitud,
                    Profundidad = (float)(t.Profundidad ?? 0),
                    Title = t.Title,
                    Updated = t.Updated,
                    Web = new Uri(t.Url),
                    Comentarios = t.Comentarios,
                    Agencia = t.Agencia,
                    CantidadComentarios = t.CantidadComentarios
                    })
                .ToList();

                lock (_cache)
                {
                    _cache[key] = lista;
                }

                return lista;
            }
        }
        #endregion cercanos

        /// <summary>
        /// The epoch has an unspecified kind, which ToLocalTime treats as UTC. For example,
        /// 1534531306000 ms is 2018-08-17 18:41:46 UTC, returned in device time.
        /// </summary>
        private static DateTime ConvertTimestamp(double timestamp)
        {
            // First make a System.DateTime equivalent to the UNIX Epoch.
            DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0);

            // Add the number of milliseconds in UNIX timestamp to be converted.
            dateTime = dateTime.AddMilliseconds(timestamp);// mejor!

            // Return the date.
            return dateTime.ToLocalTime();
        }

        /// <summary>
        /// Unwraps a &lt;p ...&gt; element, then an &lt;a ...&gt; element inside it, and returns
        /// the inner text. The patterns need a space after the tag name, so a bare &lt;p&gt; is not
        /// matched, and text without such tags comes back unchanged.
        /// </summary>
        private string CleanPA(string source)
        {
            Match m;

            if ((m = regp.Match(source)).Success)
            {
                source = m.Groups[1].Value;
            }
            if ((m = rega.Match(source)).Success)
            {
                source = m.Groups[1].Value;
            }
            return source;
        }

        /// <summary>
        /// Keeps everything before the last " km", so "35 km" gives "35". Text without " km" passes
        /// through unchanged.
        /// </summary>
        private string CleanKM(string source)
        {
            Match m;
            if ((m = regkm.Match(source)).Success)
            {
                source = m.Groups[1].Value;
            }
            return source;
        }

        /// <summary>
        /// Reads the first space-separated token as the magnitude, so "4.2 Ml" gives 4.2. A value
        /// with no space gives 0, and a non-numeric first token throws, which drops that row.
        /// </summary>
        private float ParseGradoCL(string value)
        {
            string[] vals = value.Split(' ');
            if (vals == null || vals.Length < 2) return 0;

            return float.Parse(vals[0], CultureInfo.InvariantCulture);
        }
    }
}
