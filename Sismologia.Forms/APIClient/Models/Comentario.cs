/*
 * Carries one comment record between the app and a JSON API in both directions. Callers fill the
 * settable properties, and the explicit IUtf8JsonSerializable.Write turns them into one JSON
 * object. DeserializeComentario rebuilds an instance from a received JsonElement by collecting
 * each known property into an Optional local and passing them all to the internal constructor.
 * Both directions use the same camelCase keys and the same "O" and "D" format arguments, so the
 * output of Write can be read back by DeserializeComentario. A JSON property that is missing, or
 * present as null, ends up as a null property.
 */
using System;
using System.Text.Json;
using Azure;
using Azure.Core;

namespace Sismologia.Forms.APIClient.Models
{
    /// <summary>
    /// Mutable, with a public parameterless constructor, so a caller can build a comment field by
    /// field before sending it; every property is nullable and starts out null.
    /// </summary>
    public class Comentario : IUtf8JsonSerializable
    {
        public Comentario()
        {
        }

        /// <summary>
        /// Filled only positionally from DeserializeComentario, so the parameter order must match
        /// that call; several neighbours share a type, and swapping two strings, or latitud and
        /// longitud, would compile but silently exchange values.
        /// </summary>
        internal Comentario(string id, DateTimeOffset? createdAt, DateTimeOffset? updatedAt, byte[] version, string temblorId, string userId, string proveedorIdentidad, DateTimeOffset? comentarioFecha, string userName, string userProfilePicture, string comentarioTexto, bool? comentarioLoSenti, float? latitud, float? longitud, string suscripcionId, int? magnitud)
        {
            Id = id;
            CreatedAt = createdAt;
            UpdatedAt = updatedAt;
            Version = version;
            TemblorId = temblorId;
            UserId = userId;
            ProveedorIdentidad = proveedorIdentidad;
            ComentarioFecha = comentarioFecha;
            UserName = userName;
            UserProfilePicture = userProfilePicture;
            ComentarioTexto = comentarioTexto;
            ComentarioLoSenti = comentarioLoSenti;
            Latitud = latitud;
            Longitud = longitud;
            SuscripcionId = suscripcionId;
            Magnitud = magnitud;
        }

        public string Id { get; set; }

        public DateTimeOffset? CreatedAt { get; set; }

        public DateTimeOffset? UpdatedAt { get; set; }

        /// <summary>
        /// Raw bytes in memory; on the wire this is a base64 string, encoded by Write and decoded
        /// by DeserializeComentario.
        /// </summary>
        public byte[] Version { get; set; }

        public string TemblorId { get; set; }

        public string UserId { get; set; }

        public string ProveedorIdentidad { get; set; }

        public DateTimeOffset? ComentarioFecha { get; set; }

        public string UserName { get; set; }

        public string UserProfilePicture { get; set; }

        public string ComentarioTexto { get; set; }

        public bool? ComentarioLoSenti { get; set; }

        /// <summary>
        /// Single precision, so a coordinate keeps only about seven significant digits; further
        /// decimals are rounded when the value is stored.
        /// </summary>
        public float? Latitud { get; set; }

        public float? Longitud { get; set; }

        public string SuscripcionId { get; set; }

        /// <summary>
        /// Whole numbers only: DeserializeComentario reads it with GetInt32, so a JSON value such
        /// as 4.5 raises FormatException instead of being rounded.
        /// </summary>
        public int? Magnitud { get; set; }

        /// <summary>
        /// Explicit interface implementation, reachable only through an IUtf8JsonSerializable
        /// reference. Emits one JSON object with keys in property declaration order, and includes a
        /// key only when Optional.IsDefined accepts the property, so fields left unset are absent
        /// from the output rather than sent as null.
        /// </summary>
        void IUtf8JsonSerializable.Write(Utf8JsonWriter writer)
        {
            writer.WriteStartObject();
            // With the parameterless constructor and no Id assigned, this check keeps the id key
            // out of the object entirely.
            if (Optional.IsDefined(Id))
            {
                if (Id != null)
                {
                    writer.WritePropertyName("id");
                    writer.WriteStringValue(Id);
                }
                else
                {
                    writer.WriteNull("id");
                }
            }
            // CreatedAt has no null branch, so an unset value simply leaves the key out.
            if (Optional.IsDefined(CreatedAt))
            {
                writer.WritePropertyName("createdAt");
                // The "O" round-trip format keeps fractional seconds and the UTC offset, matching
                // the "O" parse in DeserializeComentario.
                writer.WriteStringValue(CreatedAt.Value, "O");
            }
            if (Optional.IsDefined(UpdatedAt))
            {
                if (UpdatedAt != null)
                {
                    writer.WritePropertyName("updatedAt");
                    writer.WriteStringValue(UpdatedAt.Value, "O");
                }
                else
                {
                    writer.WriteNull("updatedAt");
                }
            }
            // The byte array goes out as a base64 string, using the same "D" argument that
            // DeserializeComentario decodes with.
            if (Optional.IsDefined(Version))
            {
                if (Version != null)
                {
                    writer.WritePropertyName("version");
                    writer.WriteBase64StringValue(Version, "D");
                }
                else
                {
                    writer.WriteNull("version");
                }
            }
            if (Optional.IsDefined(TemblorId))
            {
                if (TemblorId != null)
                {
                    writer.WritePropertyName("temblorId");
                    writer.WriteStringValue(TemblorId);
                }
                else
                {
                    writer.WriteNull("temblorId");
                }
            }
            if (Optional.IsDefined(UserId))
            {
                if (UserId != null)
                {
                    writer.WritePropertyName("userId");
                    writer.WriteStringValue(UserId);
                }
                else
                {
                    writer.WriteNull("userId");
                }
            }
            if (Optional.IsDefined(ProveedorIdentidad))
            {
                if (ProveedorIdentidad != null)
                {
                    writer.WritePropertyName("proveedorIdentidad");
                    writer.WriteStringValue(ProveedorIdentidad);
                }
                else
                {
                    writer.WriteNull("proveedorIdentidad");
                }
            }
            // Follows the same pattern as CreatedAt: written in "O" format when set, omitted
            // otherwise.
            if (Optional.IsDefined(ComentarioFecha))
            {
                writer.WritePropertyName("comentarioFecha");
                writer.WriteStringValue(ComentarioFecha.Value, "O");
            }
            if (Optional.IsDefined(UserName))
            {
                if (UserName != null)
                {
                    writer.WritePropertyName("userName");
                    writer.WriteStringValue(UserName);
                }
                else
                {
                    writer.WriteNull("userName");
                }
            }
            if (Optional.IsDefined(UserProfilePicture))
            {
                if (UserProfilePicture != null)
                {
                    writer.WritePropertyName("userProfilePicture");
                    writer.WriteStringValue(UserProfilePicture);
                }
                else
                {
                    writer.WriteNull("userProfilePicture");
                }
            }
            if (Optional.IsDefined(ComentarioTexto))
            {
                if (ComentarioTexto != null)
                {
                    writer.WritePropertyName("comentarioTexto");
                    writer.WriteStringValue(ComentarioTexto);
                }
                else
                {
                    writer.WriteNull("comentarioTexto");
                }
            }
            // Written as a JSON true or false literal, never as a string.
            if (Optional.IsDefined(ComentarioLoSenti))
            {
                writer.WritePropertyName("comentarioLoSenti");
                writer.WriteBooleanValue(ComentarioLoSenti.Value);
            }
            // Latitud and Longitud are written as JSON numbers from their float values, so they
            // carry at most single precision.
            if (Optional.IsDefined(Latitud))
            {
                if (Latitud != null)
                {
                    writer.WritePropertyName("latitud");
                    writer.WriteNumberValue(Latitud.Value);
                }
                else
                {
                    writer.WriteNull("latitud");
                }
            }
            if (Optional.IsDefined(Longitud))
            {
                if (Longitud != null)
                {
                    writer.WritePropertyName("longitud");
                    writer.WriteNumberValue(Longitud.Value);
                }
                else
                {
                    writer.WriteNull("longitud");
                }
            }
            if (Optional.IsDefined(SuscripcionId))
            {
                if (SuscripcionId != null)
                {
                    writer.WritePropertyName("suscripcionId");
                    writer.WriteStringValue(SuscripcionId);
                }
                else
                {
                    writer.WriteNull("suscripcionId");
                }
            }
            // Written as a JSON integer, which DeserializeComentario can read back with GetInt32.
            if (Optional.IsDefined(Magnitud))
            {
                if (Magnitud != null)
                {
                    writer.WritePropertyName("magnitud");
                    writer.WriteNumberValue(Magnitud.Value);
                }
                else
                {
                    writer.WriteNull("magnitud");
                }
            }
            // Closes the object opened at the start; the two calls must stay paired or the writer
            // is left with an unbalanced object.
            writer.WriteEndObject();
        }

        /// <summary>
        /// Expects element to be a JSON object, since EnumerateObject throws
        /// InvalidOperationException for any other kind. Keys are matched by exact, case-sensitive
        /// name, and keys not listed here are ignored. If a key appears twice, the later value
        /// wins, because each branch just reassigns its local.
        /// </summary>
        internal static Comentario DeserializeComentario(JsonElement element)
        {
            // Every local starts undefined, and a key missing from the JSON leaves it that way;
            // the final Value or ToNullable call then yields null.
            Optional<string> id = default;
            // Value-type fields with a non-nullable Optional skip JSON null instead of storing it,
            // so for them null and missing reach the constructor identically.
            Optional<DateTimeOffset> createdAt = default;
            Optional<DateTimeOffset?> updatedAt = default;
            Optional<byte[]> version = default;
            Optional<string> temblorId = default;
            Optional<string> userId = default;
            Optional<string> proveedorIdentidad = default;
            Optional<DateTimeOffset> comentarioFecha = default;
            Optional<string> userName = default;
            Optional<string> userProfilePicture = default;
            Optional<string> comentarioTexto = default;
            Optional<bool> comentarioLoSenti = default;
            Optional<float?> latitud = default;
            Optional<float?> longitud = default;
            Optional<string> suscripcionId = default;
            Optional<int?> magnitud = default;
            // A single pass over the properties, each branch ending in continue, so at most one
            // branch handles any property.
            foreach (var property in element.EnumerateObject())
            {
                if (property.NameEquals("id"))
                {
                    // A JSON null stores an explicit null string; the resulting property is null
                    // whether the key was null or absent.
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        id = null;
                        continue;
                    }
                    // GetString throws InvalidOperationException when the value is not a JSON
                    // string, for example a numeric id.
                    id = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("createdAt"))
                {
                    // Null is skipped rather than assigned because createdAt holds a non-nullable
                    // DateTimeOffset; leaving it undefined makes ToNullable return null.
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    createdAt = property.Value.GetDateTimeOffset("O");
                    continue;
                }
                if (property.NameEquals("updatedAt"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        // updatedAt is declared with a nullable type, so a JSON null can be stored
                        // directly.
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
                    // Decodes the base64 text back into the byte array that Write encoded.
                    version = property.Value.GetBytesFromBase64("D");
                    continue;
                }
                if (property.NameEquals("temblorId"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        temblorId = null;
                        continue;
                    }
                    temblorId = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("userId"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        userId = null;
                        continue;
                    }
                    userId = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("proveedorIdentidad"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        proveedorIdentidad = null;
                        continue;
                    }
                    proveedorIdentidad = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("comentarioFecha"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    comentarioFecha = property.Value.GetDateTimeOffset("O");
                    continue;
                }
                if (property.NameEquals("userName"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        userName = null;
                        continue;
                    }
                    userName = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("userProfilePicture"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        userProfilePicture = null;
                        continue;
                    }
                    userProfilePicture = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("comentarioTexto"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        comentarioTexto = null;
                        continue;
                    }
                    comentarioTexto = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("comentarioLoSenti"))
                {
                    // Null leaves the flag undefined, which ToNullable turns into a null property
                    // rather than false.
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    // GetBoolean accepts only true or false literals; a string such as "true"
                    // throws InvalidOperationException.
                    comentarioLoSenti = property.Value.GetBoolean();
                    continue;
                }
                if (property.NameEquals("latitud"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        latitud = null;
                        continue;
                    }
                    // GetSingle parses the number into a float, dropping digits beyond single
                    // precision.
                    latitud = property.Value.GetSingle();
                    continue;
                }
                if (property.NameEquals("longitud"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        longitud = null;
                        continue;
                    }
                    longitud = property.Value.GetSingle();
                    continue;
                }
                if (property.NameEquals("suscripcionId"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        suscripcionId = null;
                        continue;
                    }
                    suscripcionId = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("magnitud"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        magnitud = null;
                        continue;
                    }
                    // GetInt32 throws FormatException for fractional or out-of-range numbers, such
                    // as 4.5.
                    magnitud = property.Value.GetInt32();
                    continue;
                }
            }
            // Value-type locals go through ToNullable, which maps an undefined local to null.
            // Reference-type locals pass their Value, which is null when the key was absent. The
            // positional order must mirror the internal constructor.
            return new Comentario(id.Value, Optional.ToNullable(createdAt), Optional.ToNullable(updatedAt), version.Value, temblorId.Value, userId.Value, proveedorIdentidad.Value, Optional.ToNullable(comentarioFecha), userName.Value, userProfilePicture.Value, comentarioTexto.Value, Optional.ToNullable(comentarioLoSenti), Optional.ToNullable(latitud), Optional.ToNullable(longitud), suscripcionId.Value, Optional.ToNullable(magnitud));
        }
    }
}
