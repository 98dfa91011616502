using System;

namespace Sismologia.Forms
{
    /// <summary>
    /// Settings of the app. The server hosts default to the real services; the environment
    /// variable SISMOLOGIA_URL points all of them at one other server.
    /// </summary>
    public static class Constants
    {
        public static readonly TimeSpan HttpTimeout = TimeSpan.FromSeconds(20);

        private static string Servidor => Environment.GetEnvironmentVariable("SISMOLOGIA_URL")?.TrimEnd('/') + "/";

        private static string Url(string porDefecto) => Servidor != "/" ? Servidor : porDefecto;

        public static string ApiUrl => Url("https://sismologia-api.example/");

        public static string QuakesApiUrl => Url("https://quakes-api.example/");

        public static string UsgsUrl => Url("https://earthquake.usgs.gov/");

        public static string ChileUrl => Url("http://www.sismologia.cl/");

        public static string MexicoUrl => Url("http://www.ssn.unam.mx/");

        public static string PrivacyPolicyUrl => ApiUrl + "privacidad";

        public static string TermsOfUseUrl => ApiUrl + "terminos";
    }
}
