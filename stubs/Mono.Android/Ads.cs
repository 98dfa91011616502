// Stand-in for Google Mobile Ads (Xamarin.GooglePlayServices.Ads), not available here.
// Ads never fill: AdView.LoadAd and the static Java `load` methods (reached through JNI by the app's Hack loaders)
// report "no fill" (error code 3) to the listener or callback, on the main loop. Sizes are in dp.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Xamarin.Forms.Platform.Android;

namespace Android.Gms.Ads
{
    public static class MobileAds
    {
        public static bool IsInitialized { get; private set; }
        public static void Initialize(Context context) { IsInitialized = true; Log.Debug("Ads", "MobileAds.Initialize"); }
    }

    public class AdRequest : Java.Lang.Object
    {
        AdRequest() { }
        public class Builder : Java.Lang.Object
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdError : Java.Lang.Object
    {
        public AdError(int code, string message, string domain) { Code = code; Message = message; Domain = domain; }
        public int Code { get; }
        public string Message { get; }
        public string Domain { get; }
        public override string ToString() => $"{Code}: {Message} ({Domain})";
    }

    public class LoadAdError : AdError
    {
        public const int ErrorCodeNoFill = 3;
        public LoadAdError(int code, string message, string domain) : base(code, message, domain) { }
        internal static LoadAdError NoFill() => new LoadAdError(ErrorCodeNoFill, "No fill.", "com.google.android.gms.ads");
    }

    public class AdSize : Java.Lang.Object
    {
        public AdSize(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }

        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize FullBanner = new AdSize(468, 60);
        public static readonly AdSize LargeBanner = new AdSize(320, 100);
        public static readonly AdSize MediumRectangle = new AdSize(300, 250);

        /// <summary>Adaptive banner: the given width, height = 15% of it kept within 50..90 dp (392 dp gives 58).</summary>
        public static AdSize GetCurrentOrientationAnchoredAdaptiveBannerAdSize(Context context, int width) =>
            new AdSize(width, Math.Max(50, Math.Min(90, (int)(width * 0.15))));

        public override string ToString() => $"{Width}x{Height}";
    }

    public abstract class AdListener : Java.Lang.Object
    {
        public virtual void OnAdLoaded() { }
        public virtual void OnAdFailedToLoad(LoadAdError p0) { }
        public virtual void OnAdImpression() { }
    }

    public class AdView : Android.Views.ViewGroup
    {
        public AdView(Context context) : base(context) { }
        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public AdSize AdSize { get; set; }

        public void LoadAd(AdRequest request)
        {
            Log.Debug("Ads", $"AdView.LoadAd {AdUnitId} {AdSize}: no fill");
            var listener = AdListener;
            if (listener != null) AdLoader.Deliver(() => listener.OnAdFailedToLoad(LoadAdError.NoFill()));
        }
    }

    /// <summary>Callback of the static load methods (Java's AdLoadCallback&lt;AdT&gt;).</summary>
    public abstract class AdLoadCallback : Java.Lang.Object
    {
        public virtual void OnAdLoaded(Java.Lang.Object p0) { }
        public virtual void OnAdFailedToLoad(LoadAdError p0) { }
    }

    public abstract class FullScreenContentCallback : Java.Lang.Object
    {
        public virtual void OnAdDismissedFullScreenContent() { }
        public virtual void OnAdFailedToShowFullScreenContent(AdError p0) { }
        public virtual void OnAdShowedFullScreenContent() { }
    }

    /// <summary>Answers the ads' static Java methods called through JNI: every <c>load</c> reports no fill.</summary>
    internal static class AdLoader
    {
        static readonly HashSet<string> classes = new HashSet<string>
        {
            "com/google/android/gms/ads/interstitial/InterstitialAd",
            "com/google/android/gms/ads/appopen/AppOpenAd",
            "com/google/android/gms/ads/rewarded/RewardedAd",
        };

        public static bool TryInvokeStatic(string javaClass, string method, List<string> types, Java.Interop.JniArgumentValue[] args)
        {
            if (method != "load" || !classes.Contains(javaClass)) return false;
            int cb = types.FindIndex(t => t.EndsWith("LoadCallback;"));
            int unit = types.IndexOf("Ljava/lang/String;");
            if (cb < 0 || types.Count < 3 || types[0] != "Landroid/content/Context;") return false;
            if (!(Java.Lang.Handles.Get(args[cb].l) is AdLoadCallback callback))
                throw new ArgumentException("load: the callback is not a live AdLoadCallback peer");
            Log.Debug("Ads", $"{javaClass.Substring(javaClass.LastIndexOf('/') + 1)}.load {Java.Lang.Handles.Get(args[unit].l)}: no fill");
            Deliver(() => callback.OnAdFailedToLoad(LoadAdError.NoFill()));
            return true;
        }

        /// <summary>Ad results arrive later on the main thread (inline when no loop runs).</summary>
        internal static void Deliver(Action a)
        {
            if (MainLoop.IsRunning) MainLoop.Post(a); else a();
        }
    }
}

namespace Android.Gms.Ads.Interstitial
{
    public abstract class InterstitialAdLoadCallback : Android.Gms.Ads.AdLoadCallback { }

    /// <summary>The ad a load callback would receive (never, here: ads do not fill).</summary>
    public abstract class InterstitialAd : Java.Lang.Object
    {
        public abstract Android.Gms.Ads.FullScreenContentCallback FullScreenContentCallback { get; set; }
        public abstract void Show(Android.App.Activity activity);
    }
}

namespace Android.Gms.Ads.AppOpen
{
    public abstract class AppOpenAdLoadCallback : Android.Gms.Ads.AdLoadCallback { }
}

namespace Android.Gms.Ads.Rewarded
{
    public abstract class RewardedAdLoadCallback : Android.Gms.Ads.AdLoadCallback { }
}

namespace Android.Gms.Ads.Mediation.Admob
{
    /// <summary>Present so the namespace exists (the AdMob mediation adapter).</summary>
    public sealed class AdMobAdapter { }
}
