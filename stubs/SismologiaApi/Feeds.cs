// Backend stand-in (the real agency sites can't be reached here): the USGS GeoJSON, the Chile day page
// and the Mexico RSS, written from the same quake list in the shapes FetchEarthquakesService parses.
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;

namespace SismologiaApi;

public static class Feeds
{
    static readonly TimeZoneInfo Chile = Zone("America/Santiago", -3), Mexico = Zone("America/Mexico_City", -6);
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    static TimeZoneInfo Zone(string id, int hours)
    {
        try { return TimeZoneInfo.FindSystemTimeZoneById(id); }
        catch (Exception) { return TimeZoneInfo.CreateCustomTimeZone(id, TimeSpan.FromHours(hours), id, id); }
    }

    /// <summary>"M 4.2 - 10 km al SUR de X" gives "10 km al SUR de X".</summary>
    static string Place(string title)
    {
        var i = title.IndexOf(" - ", StringComparison.Ordinal);
        return i < 0 ? title : title[(i + 3)..];
    }

    /// <summary>GeoJSON: features[].id (the API id without "USGS-"), properties.title/time (ms)/mag/url,
    /// geometry.coordinates [lon, lat, depth].</summary>
    public static string Usgs(List<Temblor> qs) => JsonSerializer.Serialize(new
    {
        type = "FeatureCollection",
        metadata = new { generated = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), title = "USGS M2.5+ (backend stand-in)", count = qs.Count },
        features = qs.Select(q => new
        {
            type = "Feature",
            properties = new
            {
                mag = q.Magnitud, place = Place(q.Title), time = q.Updated.ToUnixTimeMilliseconds(),
                updated = q.Updated.ToUnixTimeMilliseconds(), url = q.Url, title = q.Title, type = "earthquake"
            },
            geometry = new { type = "Point", coordinates = new[] { q.Longitud, q.Latitud, q.Profundidad ?? 0 } },
            id = q.Id.StartsWith("USGS-") ? q.Id[5..] : q.Id
        })
    });

    /// <summary>The catalogue page of one UTC day: one table row per quake, matched by the app's regex.
    /// The link comes back from the id ("SCL--sismicidad-informes-2026-12-401213.html" gives
    /// "/sismicidad/informes/2026/12/401213.html"); dates are Chile local time.</summary>
    public static string ChileDay(List<Temblor> qs, DateTime day)
    {
        var list = qs.Where(q => q.Updated.UtcDateTime.Date == day.Date).ToList();
        // The sample's dates are fixed while the app always asks for today's page: when no Chile quake
        // falls on the requested UTC day, the page lists ALL Chile quakes instead.
        if (list.Count == 0) list = qs;
        var sb = new StringBuilder("<!DOCTYPE html>\n<html lang=\"es\"><head><meta charset=\"utf-8\">" +
            $"<title>Sismicidad {day:yyyy-MM-dd} (backend stand-in)</title></head><body>\n<table class=\"sismologia detalle\">\n" +
            "<tr><th>Fecha Local / Lugar</th><th>Fecha</th><th>Latitud / Longitud</th><th>Profundidad</th><th>Magnitud</th></tr>\n");
        foreach (var q in list)
        {
            var link = q.Id.StartsWith("SCL-") ? q.Id[4..].Replace('-', '/') : "/" + q.Id;
            var local = TimeZoneInfo.ConvertTime(q.Updated, Chile).ToString("yyyy-MM-dd HH:mm:ss", Inv);
            sb.Append(string.Create(Inv, $"<tr>\n  <td><a href=\"{link}\">{local}</a><br>{Place(q.Title)}</td>\n  <td>{local}</td>\n" +
                $"  <td>{q.Latitud}<br>{q.Longitud}</td>\n  <td>{q.Profundidad ?? 0:0.#} km</td>\n" +
                $"  <td class=\"magnitud\">{q.Magnitud:F1} Ml</td>\n</tr>\n"));
        }
        return sb.Append("</table>\n</body></html>\n").ToString();
    }

    /// <summary>RSS 2.0 with geo:lat/geo:long; title "4.2, place", description with the Mexico local date.</summary>
    public static string MexicoRss(List<Temblor> qs)
    {
        XNamespace geo = "http://www.w3.org/2003/01/geo/wgs84_pos#";
        var rss = new XElement("rss", new XAttribute("version", "2.0"), new XAttribute(XNamespace.Xmlns + "geo", geo.NamespaceName),
            new XElement("channel",
                new XElement("title", "Últimos sismos (backend stand-in)"),
                new XElement("link", "http://www.ssn.unam.mx/"),
                new XElement("description", "Sismos de la lista del backend stand-in"),
                qs.Select(q => new XElement("item",
                    new XElement("title", string.Create(Inv, $"{q.Magnitud:F1}, {Place(q.Title)}")),
                    new XElement("description", string.Create(Inv,
                        $"<p>Fecha:{TimeZoneInfo.ConvertTime(q.Updated, Mexico):yyyy-MM-dd HH:mm:ss} (Hora de México)<br/>" +
                        $"Lat/Lon: {q.Latitud}/{q.Longitud}<br/>Profundidad: {q.Profundidad ?? 0:0.0} km</p>")),
                    new XElement("link", q.Url),
                    new XElement(geo + "lat", q.Latitud),
                    new XElement(geo + "long", q.Longitud)))));
        return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + rss + "\n";
    }
}
