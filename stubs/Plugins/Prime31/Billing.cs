// Stand-in for Prime31's in-app billing (Google IAB and the IAP wrapper), a payment service: billing is
// supported and answers unpaid. Only a test's own call (IAP.testRecordPurchase) records a purchase.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prime31
{
	public class IAPProduct
	{
		public string productId, title, price, currencyCode;
	}

	public class GooglePurchase
	{
		public string productId;
	}

	public class GoogleSkuInfo
	{
	}

	public static class GoogleIABManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void billingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
		internal static void inventory(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
		{
			if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus);
		}
		internal static void consumed(GooglePurchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
		internal static void consumeFailed(string error) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }
	}

	public static class GoogleIAB
	{
		public static void enableLogging(bool enable) { }
		public static void consumeProduct(string productId)
		{
			GooglePurchase p = IAP.androidPurchasedItems.FirstOrDefault(x => x.productId == productId);
			if (p == null) { GoogleIABManager.consumeFailed("Item not owned: " + productId); return; }
			IAP.androidPurchasedItems.Remove(p);
			GoogleIABManager.consumed(p);
		}
	}

	public static class IAP
	{
		public static List<GooglePurchase> androidPurchasedItems = new List<GooglePurchase>();

		// Only a test calls this: the user has paid for this product.
		public static void testRecordPurchase(string productId) { androidPurchasedItems.Add(new GooglePurchase { productId = productId }); }

		/// <summary>
		/// init ignores the key and reports billing supported every time, whereas Prime31's IAP
		/// asks Google Play and can raise billingNotSupportedEvent.
		/// </summary>
		public static void init(string androidPublicKey) { GoogleIABManager.billingSupported(); }

		public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
		{
			List<GoogleSkuInfo> skus = androidSkus.Select(id => new GoogleSkuInfo()).ToList();
			GoogleIABManager.inventory(androidPurchasedItems.ToList(), skus);
			// Each product comes back with its id as its title and with an empty price and
			// currency code, whereas Prime31's IAP fills these in from the store's listing.
			completionHandler(androidSkus.Select(id => new IAPProduct { productId = id, title = id, price = "", currencyCode = "" }).ToList());
		}

		// Unpaid unless a test recorded a purchase of this product.
		public static void purchaseConsumableProduct(string productId, Action<bool, string> completionHandler) { purchase(productId, completionHandler); }
		public static void purchaseNonconsumableProduct(string productId, Action<bool, string> completionHandler) { purchase(productId, completionHandler); }
		static void purchase(string productId, Action<bool, string> completionHandler)
		{
			bool paid = androidPurchasedItems.Any(p => p.productId == productId);
			completionHandler(paid, paid ? productId : "The purchase was not paid");
		}
	}
}
