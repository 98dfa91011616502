/*
 * Push token and platform id used to register the device for notifications.
 */
using System.Threading.Tasks;

namespace Sismologia.Forms.Interfaces
{
    public interface IPushService
    {
        Task<string> GetToken();
        int GetPlatformId();
        Task RegisterForPushNotifications();
    }
}
