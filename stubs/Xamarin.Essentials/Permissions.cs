// Stand-in for Xamarin.Essentials' Permissions, Geolocation and Location (the real package is
// served but throws off-device). A request is granted unless SISMOLOGIA_PERMISSIONS=denied; the
// position comes from SISMOLOGIA_POSITION ("lat,lng"), by default Santiago de Chile.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus { Unknown, Denied, Granted }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message) { }
    }

    /// <summary>Answers are kept with the preferences, as a phone keeps a granted permission.</summary>
    public static class Permissions
    {
        static string Key(Type permission) => "Permissions." + permission.Name;

        public abstract class BasePermission { }

        public class LocationWhenInUse : BasePermission { }

        /// <summary>Unknown until requested.</summary>
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return Task.FromResult(Enum.TryParse(Preferences.Get(Key(typeof(TPermission)), ""), out PermissionStatus s) ? s : PermissionStatus.Unknown);
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            var s = string.Equals(Environment.GetEnvironmentVariable("SISMOLOGIA_PERMISSIONS"), "denied", StringComparison.OrdinalIgnoreCase)
                ? PermissionStatus.Denied : PermissionStatus.Granted;
            Preferences.Set(Key(typeof(TPermission)), s.ToString());
            Console.WriteLine($"[Permissions] {typeof(TPermission).Name} requested: {s}");
            return Task.FromResult(s);
        }
    }

    public class Location
    {
        public Location() { }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public enum GeolocationAccuracy { Default, Lowest, Low, Medium, High, Best }

    public class GeolocationRequest
    {
        public GeolocationRequest() { }

        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout = default)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }

        public TimeSpan Timeout { get; set; }
    }

    public static class Geolocation
    {
        /// <summary>
        /// This stub gives the same fixed position as GetLocationAsync, where Xamarin.Essentials
        /// returns the platform's cached fix, or null when there is none.
        /// </summary>
        public static Task<Location> GetLastKnownLocationAsync() => GetLocationAsync();

        /// <summary>Throws PermissionException unless LocationWhenInUse was granted.</summary>
        public static async Task<Location> GetLocationAsync(GeolocationRequest request = null, CancellationToken cancellationToken = default)
        {
            if (await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() != PermissionStatus.Granted)
                throw new PermissionException("LocationWhenInUse permission was not granted");
            // The request's accuracy and timeout and the cancellation token are ignored in this
            // stub, where Xamarin.Essentials hands them to the platform's location service.
            var parts = (Environment.GetEnvironmentVariable("SISMOLOGIA_POSITION") ?? "-33.4489,-70.6693").Split(',');
            return new Location(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
        }
    }
}
