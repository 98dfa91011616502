/*
 * Refreshes the push registration; the preferences page calls it after alert-related settings
 * change.
 */
using System.Threading.Tasks;

namespace Sismologia.Forms.Interfaces
{
    public interface IPushTokenUpdater
    {
        Task UpdateToken();
    }
}
