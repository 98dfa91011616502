/*
 * Keeps at most one interstitial ad loaded in advance and shows it on request. PedirAdFullScreen
 * starts a load. The nested Callback then stores the loaded ad or just clears the loading flag.
 * MostrarAdFullScreen hands out the stored ad once and then asks for the next one.
 */
using System.Threading.Tasks;
using Android.Gms.Ads;
using Android.Gms.Ads.Interstitial;
using Android.Util;
using Sismologia.Forms.Interfaces;

namespace Sismologia.Forms.Droid.Services
{
    /// <summary>
    /// Full-screen (interstitial) ads, loaded ahead through the Hack loader and shown when asked;
    /// each one shown is replaced by a new request.
    /// </summary>
    public class GoogleNativeAdsService : INativeAdsService
    {
        private const string TAG = "GoogleNativeAdsService";
        private const string AdUnitId = "ca-app-pub-0000000000000000/0000000001";

        private InterstitialAd _ad;
        private bool _cargando;

        public void PedirAdFullScreen()
        {
            // Skips a new load while an ad is stored or a load is in flight, so repeated calls
            // send a single request.
            if (_ad != null || _cargando)
                return;
            _cargando = true;
            Android.Gms.Ads.Hack.InterstitialAd.Load(Xamarin.Forms.Forms.Context, AdUnitId, new AdRequest.Builder().Build(), new Callback(this));
        }

        public Task MostrarAdFullScreen()
        {
            // The field is cleared before showing, so the same ad is never shown twice and the
            // following request is not blocked by it.
            var ad = _ad;
            _ad = null;
            if (ad != null)
                ad.Show(Xamarin.Forms.Forms.Context as Android.App.Activity);
            PedirAdFullScreen();
            return Task.CompletedTask;
        }

        private class Callback : InterstitialAdLoadCallback
        {
            private readonly GoogleNativeAdsService _owner;

            public Callback(GoogleNativeAdsService owner)
            {
                _owner = owner;
            }

            public override void OnAdLoaded(Java.Lang.Object p0)
            {
                // Both callbacks reset _cargando; without this, no later load could ever start.
                _owner._cargando = false;
                // A loaded object of any other type leaves _ad null.
                _owner._ad = p0 as InterstitialAd;
            }

            public override void OnAdFailedToLoad(LoadAdError p0)
            {
                _owner._cargando = false;
                Log.Info(TAG, "Interstitial: " + p0?.Message);
            }
        }
    }
}
