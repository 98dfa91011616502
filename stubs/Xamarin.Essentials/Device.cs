// Stand-in for Xamarin.Essentials' device information and device actions (the real package is
// served but throws off-device). Dialer, launcher, browser, map and share write what they were
// asked to the console; the device is an Android 13 phone.
using System;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string _name;

        DevicePlatform(string name) => _name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public static DevicePlatform UWP { get; } = new DevicePlatform("UWP");

        public bool Equals(DevicePlatform other) => _name == other._name;
        public override bool Equals(object obj) => obj is DevicePlatform p && Equals(p);
        public override int GetHashCode() => _name?.GetHashCode() ?? 0;
        public override string ToString() => _name ?? "";
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static Version Version { get; } = new Version(13, 0);
    }

    public static class AppInfo
    {
        /// <summary>
        /// This stub reads the entry assembly's version, cut to three parts (1.0.0 when it has
        /// none), where Xamarin.Essentials reads the installed package's version name.
        /// </summary>
        public static string VersionString => (Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0)).ToString(3);
    }

    public static class VersionTracking
    {
        const string Key = "VersionTracking.Launched";
        static bool? _first;

        /// <summary>True in the first process that asks on this app data folder.</summary>
        public static bool IsFirstLaunchEver { get { Track(); return _first.Value; } }

        public static void Track()
        {
            if (_first != null) return;
            _first = !Preferences.ContainsKey(Key);
            Preferences.Set(Key, AppInfo.VersionString);
        }
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(Location location, MapLaunchOptions options) =>
            DeviceActions.Say("Map", $"{options?.Name} {location.Latitude.ToString(CultureInfo.InvariantCulture)},{location.Longitude.ToString(CultureInfo.InvariantCulture)}");
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => DeviceActions.Say("PhoneDialer", number);
    }

    public static class Launcher
    {
        /// <summary>
        /// Only mailto:, tel:, http: and https: give true in this stub, and null gives false.
        /// Xamarin.Essentials asks the platform whether an app can open the URI, and throws on
        /// null.
        /// </summary>
        public static Task<bool> CanOpenAsync(string uri) => Task.FromResult(
            uri != null && (uri.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase) || uri.StartsWith("tel:", StringComparison.OrdinalIgnoreCase)
                || uri.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || uri.StartsWith("https://", StringComparison.OrdinalIgnoreCase)));

        public static Task OpenAsync(string uri) => DeviceActions.Say("Launcher", uri);
    }

    public static class Browser
    {
        public static Task OpenAsync(Uri uri) => DeviceActions.Say("Browser", uri?.ToString());
        public static Task OpenAsync(string uri) => DeviceActions.Say("Browser", uri);
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Uri { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request) =>
            DeviceActions.Say("Share", $"{request.Title} | {request.Text} | {request.Uri}");
    }

    static class DeviceActions
    {
        internal static Task Say(string what, string text)
        {
            Console.WriteLine($"[{what}] {text}");
            return Task.CompletedTask;
        }
    }
}
