/*
 * Registers the Android implementations of the location, in-app billing, push, review and native
 * ad service interfaces with the Prism container, each as a singleton so every resolve shares one
 * instance.
 */
using Prism.Ioc;
using Prism;
using Sismologia.Forms.Droid.Services;
using Sismologia.Forms.Interfaces;

namespace Sismologia.Forms.Droid
{
    public class AndroidInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<ILocationService, GoogleLocationService>();
            containerRegistry.RegisterSingleton<INativeInAppBilling, GoogleInAppBilling>();
            containerRegistry.RegisterSingleton<IPushService, PushService>();
            containerRegistry.RegisterSingleton<IReviewService, GoogleReviewService>();
            containerRegistry.RegisterSingleton<INativeAdsService, GoogleNativeAdsService>();
        }
    }


}
