// Stand-in for the OpenIAB billing plug-in (namespace OnePF): the store answers unpaid: a purchase fails and the inventory owns nothing and knows no price.
using System;
using System.Collections.Generic;

namespace OnePF {
	public enum OptionsVerifyMode { VERIFY_EVERYTHING }

	public class Options {
		public Dictionary<string, string> storeKeys;
		public OptionsVerifyMode verifyMode;
	}

	public class OpenIAB_Android {
		public const string STORE_GOOGLE = "com.google.play";
		public const string STORE_AMAZON = "com.amazon.apps";
		public const string STORE_SAMSUNG = "com.samsung.apps";
		public const string STORE_TSTORE = "com.tmobile.store";
	}

	public class OpenIAB_iOS {
		public const string STORE = "appstore";
	}

	public class Purchase {
		public string Sku;
	}

	public class SkuDetails {
		public string Price;
	}

	/// <summary>
	/// A real store returns null for a SKU it has no details for; this one has none.
	/// </summary>
	public class Inventory {
		public List<string> GetAllOwnedSkus () { return new List<string>(); }
		public SkuDetails GetSkuDetails (string sku) { return null; }
	}

	public static class OpenIABEventManager {
		public static event Action<Inventory> queryInventorySucceededEvent;
		public static event Action<Purchase> purchaseSucceededEvent;
		public static event Action<string> purchaseFailedEvent;
		public static event Action<string> transactionRestoredEvent;
		public static event Action<string> restoreFailedEvent;

		internal static void OnQueryInventorySucceeded (Inventory inventory) { queryInventorySucceededEvent?.Invoke(inventory); }
		internal static void OnPurchaseFailed (string error) { purchaseFailedEvent?.Invoke(error); }
	}

	public static class OpenIAB {
		public static void init (Options options) {
			Console.WriteLine("[store] OpenIAB.init(" + options.verifyMode + ")");
		}

		public static void mapSku (string sku, string storeName, string storeSku) {
			Console.WriteLine("[store] OpenIAB.mapSku(" + sku + ", " + storeName + ", " + storeSku + ")");
		}

		public static void queryInventory () {
			Console.WriteLine("[store] OpenIAB.queryInventory()");
			// Answers at once with an empty inventory, with no round trip to a store as the real
			// plug-in makes.
			OpenIABEventManager.OnQueryInventorySucceeded(new Inventory());
		}

		public static void purchaseProduct (string sku, string developerPayload) {
			Console.WriteLine("[store] OpenIAB.purchaseProduct(" + sku + ")");
			// Fails every purchase at once with this message; the real plug-in opens the store's
			// purchase flow and raises purchaseSucceededEvent on success.
			OpenIABEventManager.OnPurchaseFailed("Payment not made");
		}

		public static void unbindService () {
			Console.WriteLine("[store] OpenIAB.unbindService()");
		}
	}
}
