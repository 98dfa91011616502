/*
 * Wraps the Google Play billing client behind INativeInAppBilling and turns its purchases and SKU
 * details into Compra and Producto values. ConnectAsync must run first, because it creates the
 * client in _client that every query, purchase and acknowledgement uses; DisconnectAsync ends that
 * connection. TipoBilling picks the Play product type each query targets.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.BillingClient.Api;
using Sismologia.Forms.Interfaces;
using Sismologia.Forms.Models;

namespace Sismologia.Forms.Droid.Services
{
    /// <summary>
    /// Google Play billing: durable products are Play's in-app items, subscriptions its
    /// subscriptions.
    /// </summary>
    public class GoogleInAppBilling : INativeInAppBilling
    {
        private BillingClient _client;

        /// <summary>
        /// Suscripcion maps to Play subscriptions, and every other TipoBilling value maps to in-app
        /// items.
        /// </summary>
        private static string SkuType(TipoBilling tipo) =>
            tipo == TipoBilling.Suscripcion ? BillingClient.SkuType.Subs : BillingClient.SkuType.Inapp;

        public async Task<bool> ConnectAsync(TipoBilling tipo)
        {
            // Each call builds a new client and replaces the previous one in _client. Only an Ok
            // response code counts as connected.
            _client = BillingClient.Create(Xamarin.Forms.Forms.Context);
            var result = await _client.StartConnectionAsync();
            return result.ResponseCode == BillingResponseCode.Ok;
        }

        public Task DisconnectAsync()
        {
            // The null check lets this run even if no connection was ever made.
            _client?.EndConnection();
            return Task.CompletedTask;
        }

        public async Task<IEnumerable<Compra>> GetPurchasesAsync(TipoBilling tipo)
        {
            var result = await _client.QueryPurchasesAsync(SkuType(tipo));
            // A purchase that covers several SKUs yields one Compra per SKU, all sharing its
            // token; for example, one purchase of two SKUs gives two entries. Any state other than
            // Purchased is reported as Pendiente.
            return result.Purchases.SelectMany(p => p.Skus.Select(sku => new Compra
            {
                ProductId = sku,
                Token = p.PurchaseToken,
                State = p.PurchaseState == PurchaseState.Purchased ? TipoEstado.Comprado : TipoEstado.Pendiente
            })).ToList();
        }

        public async Task<Producto> GetProductInfoAsync(TipoBilling tipo, string productId)
        {
            var result = await _client.QuerySkuDetailsAsync(SkuType(tipo), new List<string> { productId });
            // Null SkuDetails and no exact SKU match both produce a null Producto.
            var sku = result.SkuDetails?.FirstOrDefault(s => s.Sku == productId);
            return sku == null ? null : new Producto { ProductId = sku.Sku, LocalizedPrice = sku.Price };
        }

        /// <summary>
        /// The store's answer arrives as the purchases it then holds; an unavailable product or
        /// a refused flow is raised with the store's message.
        /// </summary>
        public async Task<Compra> PurchaseAsync(string productId, TipoBilling tipo, string payload)
        {
            var result = _client.LaunchBillingFlow(Xamarin.Forms.Forms.Context as Android.App.Activity, productId);
            if (result.ResponseCode != BillingResponseCode.Ok)
                throw new NativeInAppBillingException(result.DebugMessage);
            // If no held purchase matches productId, the result is null.
            return (await GetPurchasesAsync(tipo)).FirstOrDefault(c => c.ProductId == productId);
        }

        public async Task<bool> AcknowledgePurchaseAsync(string token)
        {
            var result = await _client.AcknowledgePurchaseAsync(token);
            return result.ResponseCode == BillingResponseCode.Ok;
        }
    }
}
