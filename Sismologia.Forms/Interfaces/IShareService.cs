/*
 * Shares a title, text and link through the platform.
 */
namespace Sismologia.Forms.Interfaces
{
    public interface IShareService
    {
        void ShareTextUrl(string titulo, string texto, string url);
    }
}
