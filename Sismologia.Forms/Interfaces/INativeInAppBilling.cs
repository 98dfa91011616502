/*
 * Declares the platform store operations, most of which take a TipoBilling to tell one-time
 * products from subscriptions, and the exception type for store errors meant for the user.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Sismologia.Forms.Models;

namespace Sismologia.Forms.Interfaces
{
    /// <summary>
    /// The platform store. Store errors that the user should read are raised as
    /// NativeInAppBillingException.
    /// </summary>
    public interface INativeInAppBilling
    {
        Task<bool> ConnectAsync(TipoBilling tipo);
        Task DisconnectAsync();
        Task<IEnumerable<Compra>> GetPurchasesAsync(TipoBilling tipo);
        Task<Compra> PurchaseAsync(string productId, TipoBilling tipo, string payload);
        Task<bool> AcknowledgePurchaseAsync(string token);
        Task<Producto> GetProductInfoAsync(TipoBilling tipo, string productId);
    }

    /// <summary>
    /// The text passed in becomes the exception's Message, so a caller can show it to the user
    /// without changing it.
    /// </summary>
    public class NativeInAppBillingException : Exception
    {
        public NativeInAppBillingException(string msg) : base(msg)
        {
        }
    }
}
