/*
 * Lets managed code call the static load method of the Java AppOpenAd class through JNI. The
 * static peer-members object binds the Java class by name. Load packs its five arguments into a
 * stack array and calls the method by its JNI signature. It then frees the temporary Java string
 * and keeps the managed arguments alive until the call is finished.
 */
using System;
using Android.Content;
using Android.Runtime;
using Java.Interop;

namespace Android.Gms.Ads.Hack
{
    // com.google.android.gms.ads.appopen.AppOpenAd
    public abstract class AppOpenAd : global::Java.Lang.Object
    {
        private static readonly JniPeerMembers _members = new XAPeerMembers("com/google/android/gms/ads/appopen/AppOpenAd", typeof(AppOpenAd));

        protected AppOpenAd()
        {
        }

        public static unsafe void Load(global::Android.Content.Context context, string adUnit, global::Android.Gms.Ads.AdRequest request, int orientation, global::Android.Gms.Ads.AppOpen.AppOpenAdLoadCallback callback)
        {
            // The ad unit becomes a Java string held as a JNI local reference, which the finally
            // block deletes even when the call throws.
            IntPtr native_adUnit = JNIEnv.NewString(adUnit);
            try
            {
                JniArgumentValue* __args = stackalloc JniArgumentValue[5];
                // A null argument is passed as IntPtr.Zero, which Java receives as null; the slots
                // must follow the signature's parameter order.
                __args[0] = new JniArgumentValue((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object)context).Handle);
                __args[1] = new JniArgumentValue(native_adUnit);
                __args[2] = new JniArgumentValue((request == null) ? IntPtr.Zero : ((global::Java.Lang.Object)request).Handle);
                __args[3] = new JniArgumentValue(orientation);
                __args[4] = new JniArgumentValue((callback == null) ? IntPtr.Zero : ((global::Java.Lang.Object)callback).Handle);
                _members.StaticMethods.InvokeVoidMethod("load.(Landroid/content/Context;Ljava/lang/String;Lcom/google/android/gms/ads/AdRequest;ILcom/google/android/gms/ads/appopen/AppOpenAd$AppOpenAdLoadCallback;)V", __args);
            }
            finally
            {
                JNIEnv.DeleteLocalRef(native_adUnit);
                // Keeps the managed wrappers from being collected, and their handles released,
                // while Java may still be using them.
                GC.KeepAlive(context);
                GC.KeepAlive(request);
                GC.KeepAlive(callback);
            }
        }
    }
}
