/*
 * Read-only record built from a JSON object by DeserializeSuscripcion. The method walks the
 * object's properties once, collects each known key into an Optional local, and hands all of them
 * to the internal constructor. Nothing here writes JSON, so instances only come from parsed input.
 * A key that is missing or null yields a null property, and unmatched keys are ignored. Values of
 * the wrong JSON kind make the System.Text.Json getters throw rather than produce null.
 */
using System;
using System.Text.Json;
using Azure;
using Azure.Core;

namespace Sismologia.Forms.APIClient.Models
{
    /// <summary>
    /// Properties are get-only and both constructors are internal, so code outside this assembly
    /// receives instances but cannot construct or change them through normal calls.
    /// </summary>
    public class Suscripcion
    {
        internal Suscripcion()
        {
        }

        /// <summary>
        /// Called positionally from DeserializeSuscripcion. Reordering parameters of the same type,
        /// such as the three doubles or the three ints, would still compile but silently swap
        /// values.
        /// </summary>
        internal Suscripcion(string id, DateTimeOffset? createdAt, DateTimeOffset? updatedAt, byte[] version, int? distancia, double? latitud, double? longitud, double? minGrados, string handle, string enabled, int? notifications, int? retry, int? plataforma, string appVersion, string locale)
        {
            Id = id;
            CreatedAt = createdAt;
            UpdatedAt = updatedAt;
            Version = version;
            Distancia = distancia;
            Latitud = latitud;
            Longitud = longitud;
            MinGrados = minGrados;
            Handle = handle;
            Enabled = enabled;
            Notifications = notifications;
            Retry = retry;
            Plataforma = plataforma;
            AppVersion = appVersion;
            Locale = locale;
        }

        public string Id { get; }

        public DateTimeOffset? CreatedAt { get; }

        public DateTimeOffset? UpdatedAt { get; }

        /// <summary>
        /// Bytes decoded from a base64 string in the JSON.
        /// </summary>
        public byte[] Version { get; }

        public int? Distancia { get; }

        /// <summary>
        /// Double precision, unlike the float coordinates on Comentario, so copying a value from
        /// here into Comentario narrows it.
        /// </summary>
        public double? Latitud { get; }

        public double? Longitud { get; }

        public double? MinGrados { get; }

        public string Handle { get; }

        /// <summary>
        /// Kept as raw text; nothing here converts it to a boolean.
        /// </summary>
        public string Enabled { get; }

        public int? Notifications { get; }

        public int? Retry { get; }

        public int? Plataforma { get; }

        public string AppVersion { get; }

        public string Locale { get; }

        /// <summary>
        /// Requires an object element, since EnumerateObject throws otherwise. Matching is exact
        /// and case-sensitive, and a repeated key overwrites the earlier value.
        /// </summary>
        internal static Suscripcion DeserializeSuscripcion(JsonElement element)
        {
            // A local left undefined because its key is absent makes the matching property null.
            Optional<string> id = default;
            Optional<DateTimeOffset> createdAt = default;
            Optional<DateTimeOffset?> updatedAt = default;
            Optional<byte[]> version = default;
            // Value-type locals declared non-nullable skip JSON null instead of storing it, and
            // ToNullable later maps the undefined local to null.
            Optional<int> distancia = default;
            Optional<double> latitud = default;
            Optional<double> longitud = default;
            Optional<double> minGrados = default;
            Optional<string> handle = default;
            Optional<string> enabled = default;
            Optional<int> notifications = default;
            Optional<int> retry = default;
            // Unlike the other ints, plataforma is declared nullable, so JSON null is stored
            // directly; either way the property ends up null.
            Optional<int?> plataforma = default;
            Optional<string> appVersion = default;
            Optional<string> locale = default;
            foreach (var property in element.EnumerateObject())
            {
                if (property.NameEquals("id"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        id = null;
                        continue;
                    }
                    id = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("createdAt"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    // Parsed with the "O" round-trip format, the same format Comentario uses for
                    // its timestamps.
                    createdAt = property.Value.GetDateTimeOffset("O");
                    continue;
                }
                if (property.NameEquals("updatedAt"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        updatedAt = null;
                        continue;
                    }
                    updatedAt = property.Value.GetDateTimeOffset("O");
                    continue;
                }
                if (property.NameEquals("version"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        version = null;
                        continue;
                    }
                    // Decodes the base64 text into the byte array exposed as Version.
                    version = property.Value.GetBytesFromBase64("D");
                    continue;
                }
                if (property.NameEquals("distancia"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    // GetInt32 requires a whole number within Int32 range, so a distance such as
                    // 12.5 throws FormatException.
                    distancia = property.Value.GetInt32();
                    continue;
                }
                if (property.NameEquals("latitud"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    // GetDouble accepts both integer and decimal JSON numbers, so 10 and 10.5 both
                    // parse.
                    latitud = property.Value.GetDouble();
                    continue;
                }
                if (property.NameEquals("longitud"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    longitud = property.Value.GetDouble();
                    continue;
                }
                if (property.NameEquals("minGrados"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    minGrados = property.Value.GetDouble();
                    continue;
                }
                if (property.NameEquals("handle"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        handle = null;
                        continue;
                    }
                    handle = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("enabled"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        enabled = null;
                        continue;
                    }
                    // enabled must be a JSON string; a boolean literal such as true makes
                    // GetString throw InvalidOperationException.
                    enabled = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("notifications"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    // Same integer rule as distancia: a fractional value throws instead of being
                    // truncated.
                    notifications = property.Value.GetInt32();
                    continue;
                }
                if (property.NameEquals("retry"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    retry = property.Value.GetInt32();
                    continue;
                }
                if (property.NameEquals("plataforma"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        plataforma = null;
                        continue;
                    }
                    plataforma = property.Value.GetInt32();
                    continue;
                }
                if (property.NameEquals("appVersion"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        appVersion = null;
                        continue;
                    }
                    appVersion = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("locale"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        locale = null;
                        continue;
                    }
                    locale = property.Value.GetString();
                    continue;
                }
            }
            // Value-type locals go through ToNullable and reference-type locals pass their Value,
            // both giving null when undefined. The argument order mirrors the constructor's
            // parameter order.
            return new Suscripcion(id.Value, Optional.ToNullable(createdAt), Optional.ToNullable(updatedAt), version.Value, Optional.ToNullable(distancia), Optional.ToNullable(latitud), Optional.ToNullable(longitud), Optional.ToNullable(minGrados), handle.Value, enabled.Value, Optional.ToNullable(notifications), Optional.ToNullable(retry), Optional.ToNullable(plataforma), appVersion.Value, locale.Value);
        }
    }
}
