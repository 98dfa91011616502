using System.Threading.Tasks;
using Xamarin.Forms;


namespace Sismologia.Forms.Views
{
    public partial class DetalleTemblor : TabbedPage
    {
        /// <summary>
        /// Static, so shared by every page instance.
        /// </summary>
        public static bool AdsInitialized = false;

        /// <summary>
        /// Ten entries from white to red, so indexes run zero to nine.
        /// </summary>
        private static readonly Mapsui.Styles.Color[] colores = new Mapsui.Styles.Color[] { new Mapsui.Styles.Color(255, 255, 255, 255),
            new Mapsui.Styles.Color(255, 210, 22, 255), new Mapsui.Styles.Color(255, 187, 20, 255), new Mapsui.Styles.Color(255, 163, 19, 255),
            new Mapsui.Styles.Color(255, 139, 18, 255), new Mapsui.Styles.Color(255, 114, 17, 255), new Mapsui.Styles.Color(255, 90, 16, 255),
            new Mapsui.Styles.Color( 255, 65, 15, 255), new Mapsui.Styles.Color(255, 37, 13, 255), new Mapsui.Styles.Color(255, 0, 13, 255) };

        /// <summary>
        /// Twelve entries, index zero white, one more than the magnitude scale.
        /// </summary>
        private static readonly Mapsui.Styles.Color[] coloresMercalli = new Mapsui.Styles.Color[] { new Mapsui.Styles.Color(255, 255, 255, 255),
            new Mapsui.Styles.Color(191, 204, 255, 255),new Mapsui.Styles.Color(153, 153, 255, 255),new Mapsui.Styles.Color(136, 255, 255, 255),
            new Mapsui.Styles.Color(125, 248, 148, 255),new Mapsui.Styles.Color(255, 255, 0, 255),new Mapsui.Styles.Color(255, 221, 0, 255),
            new Mapsui.Styles.Color(255, 145, 0, 255),new Mapsui.Styles.Color(255, 0, 0, 255),new Mapsui.Styles.Color(221, 0, 13, 255),
            new Mapsui.Styles.Color(136, 0, 13, 255),new Mapsui.Styles.Color(68, 0, 13, 255) };

        async Task LoadAdsAfterDelay()
        {
                // Cancelling the token ends the wait early and throws TaskCanceledException, so
                // LoadAds is never reached for a cancelled delay.
                await Task.Delay(2000, cancel.Token);
                // LoadAds touches the page, and the continuation after Task.Delay may resume off
                // the UI thread, so it is marshalled back.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    LoadAds();
                });

        }
    }
}
