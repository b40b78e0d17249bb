/*
 * Keeps a single purchase record in a static field and mirrors it to a JSON file through
 * LocalSaveData. MakeReceipt replaces the in-memory record, and WriteReceiptFile serializes it
 * under the KEY_ constants. GetReceipt reloads it from the file with ReadReceiptFile when memory
 * is empty. DeleteReceiptFile removes the file and can also drop the record. Reading tolerates
 * missing or wrongly typed values by leaving the field defaults.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// 課金レシートの保持
/// IAPHelper で購入したレシートを、サーバーへ送り終えるまでファイル (LocalSaveData.PURCHASE_INFO_FILE_NAME) に残しておく
/// </summary>
public static class PurchaseData
{
	/// <summary>
	/// 購入情報
	/// </summary>
	public class PurchaseInfo
	{
		public string mProductId = string.Empty;			//!< プロダクトID
		public string mReceipt = string.Empty;				//!< レシート
		public bool mIsPurchased;							//!< 購入済み（サーバー未送信）
		public string mIsoCurrencySymbol = string.Empty;	//!< 通貨コード
		public double mPriceInLocalCurrency;				//!< 現地通貨での価格
	}

	private const string KEY_PRODUCT_ID = "product_id";
	private const string KEY_RECEIPT = "receipt";
	private const string KEY_IS_PURCHASED = "is_purchased";
	private const string KEY_ISO_CURRENCY_SYMBOL = "iso_currency_symbol";
	private const string KEY_PRICE = "price";

	/// <summary>現在の購入情報</summary>
	private static PurchaseInfo mPurchaseInfo = null;

	/// <summary>
	/// 購入情報を作る（ファイルへは WriteReceiptFile で書く）
	/// </summary>
	public static PurchaseInfo MakeReceipt(string product_id, string receipt, bool is_purchased, string iso_currency_symbol, double price)
	{
		// Null strings become empty, so the written file and later emptiness checks see "".
		mPurchaseInfo = new PurchaseInfo()
		{
			mProductId = product_id ?? string.Empty,
			mReceipt = receipt ?? string.Empty,
			mIsPurchased = is_purchased,
			mIsoCurrencySymbol = iso_currency_symbol ?? string.Empty,
			mPriceInLocalCurrency = price,
		};
		// This replaces any earlier record; nothing reaches the file until WriteReceiptFile is
		// called.
		return mPurchaseInfo;
	}

	/// <summary>
	/// 現在の購入情報（無ければファイルから読む）
	/// </summary>
	public static PurchaseInfo GetReceipt()
	{
		if (mPurchaseInfo == null)
		{
			// If the file is missing or unreadable, the field stays null and null is returned; a
			// record read from the file is returned even when it is incomplete.
			ReadReceiptFile();
		}
		return mPurchaseInfo;
	}

	/// <summary>
	/// レシートファイルがあるか
	/// </summary>
	public static bool IsReceiptFile()
	{
		return LocalSaveData.IsFileExists(LocalSaveData.PURCHASE_INFO_FILE_NAME);
	}

	/// <summary>
	/// 現在の購入情報をファイルに書く
	/// </summary>
	public static bool WriteReceiptFile()
	{
		if (mPurchaseInfo == null)
		{
			// With no record in memory, the file is left untouched and false is returned.
			return false;
		}

		Dictionary<string, object> dic = new Dictionary<string, object>();
		dic.Add(KEY_PRODUCT_ID, mPurchaseInfo.mProductId);
		dic.Add(KEY_RECEIPT, mPurchaseInfo.mReceipt);
		dic.Add(KEY_IS_PURCHASED, mPurchaseInfo.mIsPurchased);
		dic.Add(KEY_ISO_CURRENCY_SYMBOL, mPurchaseInfo.mIsoCurrencySymbol);
		dic.Add(KEY_PRICE, mPurchaseInfo.mPriceInLocalCurrency);

		return LocalSaveData.WriteFile(LocalSaveData.PURCHASE_INFO_FILE_NAME, Json.Serialize(dic));
	}

	/// <summary>
	/// ファイルから購入情報を読む
	/// </summary>
	/// <returns>送信すべきレシートが読めたら true</returns>
	public static bool ReadReceiptFile()
	{
		string json = LocalSaveData.ReadFile(LocalSaveData.PURCHASE_INFO_FILE_NAME);
		if (string.IsNullOrEmpty(json))
		{
			// A missing or empty file leaves the in-memory record as it was.
			return false;
		}

		Dictionary<string, object> dic = Json.Deserialize(json) as Dictionary<string, object>;
		if (dic == null)
		{
			// Text that does not parse to a JSON object is rejected the same way.
			Debug.LogWarning("PurchaseData/ReadReceiptFile レシートファイルが読めません。");
			return false;
		}

		PurchaseInfo info = new PurchaseInfo();
		info.mProductId = GetString(dic, KEY_PRODUCT_ID);
		info.mReceipt = GetString(dic, KEY_RECEIPT);
		info.mIsoCurrencySymbol = GetString(dic, KEY_ISO_CURRENCY_SYMBOL);
		object value;
		// A missing or non-bool value leaves mIsPurchased false.
		if (dic.TryGetValue(KEY_IS_PURCHASED, out value) && value is bool)
		{
			info.mIsPurchased = (bool)value;
		}
		// A whole number may come back as long and other numbers as double, so both are accepted;
		// a long 120 becomes 120.0, and any other type leaves 0.
		if (dic.TryGetValue(KEY_PRICE, out value) && (value is double || value is long))
		{
			info.mPriceInLocalCurrency = System.Convert.ToDouble(value);
		}
		// The record read from the file replaces the one in memory even when the method then
		// returns false.
		mPurchaseInfo = info;

		// The result is true only when the purchase flag is set and both the product id and the
		// receipt are non-empty.
		return info.mIsPurchased
			&& !string.IsNullOrEmpty(info.mProductId)
			&& !string.IsNullOrEmpty(info.mReceipt);
	}

	/// <summary>
	/// レシートファイルを消す
	/// </summary>
	/// <param name="is_clear_info">現在の購入情報も消すか</param>
	public static bool DeleteReceiptFile(bool is_clear_info)
	{
		// Passing false keeps the record, so GetReceipt still returns it after the file is gone.
		if (is_clear_info)
		{
			mPurchaseInfo = null;
		}
		return LocalSaveData.DeleteFile(LocalSaveData.PURCHASE_INFO_FILE_NAME);
	}

	private static string GetString(Dictionary<string, object> _dic, string _key)
	{
		object value;
		if (!_dic.TryGetValue(_key, out value) || value == null)
		{
			return string.Empty;
		}
		// Non-string values are turned into text with ToString; a missing or null value gives an
		// empty string.
		return value.ToString();
	}
}
