using System;
using System.Threading.Tasks;
using Sismologia.Forms.Interfaces;
using Xamarin.Essentials;

namespace Sismologia.Forms.Droid.Services
{
    /// <summary>
    /// The device's position from the location services; any failure (no permission, services
    /// off, no fix) is raised as NativeLocationServicesException.
    /// </summary>
    public class GoogleLocationService : ILocationService
    {
        public async Task<Location> ObtenerUbicacion()
        {
            try
            {
                var location = await Geolocation.GetLastKnownLocationAsync()
                    ?? await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium));
                return location ?? throw new NativeLocationServicesException("Sin ubicación");
            }
            catch (NativeLocationServicesException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new NativeLocationServicesException(ex.Message);
            }
        }
    }
}
