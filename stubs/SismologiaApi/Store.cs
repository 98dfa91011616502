// Backend stand-in (the real backend can't be reached here): the API's JSON shapes and the in-memory
// store (quakes loaded at start; comments, subscriptions and tokens added at run time), behind one lock.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SismologiaApi;

public class Temblor
{
    public string Id { get; set; }
    public string Title { get; set; }
    public DateTimeOffset Updated { get; set; }
    public double Latitud { get; set; }
    public double Longitud { get; set; }
    public double? Profundidad { get; set; }
    public double Magnitud { get; set; }
    public string Url { get; set; }
    public int Agencia { get; set; } // 0 = USGS, 1 = Chile, 2 = Mexico
    public int CantidadComentarios { get; set; }
    public List<Comentario> Comentarios { get; set; } = new();
    public Temblor Copy() => (Temblor)MemberwiseClone();
}

public class Comentario
{
    public string Id { get; set; }
    public DateTimeOffset? CreatedAt { get; set; }
    public DateTimeOffset? UpdatedAt { get; set; }
    public string TemblorId { get; set; }
    public string UserId { get; set; }
    public string ProveedorIdentidad { get; set; }
    public DateTimeOffset? ComentarioFecha { get; set; }
    public string UserName { get; set; }
    public string UserProfilePicture { get; set; }
    public string ComentarioTexto { get; set; }
    public bool? ComentarioLoSenti { get; set; }
    public double? Latitud { get; set; }
    public double? Longitud { get; set; }
    public string SuscripcionId { get; set; }
    public int? Magnitud { get; set; }
}

public class Suscripcion
{
    public string Id { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public int? Distancia { get; set; }
    public double? Latitud { get; set; }
    public double? Longitud { get; set; }
    public double? MinGrados { get; set; }
    public string Handle { get; set; }
    public string Enabled { get; set; } = "true";
    public int? Plataforma { get; set; }
    public string AppVersion { get; set; }
    public string Locale { get; set; }
    public Suscripcion Copy() => (Suscripcion)MemberwiseClone();
}

/// <summary>Writes dates in round-trip "O" form in UTC ("...Z", which the app reads as UTC times), reads
/// any parseable date (UTC assumed).</summary>
public class IsoDate : JsonConverter<DateTimeOffset>
{
    public override DateTimeOffset Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) =>
        DateTimeOffset.Parse(r.GetString(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
    public override void Write(Utf8JsonWriter w, DateTimeOffset v, JsonSerializerOptions o) =>
        w.WriteStringValue(v.UtcDateTime.ToString("O", CultureInfo.InvariantCulture));
}

public class Store
{
    public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web)
    {
        ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true, Converters = { new IsoDate() },
        Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping // "+" and accents as they are
    };

    readonly object gate = new();
    readonly List<Temblor> quakes;          // newest first, Comentarios always empty
    readonly List<Comentario> comments = new();
    readonly Dictionary<string, Suscripcion> subs = new();
    readonly HashSet<string> tokens = new();

    public Store(string path)
    {
        quakes = JsonSerializer.Deserialize<List<Temblor>>(File.ReadAllText(path), Json);
        foreach (var q in quakes)
        {
            foreach (var c in q.Comentarios ?? new())
            {
                c.Id ??= NewId();
                c.TemblorId = q.Id;
                c.CreatedAt ??= q.Updated.AddMinutes(5);
                comments.Add(c);
            }
            q.Comentarios = new();
        }
        quakes = quakes.OrderByDescending(q => q.Updated).ToList();
    }

    public static string NewId() => Guid.NewGuid().ToString("N");
    public int Count => quakes.Count;

    /// <summary>Filtered quakes, newest first, after skipping the first <paramref name="skip"/>.</summary>
    /// <summary>Newest first; a page holds at most <paramref name="take"/> quakes.</summary>
    public List<Temblor> Query(Func<Temblor, bool> filter, int skip, bool withComments, int take = int.MaxValue)
    {
        lock (gate) return quakes.Where(filter).Skip(skip).Take(take).Select(q => View(q, withComments)).ToList();
    }

    public Temblor Find(string id)
    {
        lock (gate) return quakes.Where(q => q.Id == id).Select(q => View(q, true)).FirstOrDefault();
    }

    Temblor View(Temblor q, bool withComments)
    {
        var list = comments.Where(c => c.TemblorId == q.Id).ToList();
        var v = q.Copy();
        v.CantidadComentarios = list.Count;
        v.Comentarios = withComments ? list : new();
        return v;
    }

    /// <summary>Stores the comment (new id and createdAt) or returns why it is refused.</summary>
    public string AddComment(Comentario c)
    {
        if (string.IsNullOrEmpty(c.TemblorId)) return "falta temblorId";
        // A signed-in user's comment needs its text; an anonymous report needs its subscription.
        if (string.IsNullOrWhiteSpace(c.ComentarioTexto) && (c.UserName != null || string.IsNullOrEmpty(c.SuscripcionId)))
            return "falta comentarioTexto o suscripcionId";
        lock (gate)
        {
            if (!quakes.Any(q => q.Id == c.TemblorId)) return "temblor desconocido: " + c.TemblorId;
            c.Id = NewId();
            c.CreatedAt = c.UpdatedAt = DateTimeOffset.UtcNow;
            c.ComentarioFecha ??= c.CreatedAt;
            comments.Add(c);
            return null;
        }
    }

    /// <summary>[{ id, cnt }] for the newest quake.</summary>
    public List<object> LastCount()
    {
        lock (gate)
            return quakes.Take(1).Select(q => (object)new { id = q.Id, cnt = comments.Count(c => c.TemblorId == q.Id) }).ToList();
    }

    /// <summary>Updates the subscription with that id, or creates one with a new id when it is missing or unknown.</summary>
    public Suscripcion Register(string id, Action<Suscripcion> apply)
    {
        lock (gate)
        {
            if (id == null || !subs.TryGetValue(id, out var s))
                s = new Suscripcion { Id = NewId(), CreatedAt = DateTimeOffset.UtcNow };
            apply(s);
            s.UpdatedAt = DateTimeOffset.UtcNow;
            subs[s.Id] = s;
            return s.Copy();
        }
    }

    public string IssueToken()
    {
        var t = NewId() + NewId();
        lock (gate) tokens.Add(t);
        return t;
    }

    public bool HasToken(string t)
    {
        lock (gate) return tokens.Contains(t);
    }
}
