using Sismologia.Forms.Interfaces;
using System;

namespace Sismologia.Forms.Services
{
    /// <summary>
    /// Calling this always throws.
    /// </summary>
    public class ShareService : IShareService
    {
        public void ShareTextUrl(string titulo, string texto, string url)
        {
            throw new NotImplementedException();
        }
    }
}
