// Stand-in for Unity IAP (UnityEngine.Purchasing.UnityPurchasing, ConfigurationBuilder,
// StandardPurchasingModule): a store with no payment behind it. It initializes a frame later with the
// products the game configured; every purchase answers unpaid a frame later (OnPurchaseFailed with
// PaymentDeclined) unless a test has set TestStorePays, when it is paid and handed to ProcessPurchase
// with a receipt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
	public static class UnityPurchasing
	{
		/// <summary>Test-only switch: when true, purchases are paid. Only a test sets it; the game and the start never do.</summary>
		public static bool TestStorePays { get; set; }

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (listener == null) throw new ArgumentNullException(nameof(listener));
			if (builder == null) throw new ArgumentNullException(nameof(builder));
			var definitions = builder.Products.ToArray();
			PurchasingHost.Later(() =>
			{
				if (definitions.Length == 0)
				{
					listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
					return;
				}
				var store = new FakeStore(listener, definitions);
				listener.OnInitialized(store, store);
			});
		}
	}

	public class StandardPurchasingModule
	{
		static StandardPurchasingModule s_instance;

		StandardPurchasingModule() { }

		public static StandardPurchasingModule Instance()
		{
			return s_instance ?? (s_instance = new StandardPurchasingModule());
		}

		public FakeStoreUIMode useFakeStoreUIMode { get; set; }
	}

	public class ConfigurationBuilder
	{
		readonly List<ProductDefinition> m_products = new List<ProductDefinition>();
		readonly GooglePlayConfiguration m_googlePlay = new GooglePlayConfiguration();

		ConfigurationBuilder() { }

		public static ConfigurationBuilder Instance(StandardPurchasingModule module)
		{
			return new ConfigurationBuilder();
		}

		internal IEnumerable<ProductDefinition> Products { get { return m_products; } }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			if (string.IsNullOrEmpty(id)) throw new ArgumentException("A product needs an id.", nameof(id));
			m_products.RemoveAll(p => p.id == id);
			m_products.Add(new ProductDefinition(id, type));
			return this;
		}

		public T Configure<T>()
		{
			if (m_googlePlay is T config) return config;
			throw new ArgumentException("Unknown store configuration " + typeof(T).Name);
		}

		sealed class GooglePlayConfiguration : IGooglePlayConfiguration
		{
			public string PublicKey { get; private set; }
			public void SetPublicKey(string key) { PublicKey = key; }
		}
	}

	/// <summary>The store behind the controller: the products asked for, with the fake store's metadata, and no payment.</summary>
	sealed class FakeStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		readonly IStoreListener m_listener;
		readonly ProductCollection m_products;
		Action<Product> m_onDeferred;
		Product m_inProgress;

		public FakeStore(IStoreListener listener, ProductDefinition[] definitions)
		{
			m_listener = listener;
			m_products = new ProductCollection(definitions
				.Select(d => new Product(d, new ProductMetadata("$0.01", "Fake title for " + d.id, "Fake description", "USD", 0.01m)))
				.ToArray());
		}

		public ProductCollection products { get { return m_products; } }

		public void InitiatePurchase(Product product)
		{
			if (product == null || !m_products.all.Contains(product) || !product.availableToPurchase)
			{
				PurchasingHost.Later(() => m_listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
				return;
			}
			if (m_inProgress != null)
			{
				PurchasingHost.Later(() => m_listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
				return;
			}
			m_inProgress = product;
			bool pays = UnityPurchasing.TestStorePays;
			PurchasingHost.Later(() =>
			{
				m_inProgress = null;
				if (!pays)
				{
					m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				product.SetReceipt(new JObject
				{
					["Store"] = "fake",
					["TransactionID"] = Guid.NewGuid().ToString(),
					["Payload"] = "ThisIsFakeReceiptData",
				}.ToString(Newtonsoft.Json.Formatting.None));
				m_listener.ProcessPurchase(new PurchaseEventArgs(product));
			});
		}

		public T GetExtension<T>()
		{
			return this is T extension ? extension : default(T);
		}

		public void RegisterPurchaseDeferredListener(Action<Product> callback) { m_onDeferred = callback; }

		public void RestoreTransactions(Action<bool> callback)
		{
			// Nothing was bought from a real store, so there is nothing to restore; the restore itself succeeds.
			if (callback != null) PurchasingHost.Later(() => callback(true));
		}
	}

	/// <summary>A hidden object whose coroutines carry the store's answers to the next frame.</summary>
	sealed class PurchasingHost : MonoBehaviour
	{
		static PurchasingHost s_host;

		internal static void Later(Action action)
		{
			if (s_host == null)
			{
				var go = new GameObject("[UnityPurchasing]");
				go.hideFlags = HideFlags.HideAndDontSave;
				s_host = go.AddComponent<PurchasingHost>();
			}
			s_host.StartCoroutine(Run(action));
		}

		static IEnumerator Run(Action action)
		{
			yield return null;
			action();
		}
	}
}
