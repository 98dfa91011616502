// Stand-in for Azure.Core's JSON helpers for generated clients (IUtf8JsonSerializable, the
// Utf8JsonWriter/JsonElement format extensions, Utf8JsonRequestContent, the RequestUriBuilder
// value extensions), which Azure SDK ships as shared source (not in the Azure.Core package, not
// served here). Compiled into Sismologia.Forms. Formats: "O" round-trip, "D" date, "T" time,
// "R" RFC 1123, "U" Unix seconds for dates; "D" Base64, "U" Base64url for bytes.
using System;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Azure.Core
{
    internal interface IUtf8JsonSerializable
    {
        void Write(Utf8JsonWriter writer);
    }

    internal static class TypeFormatters
    {
        public static string ToString(DateTimeOffset value, string format) => format switch
        {
            "O" => value.ToString("O", CultureInfo.InvariantCulture),
            "D" => value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            "T" => value.ToString("HH:mm:ss", CultureInfo.InvariantCulture),
            "R" => value.ToString("R", CultureInfo.InvariantCulture),
            "U" => value.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture),
            _ => throw new ArgumentException($"Format '{format}' is not supported.", nameof(format))
        };

        public static DateTimeOffset ParseDateTimeOffset(string value, string format) => format == "U"
            ? DateTimeOffset.FromUnixTimeSeconds(long.Parse(value, CultureInfo.InvariantCulture))
            : DateTimeOffset.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);

        public static string ToBase64(byte[] value, string format) => format switch
        {
            "D" => Convert.ToBase64String(value),
            "U" => Convert.ToBase64String(value).TrimEnd('=').Replace('+', '-').Replace('/', '_'),
            _ => throw new ArgumentException($"Format '{format}' is not supported.", nameof(format))
        };

        public static byte[] FromBase64(string value, string format)
        {
            if (format == "U")
            {
                value = value.Replace('-', '+').Replace('_', '/');
                value = value.PadRight(value.Length + (4 - value.Length % 4) % 4, '=');
            }
            else if (format != "D")
            {
                throw new ArgumentException($"Format '{format}' is not supported.", nameof(format));
            }
            return Convert.FromBase64String(value);
        }
    }

    internal static class Utf8JsonWriterExtensions
    {
        public static void WriteStringValue(this Utf8JsonWriter writer, DateTimeOffset value, string format) =>
            writer.WriteStringValue(TypeFormatters.ToString(value, format));

        public static void WriteBase64StringValue(this Utf8JsonWriter writer, byte[] value, string format) =>
            writer.WriteStringValue(TypeFormatters.ToBase64(value, format));

        /// <summary>
        /// Writes null, IUtf8JsonSerializable models, strings, bools, the numeric types listed and
        /// DateTimeOffset (in "O" form), and throws NotSupportedException for anything else, lists
        /// and dictionaries included; the Azure SDK helper of this name also writes those, as well
        /// as byte arrays and Guid.
        /// </summary>
        public static void WriteObjectValue(this Utf8JsonWriter writer, object value)
        {
            switch (value)
            {
                case null: writer.WriteNullValue(); break;
                case IUtf8JsonSerializable serializable: serializable.Write(writer); break;
                case string s: writer.WriteStringValue(s); break;
                case bool b: writer.WriteBooleanValue(b); break;
                case int i: writer.WriteNumberValue(i); break;
                case long l: writer.WriteNumberValue(l); break;
                case float f: writer.WriteNumberValue(f); break;
                case double d: writer.WriteNumberValue(d); break;
                case decimal m: writer.WriteNumberValue(m); break;
                case DateTimeOffset dto: writer.WriteStringValue(dto, "O"); break;
                default: throw new NotSupportedException("Not supported type " + value.GetType());
            }
        }
    }

    internal static class JsonElementExtensions
    {
        public static DateTimeOffset GetDateTimeOffset(this JsonElement element, string format) =>
            TypeFormatters.ParseDateTimeOffset(format == "U" && element.ValueKind == JsonValueKind.Number ? element.GetInt64().ToString(CultureInfo.InvariantCulture) : element.GetString(), format);

        public static byte[] GetBytesFromBase64(this JsonElement element, string format) =>
            TypeFormatters.FromBase64(element.GetString(), format);
    }

    internal static class RequestUriBuilderExtensions
    {
        public static void AppendPath(this RequestUriBuilder builder, DateTimeOffset value, string format, bool escape = true) =>
            builder.AppendPath(TypeFormatters.ToString(value, format), escape);

        public static void AppendQuery(this RequestUriBuilder builder, string name, bool value, bool escape = true) =>
            builder.AppendQuery(name, value ? "true" : "false", escape);

        public static void AppendQuery(this RequestUriBuilder builder, string name, int value, bool escape = true) =>
            builder.AppendQuery(name, value.ToString(CultureInfo.InvariantCulture), escape);

        public static void AppendQuery(this RequestUriBuilder builder, string name, float value, bool escape = true) =>
            builder.AppendQuery(name, value.ToString(CultureInfo.InvariantCulture), escape);

        public static void AppendQuery(this RequestUriBuilder builder, string name, double value, bool escape = true) =>
            builder.AppendQuery(name, value.ToString(CultureInfo.InvariantCulture), escape);

        public static void AppendQuery(this RequestUriBuilder builder, string name, DateTimeOffset value, string format, bool escape = true) =>
            builder.AppendQuery(name, TypeFormatters.ToString(value, format), escape);
    }

    /// <summary>A JSON request body written with JsonWriter.</summary>
    internal class Utf8JsonRequestContent : RequestContent
    {
        private readonly MemoryStream _stream = new MemoryStream();

        public Utf8JsonRequestContent()
        {
            JsonWriter = new Utf8JsonWriter(_stream);
        }

        public Utf8JsonWriter JsonWriter { get; }

        public override async Task WriteToAsync(Stream stream, CancellationToken cancellationToken)
        {
            await JsonWriter.FlushAsync(cancellationToken).ConfigureAwait(false);
            await stream.WriteAsync(_stream.GetBuffer(), 0, (int)_stream.Length, cancellationToken).ConfigureAwait(false);
        }

        public override void WriteTo(Stream stream, CancellationToken cancellationToken)
        {
            JsonWriter.Flush();
            stream.Write(_stream.GetBuffer(), 0, (int)_stream.Length);
        }

        public override bool TryComputeLength(out long length)
        {
            length = JsonWriter.BytesCommitted + JsonWriter.BytesPending;
            return true;
        }

        public override void Dispose()
        {
            JsonWriter.Dispose();
            _stream.Dispose();
        }
    }
}
