using Sismologia.Forms.Interfaces;
using Xamarin.Essentials;

namespace Sismologia.Forms.Services
{
    /// <summary>
    /// Opens the platform share sheet with a title, a text and a link.
    /// </summary>
    public class ShareService : IShareService
    {
        public void ShareTextUrl(string titulo, string texto, string url)
        {
            Share.RequestAsync(new ShareTextRequest { Title = titulo, Text = texto, Uri = url });
        }
    }
}
