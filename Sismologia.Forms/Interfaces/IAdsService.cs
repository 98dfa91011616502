/*
 * Ad visibility and full-screen ads; AdsService gates both on the ad-removal purchase.
 */
using System.Threading.Tasks;

namespace Sismologia.Forms.Interfaces
{
    public interface IAdsService
    {
        bool AdsVisible { get; }
        Task CheckAdsVisible();
        void PedirAdFullScreen();
        Task MostrarAdFullScreen();
    }
}
