/*
 * Binds the static load method of the Java RewardedAd class for managed callers through JNI. The
 * class is abstract with a protected constructor and is used only for its static Load. Load
 * marshals the context, the ad unit, the request and the callback into a stack array and calls the
 * Java method by signature. It then deletes the Java string it created.
 */
using System;
using Android.Content;
using Android.Runtime;
using Java.Interop;

namespace Android.Gms.Ads.Hack
{
    // com.google.android.gms.ads.rewarded.RewardedAd
    public abstract class RewardedAd : global::Java.Lang.Object
    {
        private static readonly JniPeerMembers _members = new XAPeerMembers("com/google/android/gms/ads/rewarded/RewardedAd", typeof(RewardedAd));

        protected RewardedAd()
        {
        }

        public static unsafe void Load(global::Android.Content.Context context, string adUnit, global::Android.Gms.Ads.AdRequest request, global::Android.Gms.Ads.Rewarded.RewardedAdLoadCallback callback)
        {
            IntPtr native_adUnit = JNIEnv.NewString(adUnit);
            try
            {
                // Four slots, one for each parameter in the signature below, in the same order.
                JniArgumentValue* __args = stackalloc JniArgumentValue[4];
                __args[0] = new JniArgumentValue((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object)context).Handle);
                __args[1] = new JniArgumentValue(native_adUnit);
                __args[2] = new JniArgumentValue((request == null) ? IntPtr.Zero : ((global::Java.Lang.Object)request).Handle);
                __args[3] = new JniArgumentValue((callback == null) ? IntPtr.Zero : ((global::Java.Lang.Object)callback).Handle);
                _members.StaticMethods.InvokeVoidMethod("load.(Landroid/content/Context;Ljava/lang/String;Lcom/google/android/gms/ads/AdRequest;Lcom/google/android/gms/ads/rewarded/RewardedAdLoadCallback;)V", __args);
            }
            finally
            {
                // Runs whether or not the invocation throws, so the Java string is always
                // released.
                JNIEnv.DeleteLocalRef(native_adUnit);
                GC.KeepAlive(context);
                GC.KeepAlive(request);
                GC.KeepAlive(callback);
            }
        }
    }
}
