// Stand-in for Xamarin.Essentials' WebAuthenticator and AppleSignInAuthenticator (the real package is
// served but throws off-device). It does the browser's and the callback activity's part: GET the
// sign-in url without following redirects and read the redirect back to the app's scheme.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class WebAuthenticatorResult
    {
        public WebAuthenticatorResult() { }

        public WebAuthenticatorResult(IDictionary<string, string> properties) => Properties = new Dictionary<string, string>(properties);

        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();

        public string AccessToken => Get("access_token");

        public string IdToken => Get("id_token");

        public string Get(string key) => Properties.TryGetValue(key, out var v) ? v : null;
    }

    public static class WebAuthenticator
    {
        /// <summary>Anything but a redirect to callbackUrl's scheme ends like a cancelled sign-in.</summary>
        public static async Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            string location;
            try
            {
                // On a device, sign-in waits in the browser for as long as the user takes. Here
                // the single GET is limited to 30 seconds, and running past that ends as a
                // TaskCanceledException, the same as a cancelled sign-in.
                using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(30) };
                using var response = await http.GetAsync(url).ConfigureAwait(false);
                var code = (int)response.StatusCode;
                location = code >= 300 && code < 400 && response.Headers.TryGetValues("Location", out var values) ? values.FirstOrDefault() : null;
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException || e is InvalidOperationException)
            {
                throw new TaskCanceledException("Sign-in failed: " + e.Message, e);
            }
            if (location == null || !location.StartsWith(callbackUrl.Scheme + ":", StringComparison.OrdinalIgnoreCase))
                throw new TaskCanceledException($"Sign-in did not return to {callbackUrl.Scheme}: ({location ?? "no redirect"})");

            var result = new WebAuthenticatorResult();
            var hash = location.IndexOf('#');
            var query = location.IndexOf('?');
            var parts = new List<string>();
            if (query >= 0 && (hash < 0 || query < hash)) parts.Add(location.Substring(query + 1, (hash < 0 ? location.Length : hash) - query - 1));
            if (hash >= 0) parts.Add(location.Substring(hash + 1));
            foreach (var pair in parts.SelectMany(p => p.Split('&', StringSplitOptions.RemoveEmptyEntries)))
            {
                var eq = pair.IndexOf('=');
                var key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                result.Properties[key] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            return result;
        }
    }

    public static class AppleSignInAuthenticator
    {
        public static Task<WebAuthenticatorResult> AuthenticateAsync() =>
            Task.FromException<WebAuthenticatorResult>(new PlatformNotSupportedException("Apple sign-in is not available here"));
    }
}
