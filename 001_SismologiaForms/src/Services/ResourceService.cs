using Sismologia.Forms.Interfaces;
using System;

namespace Sismologia.Forms.Services
{
    /// <summary>
    /// The indexer throws on every lookup.
    /// </summary>
    public class ResourceService : IResourceService
    {
        public string this[string t]
        {
            get => throw new NotImplementedException();
        }
    }
}
