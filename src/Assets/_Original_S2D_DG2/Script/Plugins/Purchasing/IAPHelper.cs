/*
 * Wraps Unity IAP in a single component instance. SetUp finds or adds the component on a
 * GameObject and passes the product list to the configuration builder. The store then calls
 * OnInitialized, which keeps the controller and Apple extension and enables purchasing. Purchase
 * accepts one request at a time: it stores the caller's callbacks and starts the store purchase,
 * and later ProcessPurchase or OnPurchaseFailed runs the matching callback and clears the
 * in-progress flag. Restore searches the loaded products for one with a receipt and the given ID.
 * Destroying the component clears the static instance so that SetUp can build a new one.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Purchasing;

/// <summary>
/// IAP購入ヘルパー
/// </summary>
public class IAPHelper : MonoBehaviour, IStoreListener
{
	/// <summary>参照情報を持ったインスタンス</summary>
	private static IAPHelper mInstance = null;

	/// <summary>
	/// Set only in OnInitialized, so it stays null until the store finishes initializing, which
	/// _Restore checks for.
	/// </summary>
	private IStoreController mStoreController;
	private IAppleExtensions mAppleExtensions;

	/// <summary>初期化に成功しているか</summary>
	private bool mPurchaseInitialized = false;

	/// <summary>購入処理中か</summary>
	private bool mPurchaseInProgress = false;

	/// <summary>成功時のコールバック関数</summary>
	private OnSuccess mOnSuccess = null;

	/// <summary>ユーザーキャンセル時のコールバック関数</summary>
	private OnCanceled mOnCanceled = null;

	/// <summary>失敗時のコールバック関数</summary>
	private OnFailed mOnFailed = null;

	/// <summary>AppStore復元の実施済みフラグ保持</summary>
	private bool mRestoredAppleTransactions = false;

	/// <summary>
	/// 購入
	/// </summary>
	public delegate void OnSuccess(Product product);

	/// <summary>
	/// ユーザーキャンセル
	/// </summary>
	public delegate void OnCanceled(Product product, PurchaseFailureReason reason);

	/// <summary>
	/// 失敗
	/// </summary>
	public delegate void OnFailed(Product product, PurchaseFailureReason reason);

	/// <summary>
	/// Only product_id and product_type reach the configuration builder in init; the store-specific
	/// IDs are carried for callers.
	/// </summary>
	public class PurchaseItem
	{
		public string product_id = string.Empty;
		public ProductType product_type;
		public string mPurchaseIdOfGooglePlay = string.Empty;
		public string mPurchaseIdOfAppStore = string.Empty;

		public PurchaseItem(string product_id, ProductType product_type, string purchase_id_of_google_play = null, string purchase_id_of_app_store = null)
		{
			this.product_id = product_id;
			this.product_type = product_type;
			// Missing store IDs fall back in a chain. ("gem", Consumable) gives "gem" for both
			// stores, while ("gem", Consumable, "gp_gem") gives "gp_gem" for both, because the App
			// Store ID defaults to the Google Play one.
			this.mPurchaseIdOfGooglePlay = string.IsNullOrEmpty(purchase_id_of_google_play) ? this.product_id : purchase_id_of_google_play;
			this.mPurchaseIdOfAppStore = string.IsNullOrEmpty(purchase_id_of_app_store) ? this.mPurchaseIdOfGooglePlay : purchase_id_of_app_store;
		}

		public PurchaseItem()
		{
		}
	}

	/// <summary>
	/// インスタンスの参照取得
	/// </summary>
	public static IAPHelper Instance
	{
		get { return mInstance; }
	}


	/// <summary>
	/// 初期化成功
	/// </summary>
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		mStoreController = controller;
		mAppleExtensions = extensions.GetExtension<IAppleExtensions>();

		// Deferred purchases only reach OnDeferred, which logs them and leaves mPurchaseInProgress
		// as it is.
		mAppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

		Debug.Log("IAPHelper/OnInitialized() Available items:");
		foreach (var item in controller.products.all)
		{
			if (item.availableToPurchase)
			{
				Debug.Log("  " + string.Join(" - ",
					new[] {
						item.metadata.localizedTitle,
						item.metadata.localizedDescription,
						item.metadata.isoCurrencyCode,
						item.metadata.localizedPrice.ToString(),
						item.metadata.localizedPriceString
					}));
			}
		}

		// Set last, so purchase refuses requests until the controller and Apple extension above
		// are stored.
		mPurchaseInitialized = true;
	}

	/// <summary>
	/// 初期化失敗
	/// </summary>
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("IAPHelper/OnInitializeFailed() Billing failed to initialize!");
		switch (error) {
		case InitializationFailureReason.AppNotKnown:
			Debug.LogWarning("IAPHelper/OnInitializeFailed() Is your App correctly uploaded on the relevant publisher console?");
			break;
		case InitializationFailureReason.PurchasingUnavailable:
			Debug.LogWarning("IAPHelper/OnInitializeFailed() Billing disabled!");
			break;
		case InitializationFailureReason.NoProductsAvailable:
			Debug.LogWarning("IAPHelper/OnInitializeFailed() No products available for purchase!");
			break;
		}
	}

	/// <summary>
	/// 購入完了
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		// This can also run for transactions the store delivers without a preceding Purchase call;
		// the success callback is then whichever one was last stored, or none.
		Debug.Log("IAPHelper/ProcessPurchase() Purchase OK: " + e.purchasedProduct.definition.id);

		// Callback
		if (mOnSuccess != null)
		{
			mOnSuccess(e.purchasedProduct);
		}

		// Stop Purchase
		mPurchaseInProgress = false;

		// Complete tells Unity IAP the transaction is finished, so it is not delivered again on
		// the next launch.
		return PurchaseProcessingResult.Complete; // Defaultと同じで決済済みに
	}

	/// <summary>
	/// 購入失敗
	/// </summary>
	public void OnPurchaseFailed(Product item, PurchaseFailureReason reason)
	{
		// PurchasingUnavailable is grouped with a user cancel here and goes to the cancel
		// callback, not the failure callback.
		if (reason == PurchaseFailureReason.UserCancelled || reason == PurchaseFailureReason.PurchasingUnavailable)
		{
			Debug.Log("IAPHelper/OnPurchaseFailed() Purchase canceled: " + item.definition.id + ", reason=" + reason);

			if (mOnCanceled != null)
			{
				mOnCanceled(item, reason);
			}
		}
		else
		{
			Debug.Log("IAPHelper/OnPurchaseFailed() Purchase failed: " + item.definition.id + ", reason=" + reason);

			if (mOnFailed != null)
			{
				mOnFailed(item, reason);
			}
		}

		// Stop Purchase
		mPurchaseInProgress = false;
	}

	/// <summary>
	/// 購入決済の延期が発生した場合の呼び出し
	/// </summary>
	/// <remarks>
	/// 基本何もしないでOK
	/// </remarks>
	void OnDeferred(Product item)
	{
		Debug.Log("IAPHelper/OnDeferred() Purchase deferred: " + item.definition.id);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void init(string google_play_api_key, List<PurchaseItem> purchase_item_lists)
	{
		var module = StandardPurchasingModule.Instance();
		module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;
		var builder = ConfigurationBuilder.Instance(module);
		
		if (string.IsNullOrEmpty(google_play_api_key) == false)
		{
			// 署名は外部設定から渡す
			builder.Configure<IGooglePlayConfiguration>().SetPublicKey(google_play_api_key);
		}

		// Each item is registered under its common product_id.
		foreach (var purchase_item in purchase_item_lists)
		{
			builder.AddProduct(purchase_item.product_id, purchase_item.product_type);
		}

		UnityPurchasing.Initialize(this, builder);
	}

	/// <summary>
	/// 購入開始
	/// </summary>
	bool purchase(
		string product_id,
		OnSuccess on_success,
		OnCanceled on_canceled,
		OnFailed on_failed)
	{
		if (mPurchaseInitialized == false)
		{
			Debug.LogWarning("IAPHelper/Purchase() ERROR! Initialization is not completed.");
			return false;
		}
		if (mPurchaseInProgress)
		{
			Debug.LogWarning("IAPHelper/Purchase() ERROR! Process is running.");
			return false;
		}

		mOnSuccess = on_success;
		mOnCanceled = on_canceled;
		mOnFailed = on_failed;

		// The callbacks are already stored at this point; an unknown ID returns false and leaves
		// mPurchaseInProgress false.
		var product = mStoreController.products.WithID(product_id);
		if(product == null)
		{
			// 存在しないため処理はここで抜ける
			return false;
		}

		mStoreController.InitiatePurchase(product);
		// Set after InitiatePurchase and cleared only by ProcessPurchase or OnPurchaseFailed, so
		// until one of them runs, IsReady and purchase reject new requests.
		mPurchaseInProgress = true;

		return true;
	}

	/// <summary>
	/// 解放
	/// </summary>
	private void dispose()
	{
		Destroy(this);

		// Delete Instance
		mInstance = null;
	}

	/// <summary>
	/// UnityのGameObject破棄
	/// </summary>
	void OnDestroy()
	{
		// dispose clears mInstance, so a later SetUp adds a fresh component instead of returning
		// this destroyed one.
		dispose();
		// Unity object truth test: false when GameManager's instance is missing or destroyed.
		if (Singleton<GameManager>.Instance)
		{
			// 所持しているリソース解放
			Singleton<GameManager>.Instance.RequestGC();
		}
	}


	/// <summary>
	/// 購入のセットアップ
	/// </summary>
	public static IAPHelper SetUp(GameObject go_parent, string google_play_api_key, List<PurchaseItem> purchase_item_lists)
	{
		// Object not exists
		if (!go_parent)
		{
			return null;
		}

		// "already prepared"
		if (mInstance)
		{
			// Already Instance Alive
			return mInstance;
		}

		// Reached only when no live instance exists, so the arguments of a SetUp call made while
		// one exists are ignored. A component already on go_parent is reused before a new one is
		// added.
		mInstance = go_parent.GetComponent<IAPHelper>();
		if (!mInstance)
		{
			mInstance = go_parent.AddComponent<IAPHelper>();
		}

		// Prepare the Setup
		if (mInstance)
		{
			// init only starts asynchronous initialization; IsReady stays false until
			// OnInitialized runs.
			mInstance.init(google_play_api_key, purchase_item_lists);
		}

		return mInstance;
	}

	/// <summary>
	/// 購入が準備できているかどうか
	/// </summary>
	public static bool IsReady()
	{
		if (!mInstance)
		{
			return false;
		}
		// 未初期化か購入中であるため不可
		if (!mInstance.mPurchaseInitialized || mInstance.mPurchaseInProgress)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// 購入の実行
	/// </summary>
	public static bool Purchase(
		string product_id, 
		OnSuccess on_success, 
		OnCanceled on_canceled,
		OnFailed on_failed)
	{
		// Setup required first
		if (!mInstance)
		{
			Debug.LogWarning("IAPHelper/Purchase() ERROR! SetUp is required.");
			return false;
		}

		return mInstance.purchase(product_id, on_success, on_canceled, on_failed);
	}
	

	/// <summary>
	/// 復元の開始
	/// </summary>
	public static void Restore(
		string product_id,
		OnSuccess on_restored,
		OnFailed on_failed)
	{
		// Setup required first
		if (!mInstance)
		{
			if (on_failed != null)
			{
				// A missing instance is reported through on_failed with a null product and the
				// Unknown reason.
				on_failed(null, PurchaseFailureReason.Unknown);
			}
			return;
		}

		// _Restore repeats the instance check and also needs the controller, which is null until
		// OnInitialized has run.
		_Restore(product_id, on_restored, on_failed);
	}

	/// <summary>
	/// 復元の開始
	/// </summary>
	private static void _Restore(
		string product_id,
		OnSuccess on_restored,
		OnFailed on_failed)
	{

		// Setup required first
		if (!mInstance)
		{
			if (on_failed != null)
			{
				on_failed(null, PurchaseFailureReason.Unknown);
			}
			return;
		}

		if (mInstance.mStoreController == null)
		{
			Debug.LogError("IAP Helper Restore mStoreController is NULL");
			if (on_failed != null)
			{
				on_failed(null, PurchaseFailureReason.Unknown);
			}
			return;
		}
		if (mInstance.mStoreController.products == null)
		{
			Debug.LogError("IAP Helper Restore mStoreController.products is NULL");
			if (on_failed != null)
			{
				on_failed(null, PurchaseFailureReason.Unknown);
			}
			return;
		}
		if (mInstance.mStoreController.products.all == null)
		{
			Debug.LogError("IAP Helper Restore mStoreController.products.all is NULL");
			if (on_failed != null)
			{
				on_failed(null, PurchaseFailureReason.Unknown);
			}
			return;
		}
		Product purchase_product = null;
		// Takes the first loaded product that has a receipt and matches product_id exactly.
		foreach (Product product in mInstance.mStoreController.products.all)
		{
			// Check Purchased Product
			if (!product.hasReceipt)
			{
				// Not Purchased
				continue;
			}
			// Check Purchased Product ID
			if (product_id != product.definition.id)
			{
				// Not Target Product ID
				continue;
			}
			// Restore the product "purchased"
			purchase_product = product;
			break;
		}

		if (on_restored != null)
		{
			// on_restored gets null when no matching receipt was found, so callers must treat null
			// as nothing restored.
			on_restored(purchase_product);
		}
	}

	/// <summary>
	/// AppStoreの復元
	/// </summary>
	private static void RestoreAppleStoreTransactions(System.Action _OnEndAppleRestore)
	{
		if (!mInstance.mRestoredAppleTransactions)
		{
			mInstance.mAppleExtensions.RestoreTransactions((bool _isRestored) =>
			{
				// The restore result arrives later, and the helper may have been destroyed by
				// then, which clears mInstance.
				if (mInstance == null)
				{
					return;
				}

				// Stores the reported result, so a failed restore is tried again on the next call
				// while a successful one is not repeated.
				mInstance.mRestoredAppleTransactions = _isRestored;

				// Callback
				if (_OnEndAppleRestore != null)
				{
					_OnEndAppleRestore();
				}
			});
		}
		else
		{
			// Callback
			if (_OnEndAppleRestore != null)
			{
				// Already restored: the end callback runs at once without asking the store.
				_OnEndAppleRestore();
			}
		}
	}
}
