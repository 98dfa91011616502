// Backend stand-in for the app's own REST API and the three agency feeds (the real backend can't be
// reached here). The contract is notes/api-contract.md. Start:
//   dotnet run --project stubs/SismologiaApi -- --urls http://127.0.0.1:5080 --data stubs/SismologiaApi/sample-quakes.json
// The data file may also come from SISMOLOGIA_DATA_FILE; default: sample-quakes.json beside the program.
// It always binds to 127.0.0.1 (the port is taken from --urls) and logs one line per request.
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;
using SismologiaApi;

CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var urls = (builder.Configuration["urls"] ?? "http://127.0.0.1:5080")
    .Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
    .Select(u => Regex.Replace(u, "^(\\w+://)[^/]*?(:\\d+)?(/.*)?$", m => m.Groups[1].Value + "127.0.0.1" + m.Groups[2].Value))
    .ToArray();
builder.WebHost.UseUrls(urls);

var dataPath = Path.GetFullPath(builder.Configuration["data"] ?? Environment.GetEnvironmentVariable("SISMOLOGIA_DATA_FILE")
    ?? Path.Combine(AppContext.BaseDirectory, "sample-quakes.json"));
if (!File.Exists(dataPath))
{
    Console.Error.WriteLine("SismologiaApi: no se encuentra el archivo de datos " + dataPath);
    return 1;
}
var store = new Store(dataPath);
var agencies = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase) { ["USGS"] = 0, ["SCL"] = 1, ["MSSN"] = 2 };
string[] schemes = { "Facebook", "Google", "Microsoft", "Twitter", "Apple" };
// Quake lists come in pages of this size (--pagina), as the real API pages its answers.
var pageSize = int.TryParse(builder.Configuration["pagina"], out var pg) && pg > 0 ? pg : 10;

var app = builder.Build();
app.Use(async (ctx, next) =>
{
    var status = 500;
    try { await next(); status = ctx.Response.StatusCode; }
    finally { Console.WriteLine($"{ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {status}"); }
});
app.Lifetime.ApplicationStarted.Register(() =>
    Console.WriteLine($"SismologiaApi (backend stand-in) en {string.Join(", ", app.Urls)}: {store.Count} temblores de {dataPath}"));

// Quake lists: agency, before (strictly older), nearby (haversine km), minGrados, skip, comentarios.
IResult Quakes(HttpRequest r, string agency, string before, bool near)
{
    int? ag = null;
    if (agency != null)
    {
        if (!agencies.TryGetValue(agency, out var a)) return Bad("agencia desconocida: " + agency);
        ag = a;
    }
    DateTimeOffset? bf = null;
    if (before != null)
    {
        if (!TryDate(before, out var b)) return Bad(before == "" ? "falta before" : "fecha inválida: " + before);
        bf = b;
    }
    double? lat = Num(r, "lat"), lng = Num(r, "lng");
    if (near && (lat == null || lng == null)) return Bad("faltan lat y lng");
    double dist = Num(r, "distancia") ?? 1000, min = Num(r, "minGrados") ?? 0;
    var skip = (int)Math.Max(0, Num(r, "skip") ?? 0);
    var comentarios = !bool.TryParse(r.Query["comentarios"], out var withC) || withC;
    return Ok(store.Query(q => (ag == null || q.Agencia == ag) && q.Magnitud >= min && (bf == null || q.Updated < bf)
        && (!near || Km(lat.Value, lng.Value, q.Latitud, q.Longitud) <= dist), skip, comentarios, pageSize));
}

app.MapGet("/temblores/ultimos/{agency}", (string agency, HttpRequest r) => Quakes(r, agency, null, false));
app.MapGet("/temblores/ultimosAntesDe/{agency}/{before}", (string agency, string before, HttpRequest r) => Quakes(r, agency, before, false));
app.MapGet("/temblores/cercanos", (HttpRequest r) => Quakes(r, null, null, true));
app.MapGet("/temblores/cercanosAntesDe", (HttpRequest r) => Quakes(r, null, r.Query["before"].ToString(), true));
app.MapGet("/temblores/detalle/{id}", (string id) => store.Find(id) is { } q ? Ok(q) : NotFound(id));

app.MapGet("/comentarios/detail/{temblorid}", (string temblorid) =>
    store.Find(temblorid) is { } q ? Ok(q.Comentarios) : NotFound(temblorid));
app.MapPost("/comentarios/new", async (HttpRequest r) =>
{
    Comentario c = null;
    try { c = await JsonSerializer.DeserializeAsync<Comentario>(r.Body, Store.Json); }
    catch (JsonException) { }
    if (c == null) return Bad("cuerpo JSON inválido");
    var error = store.AddComment(c);
    return error == null ? Ok(c) : Bad(error);
});
app.MapGet("/comentarios/lastcount", () => Ok(store.LastCount()));

app.MapPost("/suscripciones/register", (HttpRequest r) => Ok(store.Register(Str(r, "id"), s =>
{
    s.Plataforma = (int?)Num(r, "plataforma") ?? s.Plataforma;
    s.Handle = Str(r, "token") ?? s.Handle;
    s.Distancia = (int?)Num(r, "distancia") ?? s.Distancia;
    s.Latitud = Num(r, "latitud") ?? s.Latitud;
    s.Longitud = Num(r, "longitud") ?? s.Longitud;
    s.MinGrados = Num(r, "minGrados") ?? s.MinGrados;
    if (bool.TryParse(r.Query["enabled"], out var en)) s.Enabled = en ? "true" : "false";
    s.AppVersion = Str(r, "appVersion") ?? s.AppVersion;
    s.Locale = Str(r, "locale") ?? s.Locale;
})));

// Sign-in: auth/{scheme} issues a token the way the real provider round trip ends; login/{scheme} checks it.
app.MapGet("/login/{scheme}", (string scheme, HttpRequest r) =>
{
    var h = r.Headers.Authorization.ToString();
    return h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) && store.HasToken(h[7..].Trim()) ? Results.Ok() : Results.Unauthorized();
});
app.MapGet("/auth/{scheme}", (string scheme) =>
{
    var name = schemes.FirstOrDefault(s => s.Equals(scheme, StringComparison.OrdinalIgnoreCase));
    if (name == null) return Bad("proveedor desconocido: " + scheme);
    var info = JsonSerializer.Serialize(new { name = "Usuario " + name, imageUri = $"https://avatars.example/{name.ToLowerInvariant()}/avatar.png" });
    // No identity provider is contacted in this stub. The token is two random ids joined together
    // and kept only in this process's store, and the name and picture are fixed for each scheme.
    return Results.Redirect("sismologia://#access_token=" + store.IssueToken() + "&userinfo=" + Uri.EscapeDataString(info));
});

// Agency feeds, from the same list.
List<Temblor> Of(int agencia) => store.Query(q => q.Agencia == agencia, 0, false);
app.MapGet("/earthquakes/feed/v1.0/summary/2.5_week.geojson", () => Results.Text(Feeds.Usgs(Of(0)), "application/json; charset=utf-8"));
app.MapGet("/sismicidad/catalogo/{yyyy}/{mm}/{day}.html", (string day) =>
    DateTime.TryParseExact(day, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
        ? Results.Text(Feeds.ChileDay(Of(1), d), "text/html; charset=utf-8") : NotFound(day));
app.MapGet("/rss/ultimos-sismos.xml", () => Results.Text(Feeds.MexicoRss(Of(2)), "application/rss+xml; charset=utf-8"));

app.Run();
return 0;

static IResult Ok(object o) => Results.Json(o, Store.Json);
static IResult Bad(string message) => Results.Text(message, "text/plain; charset=utf-8", statusCode: 400);
static IResult NotFound(string what) => Results.Text("no encontrado: " + what, "text/plain; charset=utf-8", statusCode: 404);
static string Str(HttpRequest r, string key) => string.IsNullOrEmpty(r.Query[key]) ? null : r.Query[key].ToString();
static double? Num(HttpRequest r, string key) =>
    double.TryParse(r.Query[key], NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : null;

// The app sends DateTime.ToString("u"), the generated client ISO "O"; a '+' decoded to ' ' in a query is put back.
static bool TryDate(string s, out DateTimeOffset d) =>
    DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out d)
    || DateTimeOffset.TryParse(s.Replace(' ', '+'), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out d);

static double Km(double lat1, double lng1, double lat2, double lng2)
{
    double R(double deg) => deg * Math.PI / 180;
    var a = Math.Pow(Math.Sin(R(lat2 - lat1) / 2), 2) + Math.Cos(R(lat1)) * Math.Cos(R(lat2)) * Math.Pow(Math.Sin(R(lng2 - lng1) / 2), 2);
    return 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
}
