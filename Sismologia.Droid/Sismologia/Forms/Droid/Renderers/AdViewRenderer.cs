/*
 * Renders the shared AdControlView as a Google Mobile Ads AdView on Android. When an element is
 * attached, OnElementChanged builds one AdView, maps the element's AdSize to a native size and
 * starts loading an ad. It then sets a matching HeightRequest on the Forms element and installs
 * the AdView as the native control. Any size without a fixed mapping falls back to an anchored
 * adaptive banner sized to the screen width.
 */
using Sismologia.Forms.Controls;
using Android.Gms.Ads;
using Android.Gms.Ads.Mediation.Admob;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;
using Context = Android.Content.Context;

[assembly: ExportRenderer(typeof(AdControlView), typeof(Sismologia.Forms.Droid.Renderers.AdViewRenderer))]

namespace Sismologia.Forms.Droid.Renderers
{
    public class AdViewRenderer : ViewRenderer<AdControlView, global::Android.Gms.Ads.AdView>
    {
        /// <summary>
        /// Cached native view: CreateNativeAdControl builds it once and returns the same instance
        /// on later calls, and OnElementChanged passes it to SetNativeControl.
        /// </summary>
        private global::Android.Gms.Ads.AdView adView;
        private Context _ctx;
        private static bool _isSdkInitialized;

        [Preserve]
        public AdViewRenderer(Context ctx) : base(ctx)
        {
            _ctx = ctx;

            if (!_isSdkInitialized)
            {
                _isSdkInitialized = true;
            }


        }

        string adUnitId = string.Empty;

        /// <summary>
        /// Reads Element.AdSize, so it must run after base.OnElementChanged has assigned Element.
        /// AdUnitId and AdSize are both assigned before LoadAd, which the Mobile Ads SDK requires
        /// before a request.
        /// </summary>
        private global::Android.Gms.Ads.AdView CreateNativeAdControl()
        {
            if (adView != null) { return adView; }

            adUnitId = "ca-app-pub-0000000000000000/0000000000";
            adView = new global::Android.Gms.Ads.AdView(_ctx);
            adView.AdUnitId = adUnitId;
            adView.AdListener = new CustomAdListener();

            adView.LayoutParameters = new LinearLayout.LayoutParams(
                    global::Android.Views.ViewGroup.LayoutParams.WrapContent, global::Android.Views.ViewGroup.LayoutParams.WrapContent);

            // Only four fixed sizes are mapped here; any other value, SMART_BANNER included, takes
            // the adaptive size from GetAdSize.
            switch (Element.AdSize)
            {
                case Controls.AdSize.MEDIUM_RECTANGLE:
                    adView.AdSize = global::Android.Gms.Ads.AdSize.MediumRectangle;
                    break;
                case Controls.AdSize.BANNER:
                    adView.AdSize = global::Android.Gms.Ads.AdSize.Banner;
                    break;
                case Controls.AdSize.FULL_BANNER:
                    adView.AdSize = global::Android.Gms.Ads.AdSize.FullBanner;
                    break;
                case Controls.AdSize.LARGE_BANNER:
                    adView.AdSize = global::Android.Gms.Ads.AdSize.LargeBanner;
                    break;
                default:
                    adView.AdSize = GetAdSize();
                    break;
            }

            adView.LoadAd(new AdRequest.Builder().Build());

            return adView;

        }


        /// <summary>
        /// Converts the display width from pixels to density-independent pixels and asks the SDK
        /// for an anchored adaptive banner of that width in the current orientation. Example: 1080
        /// px at density 2.625 gives 411.4, truncated to 411 dp.
        /// </summary>
        private global::Android.Gms.Ads.AdSize GetAdSize()
        {
            global::Android.Views.Display display = _ctx.GetActivity().WindowManager.DefaultDisplay;
            DisplayMetrics outMetrics = new DisplayMetrics();
            display.GetMetrics(outMetrics);

            float widthPixels = outMetrics.WidthPixels;
            float density = outMetrics.Density;

            int adWidth = (int)(widthPixels / density);

            return global::Android.Gms.Ads.AdSize.GetCurrentOrientationAnchoredAdaptiveBannerAdSize(_ctx, adWidth);
        }

        private int GetSmartBannerDpHeight()
        {
            var dpHeight = Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density;
            if (dpHeight <= 400)
            {
                return 32;
            }

            else if (dpHeight > 400 && dpHeight <= 720)
            {
                return 50;
            }

            else
            {
                return 90;
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<AdControlView> e)
        {
            base.OnElementChanged(e);

            // Builds the ad only when no native control exists yet and a non-null element arrives;
            // later element changes keep the existing AdView.
            if (Control == null && e.NewElement != null)
            {
                CreateNativeAdControl();
                // HeightRequest reserves space in the Forms layout equal to the ad's height in dp,
                // for example 250 for a medium rectangle; the default case calls GetAdSize again
                // and uses the adaptive banner's Height.
                switch (e.NewElement.AdSize)
                {
                    case Controls.AdSize.MEDIUM_RECTANGLE:
                        e.NewElement.HeightRequest = 250d;
                        break;
                    case Controls.AdSize.BANNER:
                        e.NewElement.HeightRequest = 50d;
                        break;
                    case Controls.AdSize.FULL_BANNER:
                        e.NewElement.HeightRequest = 60d;
                        break;
                    case Controls.AdSize.LARGE_BANNER:
                        e.NewElement.HeightRequest = 100d;
                        break;
                    case Controls.AdSize.SMART_BANNER:
       			        e.NewElement.HeightRequest = 90d;
                        break;
                    default:
                        e.NewElement.HeightRequest = GetAdSize().Height;
                        break;
                }

                // CreateNativeAdControl has just run, so adView is non-null here.
                SetNativeControl(adView);
            }
        }


        // Native ad callbacks
        private class CustomAdListener : global::Android.Gms.Ads.AdListener
        {
            public override void OnAdLoaded()
            {
                base.OnAdLoaded();
            }

            public override void OnAdFailedToLoad(global::Android.Gms.Ads.LoadAdError p0)
            {
                base.OnAdFailedToLoad(p0);
            }

            public override void OnAdImpression()
            {
                base.OnAdImpression();
            }
        }

    }


}
