using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Sismologia.Forms.Interfaces
{
    /// <summary>
    /// Implemented by each platform head; failures are raised as NativeLocationServicesException.
    /// </summary>
    public interface ILocationService
    {
        Task<Location> ObtenerUbicacion();
    }
}
