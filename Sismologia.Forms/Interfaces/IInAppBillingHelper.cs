/*
 * Store access for the ad-removal purchase: AdsService connects, passing itself as
 * IPurchaseListener, then asks EstaComprado, and ItemPurchased reports purchases made later.
 */
using System.Threading.Tasks;
using Sismologia.Forms.Models;

namespace Sismologia.Forms.Interfaces
{
    public interface IInAppBillingHelper
    {
        Task<bool> Connect(IPurchaseListener pl);
        bool EstaComprado(PurchaseType p);
        Task<bool> Comprar(PurchaseType p);
        void Disconnect();
        Task<string> ObtenerValorSuscripcion();
    }

    public interface IPurchaseListener
    {
        void ItemPurchased(PurchaseType p);
    }
}
