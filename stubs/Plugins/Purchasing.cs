// Stand-in for the Unity IAP plug-in (UnityEngine.Purchasing): billing that answers unpaid, a validator holding no keys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }
	public enum InitializationFailureReason { PurchasingUnavailable }
	public enum PurchaseFailureReason { PaymentDeclined }
	public enum PurchaseProcessingResult { Complete, Pending }

	public interface IExtensionProvider
	{
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public static class GooglePlay
	{
		public const string Name = "GooglePlay";
	}

	public class IDs : IEnumerable
	{
		Dictionary<string, string> m_ids = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (string strStore in stores)
			{
				m_ids[strStore] = id;
			}
		}

		public string Get(string store, string defaultId)
		{
			string strId;
			return m_ids.TryGetValue(store, out strId) ? strId : defaultId;
		}

		public IEnumerator GetEnumerator()
		{
			return m_ids.GetEnumerator();
		}
	}

	public class StandardPurchasingModule
	{
		static StandardPurchasingModule s_instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance()
		{
			return s_instance;
		}
	}

	public class ConfigurationBuilder
	{
		internal List<Product> m_products = new List<Product>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			// Prices come from a fixed table in USD, where Unity IAP fills product metadata from
			// the store.
			m_products.Add(new Product(id, storeIDs.Get(GooglePlay.Name, id), StandInStore.PriceOf(id)));
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id;
		public string storeSpecificId;
	}

	public class ProductMetadata
	{
		public decimal localizedPrice;
		public string isoCurrencyCode = "USD";
		public string localizedPriceString;
	}

	public class Product
	{
		public ProductDefinition definition = new ProductDefinition();
		public ProductMetadata metadata = new ProductMetadata();
		public bool availableToPurchase = true;
		public string receipt { get; internal set; }

		internal Product(string id, string storeSpecificId, decimal price)
		{
			definition.id = id;
			definition.storeSpecificId = storeSpecificId;
			metadata.localizedPrice = price;
			metadata.localizedPriceString = price.ToString("0.00", CultureInfo.InvariantCulture) + " USD";
		}
	}

	public class ProductCollection
	{
		internal List<Product> m_products;

		public Product[] all { get { return m_products.ToArray(); } }

		public Product WithID(string id)
		{
			return m_products.Find(delegate(Product p) { return p.definition.id == id; });
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product product)
		{
			purchasedProduct = product;
		}
	}

	public static class UnityPurchasing
	{
		/// <summary>
		/// Calls OnInitialized at once and never fails, unlike Unity IAP, which initializes
		/// asynchronously and can report OnInitializeFailed.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			StandInStore store = new StandInStore();
			store.m_listener = listener;
			store.products.m_products = builder.m_products;
			Debug.Log("IAP: store initialized with " + builder.m_products.Count + " products");
			listener.OnInitialized(store, store);
		}
	}

	// Not Unity IAP: the stand-in store. Only a test sets AnswersPaid; by default every purchase is declined.
	public class StandInStore : IStoreController, IExtensionProvider
	{
		public static bool AnswersPaid { get; set; }
		static int s_iOrder;
		internal IStoreListener m_listener;
		ProductCollection m_products = new ProductCollection();

		public ProductCollection products { get { return m_products; } }

		internal static decimal PriceOf(string id)
		{
			switch (id)
			{
				case "cube.smallbox": return 0.99m;
				case "cube.mediumbox": return 1.99m;
				case "cube.bigbox": return 3.99m;
				case "cube.ultrabox": return 14.99m;
				default: return 0.49m;
			}
		}

		/// <summary>
		/// Answers locally instead of contacting a store as Unity IAP does.
		/// </summary>
		public void InitiatePurchase(Product product)
		{
			if (!AnswersPaid)
			{
				Debug.Log("IAP: purchase of " + product.definition.id + " declined");
				m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			s_iOrder++;
			product.receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"GPA.standin-" + s_iOrder + "\",\"Payload\":\"{}\"}";
			Debug.Log("IAP: purchase of " + product.definition.id + " paid");
			m_listener.ProcessPurchase(new PurchaseEventArgs(product));
		}
	}
}

namespace UnityEngine.Purchasing.Security
{
	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message)
		{
		}
	}

	public interface IPurchaseReceipt
	{
		string productID { get; }
		DateTime purchaseDate { get; }
		string transactionID { get; }
	}

	public class GooglePlayReceipt : IPurchaseReceipt
	{
		public string productID { get; private set; }
		public DateTime purchaseDate { get; private set; }
		public string transactionID { get; private set; }
		public string purchaseToken { get; private set; }
	}

	public static class GooglePlayTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}

	public static class AppleTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}

	public class CrossPlatformValidator
	{
		public CrossPlatformValidator(byte[] googleData, byte[] appleData, string bundleId)
		{
		}

		/// <summary>
		/// Always throws, so no receipt validates, whereas Unity IAP's validator checks the
		/// signature and returns the parsed receipts.
		/// </summary>
		public IPurchaseReceipt[] Validate(string receipt)
		{
			throw new IAPSecurityException("Receipt cannot be verified: the store holds no key");
		}
	}
}
