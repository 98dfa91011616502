/*
 * Receives the browser redirect for the sismologia URL scheme and hands it to the WebAuthenticator
 * in Xamarin.Essentials; NoHistory keeps this activity off the back stack.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Xamarin.Essentials;

namespace Sismologia.Forms.Droid
{
    [Activity(NoHistory = true, LaunchMode = LaunchMode.SingleTop, Exported = true)]
    [IntentFilter(new[] { global::Android.Content.Intent.ActionView },
                  Categories = new[] { global::Android.Content.Intent.CategoryDefault, global::Android.Content.Intent.CategoryBrowsable },
                  DataScheme = "sismologia")]
    public class WebAuthenticationCallbackActivity : WebAuthenticatorCallbackActivity
    {

    }

}
