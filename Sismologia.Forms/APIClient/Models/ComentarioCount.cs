/*
 * Read-only pair of an id and a count, built from a JSON object by DeserializeComentarioCount
 * through the internal constructor. It has no serializer, so instances only flow from parsed JSON
 * to callers. A missing or null "cnt" leaves Cnt null rather than zero, unknown keys are ignored,
 * and a repeated key keeps its last value.
 */
using System.Text.Json;
using Azure;
using Azure.Core;

namespace Sismologia.Forms.APIClient.Models
{
    public class ComentarioCount
    {
        internal ComentarioCount()
        {
        }

        internal ComentarioCount(string id, int? cnt)
        {
            Id = id;
            Cnt = cnt;
        }

        public string Id { get; }

        public int? Cnt { get; }

        internal static ComentarioCount DeserializeComentarioCount(JsonElement element)
        {
            Optional<string> id = default;
            Optional<int> cnt = default;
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
                if (property.NameEquals("cnt"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    // GetInt32 throws FormatException for a fractional or out-of-range count.
                    cnt = property.Value.GetInt32();
                    continue;
                }
            }
            return new ComentarioCount(id.Value, Optional.ToNullable(cnt));
        }
    }
}
