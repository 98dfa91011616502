using System.Threading.Tasks;

namespace Sismologia.Forms.Interfaces
{
    /// <summary>
    /// Full-screen ads of the platform head: one is requested ahead and shown when asked.
    /// </summary>
    public interface INativeAdsService
    {
        void PedirAdFullScreen();
        Task MostrarAdFullScreen();
    }
}
