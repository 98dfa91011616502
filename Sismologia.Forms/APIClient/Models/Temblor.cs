/*
 * Holds one quake as the service returns it and builds it from a JSON object. DeserializeTemblor
 * walks the object's properties once and collects each known field into an Optional. It then
 * passes them all to the full constructor, where Optionals that were never set become null values
 * and an empty comment list. Properties with names it does not know are ignored.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using Azure;
using Azure.Core;

namespace Sismologia.Forms.APIClient.Models
{
    /// <summary>
    /// Read-only quake as the service returns it, with its comments when they were asked for.
    /// </summary>
    public class Temblor
    {
        /// <summary>
        /// Leaves every field null except Comentarios, which starts as an empty list so callers can
        /// enumerate it without a null check.
        /// </summary>
        internal Temblor()
        {
            Comentarios = new List<Comentario>();
        }

        /// <summary>
        /// Stores each argument as given, including the comentarios list, which the caller supplies
        /// already built.
        /// </summary>
        internal Temblor(string id, DateTimeOffset? updated, string title, double? latitud, double? longitud, double? profundidad, double? magnitud, string url, int? agencia, int? cantidadComentarios, IReadOnlyList<Comentario> comentarios)
        {
            Id = id;
            Updated = updated;
            Title = title;
            Latitud = latitud;
            Longitud = longitud;
            Profundidad = profundidad;
            Magnitud = magnitud;
            Url = url;
            Agencia = agencia;
            CantidadComentarios = cantidadComentarios;
            Comentarios = comentarios;
        }

        public string Id { get; }

        public DateTimeOffset? Updated { get; }

        public string Title { get; }

        public double? Latitud { get; }

        public double? Longitud { get; }

        public double? Profundidad { get; }

        public double? Magnitud { get; }

        public string Url { get; }

        /// <summary> 0 = USGS, 1 = Chile, 2 = Mexico. </summary>
        public int? Agencia { get; }

        /// <summary>
        /// Read independently of the comentarios array, so this count can be set while Comentarios
        /// is empty, for example when comments were not requested.
        /// </summary>
        public int? CantidadComentarios { get; }

        /// <summary> Empty when the service sent no comments. </summary>
        public IReadOnlyList<Comentario> Comentarios { get; }

        /// <summary>
        /// Reads a single JSON object and does not check it for required fields. A document holding
        /// only {"id":"x"} yields a Temblor whose other values are all null and whose comment list
        /// is empty.
        /// </summary>
        internal static Temblor DeserializeTemblor(JsonElement element)
        {
            Optional<string> id = default;
            Optional<DateTimeOffset> updated = default;
            Optional<string> title = default;
            Optional<double> latitud = default;
            Optional<double> longitud = default;
            Optional<double> profundidad = default;
            Optional<double> magnitud = default;
            Optional<string> url = default;
            Optional<int> agencia = default;
            Optional<int> cantidadComentarios = default;
            Optional<IReadOnlyList<Comentario>> comentarios = default;
            // Names are matched exactly, with case mattering. If a name appears twice, the later
            // value overwrites the earlier one.
            foreach (var property in element.EnumerateObject())
            {
                if (property.NameEquals("id"))
                {
                    // For string fields, a JSON null is stored explicitly as null. For numeric and
                    // date fields, the branch below simply skips the property.
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        id = null;
                        continue;
                    }
                    id = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("updated"))
                {
                    // Skipping leaves the Optional unset, which ToNullable later turns into a null
                    // Updated.
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    // Expects the round-trip "O" form, for example
                    // "2021-03-04T05:06:07.0000000+00:00"; text in another form raises an
                    // exception here.
                    updated = property.Value.GetDateTimeOffset("O");
                    continue;
                }
                if (property.NameEquals("title"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        title = null;
                        continue;
                    }
                    title = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("latitud"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    // GetDouble throws if the value is not a JSON number, so a quoted "33.5" fails
                    // instead of being parsed.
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
                if (property.NameEquals("profundidad"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    profundidad = property.Value.GetDouble();
                    continue;
                }
                if (property.NameEquals("magnitud"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    magnitud = property.Value.GetDouble();
                    continue;
                }
                if (property.NameEquals("url"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        url = null;
                        continue;
                    }
                    url = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("agencia"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    // GetInt32 throws when the number does not fit an Int32, for example 2.5.
                    agencia = property.Value.GetInt32();
                    continue;
                }
                if (property.NameEquals("cantidadComentarios"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    cantidadComentarios = property.Value.GetInt32();
                    continue;
                }
                if (property.NameEquals("comentarios"))
                {
                    // A null list is read like a missing one: Comentarios is then empty.
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    // Each element goes through Comentario's own deserializer. An empty array
                    // gives an empty list rather than null.
                    List<Comentario> array = new List<Comentario>();
                    foreach (var item in property.Value.EnumerateArray())
                    {
                        array.Add(Comentario.DeserializeComentario(item));
                    }
                    comentarios = array;
                    continue;
                }
            }
            // Values that were skipped or absent reach the constructor as null through ToNullable,
            // and an unset comment list reaches it as an empty list through ToList.
            return new Temblor(id.Value, Optional.ToNullable(updated), title.Value, Optional.ToNullable(latitud), Optional.ToNullable(longitud), Optional.ToNullable(profundidad), Optional.ToNullable(magnitud), url.Value, Optional.ToNullable(agencia), Optional.ToNullable(cantidadComentarios), Optional.ToList(comentarios));
        }
    }
}
