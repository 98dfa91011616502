/*
 * Tracks whether the user owns the ad-removal entitlement by querying a native store through
 * INativeInAppBilling, and reports it through EstaComprado and a listener callback. Connect checks
 * an owned durable remove-ads product first, then the dev-support subscription, and acknowledges a
 * subscription token that Comprar saved in Preferences. Each store operation opens its own
 * connection and closes it in a finally block, so no session is shared between calls. The
 * purchased flag lives only in memory and is rebuilt by Connect.
 */
#nullable enable

using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Prism.Services;
using Sismologia.Forms.Interfaces;
using Sismologia.Forms.Models;
using Sismologia.Forms.Resources;
using Xamarin.Essentials;

namespace Sismologia.Forms.Services
{
	public class InAppBillingHelper : IInAppBillingHelper
	{
		readonly string RemoveAdsId;

		readonly string DevSupportId;

		const TipoBilling purchaseTypeRemoveAds = TipoBilling.Durable;
		const TipoBilling purchaseTypeDevSupport = TipoBilling.Suscripcion;
		const string payload = "devId";

		IPurchaseListener? _listener;

		/// <summary>
		/// Cached ownership result, set by Connect and Comprar and returned by EstaComprado for any
		/// PurchaseType.
		/// </summary>
		bool _estaComprado;

		readonly INativeInAppBilling _inAppBilling;
		readonly IPageDialogService _pageDialogService;

		/// <summary>
		/// Preferences keys for the token of the last pending or completed subscription purchase
		/// and a flag stored as false beside it; Connect acknowledges that token while the flag is
		/// false and then clears both keys.
		/// </summary>
		public const string IABPendingToken = "IABPendingToken";
		public const string IABAcknowledged = "IABAcknowledged";

		public InAppBillingHelper(INativeInAppBilling inAppBilling, IPageDialogService pageDialogService)
		{
			_inAppBilling = inAppBilling;
			_pageDialogService = pageDialogService;
			if (DeviceInfo.Platform == DevicePlatform.UWP)
			{
				RemoveAdsId = "UWP_REMOVE_ADS_PRODUCT_ID";
				DevSupportId = "UWP_DEV_SUPPORT_PRODUCT_ID";
			}
			else if (DeviceInfo.Platform == DevicePlatform.iOS)
			{
				// An empty remove-ads id makes Connect skip the durable-product check on iOS and
				// go straight to the subscription.
				RemoveAdsId = string.Empty;
				DevSupportId = "devsupport_sismologia";
			}
			else
			{
				RemoveAdsId = "removeads";
				DevSupportId = "devsupport";
			}
		}

		/// <summary>
		/// Keeps the listener for later notifications; returns false when the store refuses a
		/// connection or the durable check throws, and true otherwise, including when an owned
		/// product is found.
		/// </summary>
		public async Task<bool> Connect(IPurchaseListener pl)
		{
			_listener = pl;

			if (!string.IsNullOrEmpty(RemoveAdsId))
			{
				try
				{
					if (await _inAppBilling.ConnectAsync(purchaseTypeRemoveAds))
					{
						var compras = await _inAppBilling.GetPurchasesAsync(purchaseTypeRemoveAds);
						if (compras != null && compras.Any(p => p.ProductId == RemoveAdsId && p.State == TipoEstado.Comprado))
						{
							_listener?.ItemPurchased(PurchaseType.RemoveAds);
							_estaComprado = true;
							return true;
						}
					}
					else
					{
						return false;
					}
				}
				catch (Exception)
				{
					return false;
				}
				finally
				{
					await _inAppBilling.DisconnectAsync();
				}
			}

			try
			{
				if (await _inAppBilling.ConnectAsync(purchaseTypeDevSupport))
				{
					var compras = await _inAppBilling.GetPurchasesAsync(purchaseTypeDevSupport);

					var pendingToken = Preferences.Get(IABPendingToken, string.Empty);
					var ackPreference = Preferences.Get(IABAcknowledged, false);

					// Example: an owned subscription with a saved token and the flag still false
					// is acknowledged first; if that fails the method returns false without
					// notifying, and the saved token stays for the next Connect.
					if (compras != null && compras.Any(p => p.ProductId == DevSupportId && p.State == TipoEstado.Comprado))
					{
						if (!string.IsNullOrEmpty(pendingToken) && !ackPreference)
						{
							if (!await _inAppBilling.AcknowledgePurchaseAsync(pendingToken))
							{
								Analytics.TrackEvent("AcknowledgePurchaseFailure");
								_estaComprado = false;
								return false;
							}
							else
							{
								Analytics.TrackEvent("AcknowledgePurchaseSuccess");
								_listener?.ItemPurchased(PurchaseType.RemoveAds);
								_estaComprado = true;
								Preferences.Clear(IABPendingToken);
								Preferences.Clear(IABAcknowledged);
							}
						}
						// Actualiza el estado si no fue notificado
						if (!_estaComprado)
						{
							_listener?.ItemPurchased(PurchaseType.RemoveAds);
							_estaComprado = true;
						}
						return true;
					}
				}
				else
				{
					return false;
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				await _inAppBilling.DisconnectAsync();
			}
			return true;
		}
		public bool EstaComprado(PurchaseType p)
		{
			return _estaComprado;
		}

		public async Task<bool> Comprar(PurchaseType p)
		{
			try
			{
				if (await _inAppBilling.ConnectAsync(purchaseTypeDevSupport))
				{

					// Whatever PurchaseType is requested, the dev-support subscription is bought,
					// and a completed purchase is reported to the listener as RemoveAds.
					var compra = await _inAppBilling.PurchaseAsync(DevSupportId, purchaseTypeDevSupport, payload);
					if (compra is not null)
					{
						switch (compra.State)
						{
							case TipoEstado.Pendiente:
								Analytics.TrackEvent("PurchasePending");
								Preferences.Set(IABPendingToken, compra.Token);
								Preferences.Set(IABAcknowledged, false);
								await _pageDialogService.DisplayAlertAsync(AppResources.TitleMessage, AppResources.PendingPurchase, "Ok");
								_estaComprado = false;
								return false;
							case TipoEstado.Comprado:
								Analytics.TrackEvent("PurchaseCompleted");
								Preferences.Set(IABPendingToken, compra.Token);
								Preferences.Set(IABAcknowledged, false);
								_listener?.ItemPurchased(PurchaseType.RemoveAds);
								_estaComprado = true;
								return true;
							default:
								_estaComprado = false;
								return false;
						}
					}
				}
				else
				{
					await _pageDialogService.DisplayAlertAsync(AppResources.TitleError, AppResources.StoreNotAvailable, "Ok");
					return false;
				}
			}
			catch (NativeInAppBillingException ex)
			{
				// Store exceptions with a blank message are neither logged nor shown, and fall
				// through to return false.
				var message = ex.Message;
				if (!string.IsNullOrWhiteSpace(message))
				{
					Crashes.TrackError(ex);
					await _pageDialogService.DisplayAlertAsync(AppResources.TitleMessage, message, "Ok");
				}
			}
			catch (Exception ex)
			{
				Crashes.TrackError(ex);
				return false;
			}
			finally
			{
				await _inAppBilling.DisconnectAsync();
			}
			return false;
		}

		/// <summary>
		/// Only drops the listener; no store connection is held between calls, so nothing else
		/// needs closing.
		/// </summary>
		public void Disconnect()
		{
			_listener = null;
		}

		public async Task<string> ObtenerValorSuscripcion()
		{
			var valor = string.Empty;
			try
			{
				// Yields the localized subscription price, or an empty string when the store is
				// unavailable, the product is not found or a call throws.
				if (!await _inAppBilling.ConnectAsync(TipoBilling.Suscripcion))
					return string.Empty;
				var producto = await _inAppBilling.GetProductInfoAsync(TipoBilling.Suscripcion, DevSupportId);
				if (producto != null)
				{
					valor = producto.LocalizedPrice ?? "";
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				await _inAppBilling.DisconnectAsync();
			}
			return valor;
		}
	}
}
