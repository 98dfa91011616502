// Stand-in for Google Play Billing (Xamarin.Android.Google.BillingClient) and Play In-App Review
// (Xamarin.Google.Android.Play.Review), not available here. Minimal shapes for the app's GoogleInAppBilling and
// GoogleReviewService. Billing answers "not purchased": no purchases and no products (every product is unavailable,
// so no price and no purchase flow). Only a test may add a purchase, through BillingClient.TestAddPurchase.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Util;

namespace Android.BillingClient.Api
{
    public enum BillingResponseCode
    {
        Ok = 0, UserCancelled = 1, ServiceUnavailable = 2, BillingUnavailable = 3, ItemUnavailable = 4,
        DeveloperError = 5, Error = 6, ItemAlreadyOwned = 7, ItemNotOwned = 8,
    }

    public enum PurchaseState { UnspecifiedState = 0, Purchased = 1, Pending = 2 }

    public class BillingResult : Java.Lang.Object
    {
        public BillingResult(BillingResponseCode code, string message = "") { ResponseCode = code; DebugMessage = message; }
        public BillingResponseCode ResponseCode { get; }
        public string DebugMessage { get; }
    }

    public class Purchase : Java.Lang.Object
    {
        public Purchase(string sku, string purchaseToken, PurchaseState state) { Skus = new List<string> { sku }; PurchaseToken = purchaseToken; PurchaseState = state; }
        public IList<string> Skus { get; }
        public string PurchaseToken { get; }
        public PurchaseState PurchaseState { get; }
        public bool IsAcknowledged { get; internal set; }
    }

    public class SkuDetails : Java.Lang.Object
    {
        public string Sku { get; set; }
        public string Type { get; set; }
        public string Price { get; set; }
    }

    public class QueryPurchasesResult
    {
        public BillingResult Result { get; set; }
        public IList<Purchase> Purchases { get; set; }
    }

    public class QuerySkuDetailsResult
    {
        public BillingResult Result { get; set; }
        public IList<SkuDetails> SkuDetails { get; set; }
    }

    public class BillingClient : Java.Lang.Object
    {
        public static class SkuType
        {
            public const string Inapp = "inapp";
            public const string Subs = "subs";
        }

        static readonly List<(string type, Purchase purchase)> purchases = new List<(string, Purchase)>();
        const string TAG = "BillingClient";

        BillingClient() { }
        public static BillingClient Create(Context context) => new BillingClient();

        /// <summary>TEST ONLY: the store reports this purchase from now on (for the given type, "inapp" or "subs").</summary>
        public static Purchase TestAddPurchase(string skuType, string sku, string purchaseToken, PurchaseState state = PurchaseState.Purchased)
        {
            var p = new Purchase(sku, purchaseToken, state);
            lock (purchases) purchases.Add((skuType, p));
            return p;
        }

        public bool IsReady { get; private set; }

        public Task<BillingResult> StartConnectionAsync()
        {
            IsReady = true;
            return Task.FromResult(new BillingResult(BillingResponseCode.Ok));
        }

        public void EndConnection() => IsReady = false;

        public Task<QueryPurchasesResult> QueryPurchasesAsync(string skuType)
        {
            List<Purchase> list;
            lock (purchases) list = purchases.Where(p => p.type == skuType).Select(p => p.purchase).ToList();
            return Task.FromResult(new QueryPurchasesResult { Result = Ready(), Purchases = IsReady ? list : new List<Purchase>() });
        }

        /// <summary>No product is available here: the list is always empty.</summary>
        public Task<QuerySkuDetailsResult> QuerySkuDetailsAsync(string skuType, IList<string> skus) =>
            Task.FromResult(new QuerySkuDetailsResult { Result = Ready(), SkuDetails = new List<SkuDetails>() });

        /// <summary>Starts a purchase: the product is unavailable, so nothing is bought.</summary>
        public BillingResult LaunchBillingFlow(Activity activity, string sku)
        {
            Log.Info(TAG, "LaunchBillingFlow " + sku + ": item unavailable");
            return IsReady ? new BillingResult(BillingResponseCode.ItemUnavailable, "Item unavailable") : Ready();
        }

        public Task<BillingResult> AcknowledgePurchaseAsync(string purchaseToken)
        {
            Purchase p;
            lock (purchases) p = purchases.Select(x => x.purchase).FirstOrDefault(x => x.PurchaseToken == purchaseToken);
            if (!IsReady) return Task.FromResult(Ready());
            if (p == null) return Task.FromResult(new BillingResult(BillingResponseCode.ItemNotOwned));
            p.IsAcknowledged = true;
            return Task.FromResult(new BillingResult(BillingResponseCode.Ok));
        }

        BillingResult Ready() => new BillingResult(IsReady ? BillingResponseCode.Ok : BillingResponseCode.ServiceUnavailable);
    }
}

namespace Xamarin.Google.Android.Play.Core.Review
{
    public class ReviewInfo : Java.Lang.Object { }

    public interface IReviewManager
    {
        Task<ReviewInfo> RequestReviewFlowAsync();
        Task LaunchReviewFlowAsync(Activity activity, ReviewInfo reviewInfo);
    }

    public static class ReviewManagerFactory
    {
        /// <summary>How many review flows were launched in this process.</summary>
        public static int LaunchCount { get; private set; }

        public static IReviewManager Create(Context context) => new Manager();

        sealed class Manager : IReviewManager
        {
            public Task<ReviewInfo> RequestReviewFlowAsync() => Task.FromResult(new ReviewInfo());

            /// <summary>The review card is "shown" by writing it to the console; it completes at once.</summary>
            public Task LaunchReviewFlowAsync(Activity activity, ReviewInfo reviewInfo)
            {
                LaunchCount++;
                Console.WriteLine("[Reseña] Se pide al usuario que califique la aplicación");
                return Task.CompletedTask;
            }
        }
    }
}
