// Stand-in for Xamarin.Essentials' Preferences (the real package is served but throws off-device).
// Values keep their type and live in FileSystem.AppDataDirectory/preferences.json, so a second
// start of the app sees them. A DateTime is stored as DateTime.ToBinary().
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Xamarin.Essentials' Clear(string) takes a shared container name and empties that whole
    /// container. This stub takes the argument as a key and removes only that one entry. It also
    /// has no sharedName overloads of Get, Set or ContainsKey, and no long or float overloads.
    /// </summary>
    public static class Preferences
    {
        static readonly object Gate = new object();
        static Dictionary<string, object> _values;
        static string _file;

        public static bool ContainsKey(string key) { lock (Gate) return Load().ContainsKey(key); }

        /// <summary>Removes the one key.</summary>
        public static void Clear(string key) => Put(key, null);

        public static string Get(string key, string defaultValue) => Read(key, defaultValue);
        public static int Get(string key, int defaultValue) => Read(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue);
        public static double Get(string key, double defaultValue) => Read(key, defaultValue);
        public static DateTime Get(string key, DateTime defaultValue) => Read(key, defaultValue);

        /// <summary>A null string removes the key.</summary>
        public static void Set(string key, string value) => Put(key, value);
        public static void Set(string key, int value) => Put(key, value);
        public static void Set(string key, bool value) => Put(key, value);
        public static void Set(string key, double value) => Put(key, value);
        public static void Set(string key, DateTime value) => Put(key, value);

        // A value stored with another type reads as the default.
        static T Read<T>(string key, T defaultValue)
        {
            lock (Gate) return Load().TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        }

        static void Put(string key, object value)
        {
            lock (Gate)
            {
                var values = Load();
                if (value == null) values.Remove(key); else values[key] = value;
                using (var stream = File.Create(_file + ".tmp"))
                using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (var p in values)
                    {
                        w.WriteStartObject(p.Key);
                        w.WriteString("type", p.Value.GetType().Name);
                        w.WriteString("value", p.Value is DateTime d ? d.ToBinary().ToString(CultureInfo.InvariantCulture) : Convert.ToString(p.Value, CultureInfo.InvariantCulture));
                        w.WriteEndObject();
                    }
                    w.WriteEndObject();
                }
                File.Move(_file + ".tmp", _file, true);
            }
        }

        // Loaded once per file (the folder follows SISMOLOGIA_DATA); an unreadable file counts as empty.
        static Dictionary<string, object> Load()
        {
            var file = Path.Combine(FileSystem.AppDataDirectory, "preferences.json");
            if (_values != null && file == _file) return _values;
            _file = file;
            _values = new Dictionary<string, object>();
            if (!File.Exists(file)) return _values;
            try
            {
                using var doc = JsonDocument.Parse(File.ReadAllBytes(file));
                foreach (var p in doc.RootElement.EnumerateObject())
                {
                    var s = p.Value.GetProperty("value").GetString();
                    object v = p.Value.GetProperty("type").GetString() switch
                    {
                        "String" => s,
                        "Int32" => int.Parse(s, CultureInfo.InvariantCulture),
                        "Boolean" => bool.Parse(s),
                        "Double" => double.Parse(s, CultureInfo.InvariantCulture),
                        "DateTime" => DateTime.FromBinary(long.Parse(s, CultureInfo.InvariantCulture)),
                        _ => null
                    };
                    if (v != null) _values[p.Name] = v;
                }
            }
            catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidOperationException || e is KeyNotFoundException)
            {
                Console.Error.WriteLine($"[Preferences] {file} unreadable, starting empty: {e.Message}");
            }
            return _values;
        }
    }
}
