/*
 * Tracks whether ads show, and gates full-screen ads on that state. CheckAdsVisible connects to
 * billing with this service as the purchase listener, then reads whether the ad removal is bought.
 * ItemPurchased hides ads when the removal is bought later.
 */
using System.Threading.Tasks;
using Prism.Mvvm;
using Sismologia.Forms.Interfaces;
using Sismologia.Forms.Models;

namespace Sismologia.Forms.Services
{
    /// <summary>
    /// Ads show until the store reports the ad removal as bought; the pages bind AdsVisible.
    /// </summary>
    public class AdsService : BindableBase, IAdsService, IPurchaseListener
    {
        private readonly IInAppBillingHelper _billing;
        private readonly INativeAdsService _nativeAds;
        /// <summary>
        /// Starts true, so ads show until the store has been asked.
        /// </summary>
        private bool _adsVisible = true;

        public AdsService(IInAppBillingHelper billing, INativeAdsService nativeAds)
        {
            _billing = billing;
            _nativeAds = nativeAds;
        }

        public bool AdsVisible
        {
            get => _adsVisible;
            // The private setter lets only the store checks change it; SetProperty notifies bound
            // pages only when the value changes.
            private set => SetProperty(ref _adsVisible, value);
        }

        public async Task CheckAdsVisible()
        {
            await _billing.Connect(this);
            AdsVisible = !_billing.EstaComprado(PurchaseType.RemoveAds);
        }

        public void ItemPurchased(PurchaseType p)
        {
            if (p == PurchaseType.RemoveAds)
                AdsVisible = false;
        }

        public void PedirAdFullScreen()
        {
            if (AdsVisible)
                _nativeAds.PedirAdFullScreen();
        }

        public Task MostrarAdFullScreen()
        {
            // Returns a completed task when ads are hidden, so callers can always await the
            // result.
            return AdsVisible ? _nativeAds.MostrarAdFullScreen() : Task.CompletedTask;
        }
    }
}
