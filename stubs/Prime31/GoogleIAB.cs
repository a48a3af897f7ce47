// Stand-in for the Prime31 Google Play billing plug-in. Not the maker's code; only what the game
// calls. Nothing is sold: a product query or purchase fails through its event. Only a test's own
// call to TestSetProductsForSale puts products up for sale, which are then bought as paid.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
	public class GoogleSkuInfo {
		public string productId;
		public string price;
		public string priceCurrencyCode;

		public override string ToString() {
			return productId + " " + priceCurrencyCode + " " + price;
		}
	}

	public class GooglePurchase {
		public string productId;
		public string orderId;

		public override string ToString() {
			return productId + " (order " + orderId + ")";
		}
	}

	/// <summary>
	/// A product as the game lists it in the shop.
	/// </summary>
	public class IAPProduct {
		public string productId;
		public string price;
		public string currencyCode;
	}

	public static class GoogleIABManager {
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void BillingSupported() { billingSupportedEvent?.Invoke(); }
		internal static void QuerySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
		internal static void QueryFailed(string error) { queryInventoryFailedEvent?.Invoke(error); }
		internal static void PurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
		internal static void PurchaseFailed(string error, int response) { purchaseFailedEvent?.Invoke(error, response); }
		internal static void ConsumeSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
		internal static void ConsumeFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
	}

	/// <summary>
	/// The billing calls; each answers at once through GoogleIABManager's events.
	/// </summary>
	public static class GoogleIAB {
		public const int ItemUnavailable = 4;

		private static List<GoogleSkuInfo> forSale = new List<GoogleSkuInfo>();
		private static readonly List<GooglePurchase> owned = new List<GooglePurchase>();

		/// <summary>
		/// For tests only: the products that are up for sale and bought as paid from now on; no
		/// argument takes them all off sale.
		/// </summary>
		public static void TestSetProductsForSale(params GoogleSkuInfo[] skus) {
			forSale = skus.ToList();
			owned.Clear();
		}

		public static void init(string publicKey) {
			GoogleIABManager.BillingSupported();
		}

		public static void queryInventory(string[] skus) {
			List<GoogleSkuInfo> found = forSale.Where(s => skus.Contains(s.productId)).ToList();
			if (found.Count == 0) GoogleIABManager.QueryFailed("No product is for sale.");
			else GoogleIABManager.QuerySucceeded(owned.ToList(), found);
		}

		public static void purchaseProduct(string sku) {
			if (!forSale.Any(s => s.productId == sku)) {
				GoogleIABManager.PurchaseFailed("Item unavailable: " + sku + " is not for sale.", ItemUnavailable);
				return;
			}
			var purchase = new GooglePurchase { productId = sku, orderId = "TEST." + (owned.Count + 1) };
			owned.Add(purchase);
			GoogleIABManager.PurchaseSucceeded(purchase);
		}

		public static void consumeProduct(string sku) {
			GooglePurchase purchase = owned.FirstOrDefault(p => p.productId == sku);
			if (purchase == null) {
				GoogleIABManager.ConsumeFailed(sku + " is not owned.");
				return;
			}
			owned.Remove(purchase);
			GoogleIABManager.ConsumeSucceeded(purchase);
		}
	}

	public static class Utils {
		public static void logObject(object obj) {
			if (obj is System.Collections.IEnumerable items && !(obj is string)) {
				foreach (object item in items) Debug.Log(item);
			}
			else {
				Debug.Log(obj);
			}
		}
	}
}
