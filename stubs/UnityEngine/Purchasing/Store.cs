// Stand-in for Unity IAP's store (UnityPurchasing, ConfigurationBuilder, StandardPurchasingModule,
// IStoreController, IStoreListener, IExtensionProvider, IAppleExtensions, PurchaseEventArgs and the
// result and failure enums): a billing service that answers unpaid. Initialisation succeeds with
// the products asked for; a purchase fails with PaymentDeclined, unless a test's own call of
// StandardPurchasingModule.TestMarkPaid paid for one purchase of that product. A paid purchase
// gets a receipt and goes to ProcessPurchase; one left Pending is given again on the next
// initialisation until ConfirmPendingPurchase.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined,
		DuplicateTransaction,
		Unknown
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}

		public Product purchasedProduct { get; private set; }
	}

	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);

		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

		void OnPurchaseFailed(Product i, PurchaseFailureReason p);

		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }

		void InitiatePurchase(Product product, string payload);

		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreExtension
	{
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RegisterPurchaseDeferredListener(Action<Product> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		private static StandardPurchasingModule _instance;

		/// <summary>
		/// Purchases paid for by a test, by product id: each paid call lets one purchase through.
		/// </summary>
		private static readonly Dictionary<string, int> _paid = new Dictionary<string, int>();

		/// <summary>
		/// Receipts of purchases that the game has not confirmed yet, by product id.
		/// </summary>
		private static readonly Dictionary<string, string> _pendingReceipts = new Dictionary<string, string>();

		public static StandardPurchasingModule Instance()
		{
			if (_instance == null)
			{
				_instance = new StandardPurchasingModule();
			}
			return _instance;
		}

		/// <summary>
		/// For tests only: pays for the next purchase of this product, as a player paying in the
		/// store would.
		/// </summary>
		public static void TestMarkPaid(string productId)
		{
			int count;
			_paid.TryGetValue(productId, out count);
			_paid[productId] = count + 1;
		}

		internal static bool takePayment(string productId)
		{
			int count;
			if (!_paid.TryGetValue(productId, out count) || count <= 0)
			{
				return false;
			}
			if (count == 1)
			{
				_paid.Remove(productId);
			}
			else
			{
				_paid[productId] = count - 1;
			}
			return true;
		}

		internal static Dictionary<string, string> pendingReceipts
		{
			get { return _pendingReceipts; }
		}
	}

	public class ConfigurationBuilder
	{
		private readonly List<ProductDefinition> _products = new List<ProductDefinition>();

		private ConfigurationBuilder()
		{
		}

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		internal List<ProductDefinition> products
		{
			get { return _products; }
		}

		/// <summary>
		/// Asks for a product; its store id is the Google Play one when given.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			string storeSpecificId = id;
			if (storeIDs != null)
			{
				foreach (var pair in storeIDs)
				{
					if (pair.Key == GooglePlay.Name)
					{
						storeSpecificId = pair.Value;
					}
				}
			}
			_products.RemoveAll(p => p.id == id);
			_products.Add(new ProductDefinition(id, storeSpecificId, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		/// <summary>
		/// Starts the store with the products asked for, then gives again every purchase that was
		/// left unconfirmed.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var products = new List<Product>();
			foreach (var definition in builder.products)
			{
				var product = new Product(definition, new ProductMetadata(string.Empty, definition.id, string.Empty, string.Empty, 0m));
				string receipt;
				if (StandardPurchasingModule.pendingReceipts.TryGetValue(definition.id, out receipt))
				{
					product.receipt = receipt;
				}
				products.Add(product);
			}

			var controller = new StoreController(listener, new ProductCollection(products.ToArray()));
			listener.OnInitialized(controller, new ExtensionProvider());

			foreach (var product in products)
			{
				if (product.hasReceipt)
				{
					controller.deliver(product);
				}
			}
		}
	}

	internal class StoreController : IStoreController
	{
		private readonly IStoreListener _listener;

		public StoreController(IStoreListener listener, ProductCollection products)
		{
			_listener = listener;
			this.products = products;
		}

		public ProductCollection products { get; private set; }

		public void InitiatePurchase(Product product, string payload)
		{
			if (product == null || !product.availableToPurchase)
			{
				_listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
				return;
			}

			if (!StandardPurchasingModule.takePayment(product.definition.id))
			{
				_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}

			product.transactionID = Guid.NewGuid().ToString("N");
			product.receipt = "{\"Store\":\"" + GooglePlay.Name + "\",\"TransactionID\":\"" + product.transactionID
				+ "\",\"Payload\":\"" + escape(payload) + "\"}";
			StandardPurchasingModule.pendingReceipts[product.definition.id] = product.receipt;
			deliver(product);
		}

		public void ConfirmPendingPurchase(Product product)
		{
			if (product != null)
			{
				StandardPurchasingModule.pendingReceipts.Remove(product.definition.id);
			}
		}

		internal void deliver(Product product)
		{
			if (_listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
			{
				ConfirmPendingPurchase(product);
			}
		}

		private static string escape(string text)
		{
			return (text ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
		}
	}

	internal class ExtensionProvider : IExtensionProvider
	{
		private readonly AppleExtensions _apple = new AppleExtensions();

		public T GetExtension<T>() where T : IStoreExtension
		{
			if (_apple is T)
			{
				return (T)(object)_apple;
			}
			return default(T);
		}
	}

	internal class AppleExtensions : IAppleExtensions
	{
		private Action<Product> _deferredListener;

		public void RegisterPurchaseDeferredListener(Action<Product> callback)
		{
			_deferredListener = callback;
		}
	}
}
