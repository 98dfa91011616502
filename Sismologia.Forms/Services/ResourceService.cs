using Sismologia.Forms.Interfaces;
using Sismologia.Forms.Resources;

namespace Sismologia.Forms.Services
{
    /// <summary>
    /// Looks texts up by name in AppResources; an unknown name gives null.
    /// </summary>
    public class ResourceService : IResourceService
    {
        public string this[string t]
        {
            get => AppResources.ResourceManager.GetString(t, AppResources.Culture);
        }
    }
}
