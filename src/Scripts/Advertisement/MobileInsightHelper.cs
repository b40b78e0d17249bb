/*
 * Wraps the MobileInsight analytics SDK for the game's own event kinds. Init finds a scene object
 * named MobileInsight, reads the Android app ID and secret from it, and starts the native SDK
 * through JNI. It then sends a session start and only after that sets the initialize flag that
 * every send checks. SendEvent and SendEventWithParam look up a label and an MI_EVENT_TYPE in the
 * eventString table and pass them to _CallMIEvent, which builds a text payload and picks the
 * matching SDK call. SendPurchaseEvent reports a purchase directly, with the real product ID and
 * yen amount.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/**
 * 広告管理クラス
 */
public class MobileInsightHelper
{
	/** 初期化チェック */
	static bool initialize = false;

	/** イベント名と種類 */
	public enum EVENT_TYPE
	{
		/// <summary>
		/// Each value's number is its index into eventString, so the order here and the order of
		/// that table must stay in step.
		/// </summary>
		EV_SNS_SHARE = 0,		 //!< SNSシェア
		EV_GACHA_ADMV_FINISH,	 //!< たまごポン用動画視聴完了
		EV_GUDE1_LINK,			 //!< アプリ連動報酬獲得
		EV_TUTORIAL_FINISH,		 //!< チュートリアル完了
		EV_TV_ADMV_FINISH,		 //!< テレビ用動画視聴完了
		EV_FOOT_BANNER,			 //!< フッターバナークリック
		EV_ROULETTE_ADMV_FINISH, //!< ルーレット用動画視聴完了
		EV_END_BANNER,			 //!< 終了時バナークリック
		EV_BGN_BANNER,			 //!< 起動時バナークリック
		EV_WALL_GACHA,			 //!< ガチャ用オファーウォール広告
		EV_WALL_RECIPE,			 //!< レシピ用オファーウォール広告
		EV_WALL_PURCHASE_POP,	 //!< 購入ポップ用オファーウォール広告
	};

	/// <summary>
	/// _CallMIEvent writes the member name itself into the payload text, so renaming a member
	/// changes what is sent.
	/// </summary>
	enum MI_EVENT_TYPE
    {
        MI_VIEW_PRODUCT,     // コンテンツ視聴
        MI_ADD_CART,         // カートにアイテム追加
        MI_VIEW_BASKET,      // カートを視聴
        MI_CHECK_OUT,        // チェックアウト
        MI_PAYMENT_INFO,     // 支払い情報入力
        MI_ADD_FAVORITE,     // お気に入り追加
        MI_SEARCH,           // コンテンツ検索 (product_nameパラメータ)
        MI_SHARE,            // シェア (product_nameパラメータ)  
        MI_REVIEW,           // レビュー (product_nameパラメータ)
        MI_SIGN_UP,          // サインアップ (product_nameパラメータ)
        MI_LOGIN,            // ログイン (descriptionパラメータ)
        MI_INVITE,           // 招待 (product_nameパラメータ)
        MI_START_LEVEL,      // ゲームレベル開始 (product_nameパラメータ)
        MI_END_LEVEL,        // ゲームレベル終了 (product_nameパラメータ)
        MI_TUTORIAL,         // チュートリアル
        MI_CUSTOM_1,         // カスタムイベント1
        MI_CUSTOM_2,         // カスタムイベント2
        MI_CUSTOM_3          // カスタムイベント3
    };

	/** イベント文字列と各イベント相当の内容 */
	static KeyValuePair<string, MI_EVENT_TYPE>[] eventString = new KeyValuePair<string, MI_EVENT_TYPE>[] {
		new KeyValuePair<string, MobileInsightHelper.MI_EVENT_TYPE>( "SNSシェア",				MI_EVENT_TYPE.MI_SHARE),
		new KeyValuePair<string, MobileInsightHelper.MI_EVENT_TYPE>( "たまごポン用動画視聴完了",		MI_EVENT_TYPE.MI_ADD_CART),
		new KeyValuePair<string, MobileInsightHelper.MI_EVENT_TYPE>( "アプリ連動報酬獲得",				MI_EVENT_TYPE.MI_ADD_FAVORITE),
		new KeyValuePair<string, MobileInsightHelper.MI_EVENT_TYPE>( "チュートリアル完了",				MI_EVENT_TYPE.MI_TUTORIAL),
		new KeyValuePair<string, MobileInsightHelper.MI_EVENT_TYPE>( "テレビ用動画視聴完了",				MI_EVENT_TYPE.MI_VIEW_PRODUCT),
		new KeyValuePair<string, MobileInsightHelper.MI_EVENT_TYPE>( "フッターバナークリック",			MI_EVENT_TYPE.MI_CUSTOM_2),
		new KeyValuePair<string, MobileInsightHelper.MI_EVENT_TYPE>( "ルーレット用動画視聴完了",			MI_EVENT_TYPE.MI_VIEW_BASKET),
		new KeyValuePair<string, MobileInsightHelper.MI_EVENT_TYPE>( "終了時バナークリック",				MI_EVENT_TYPE.MI_CUSTOM_3),
		new KeyValuePair<string, MobileInsightHelper.MI_EVENT_TYPE>( "起動時バナークリック",				MI_EVENT_TYPE.MI_CUSTOM_1),
		new KeyValuePair<string, MobileInsightHelper.MI_EVENT_TYPE>( "ガチャ用オファーウォール広告",		MI_EVENT_TYPE.MI_CHECK_OUT),
		new KeyValuePair<string, MobileInsightHelper.MI_EVENT_TYPE>( "レシピ用オファーウォール広告",		MI_EVENT_TYPE.MI_PAYMENT_INFO),
		new KeyValuePair<string, MobileInsightHelper.MI_EVENT_TYPE>( "購入ポップ用オファーウォール広告",	MI_EVENT_TYPE.MI_SIGN_UP)
	};

	/**
	 * 初期化
	 */
	public static void Init()
	{
		// The scene object carries the MobileInsight component that holds the Android app ID and
		// secret read below.
		GameObject go = GameObject.Find( "MobileInsight");
		if( go == null)
		{
			// Without that object initialize stays false, so every later send and purchase report
			// does nothing.
			return;
		}

		// MobileInsight初期化
		MobileInsight mi = go.GetComponent<MobileInsight>();
		// Walks from UnityPlayer's static currentActivity to its Application, because the native
		// init takes an application context; each using block releases its Java reference on exit.
		using( AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass( "com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject currentActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity")){
				using (AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplication")){
					// Argument order is context, app ID, secret, as passed to the static init call
					// on the native class.
					var args = new object[3] { context, mi.Android_APP_ID, mi.Android_APP_SECRET };
					using (var mobileinsight = new AndroidJavaClass("jp.co.yahoo.android.mobileinsight.MobileInsight")) {
						mobileinsight.CallStatic("init", args);
					}
				}
			}
		}
		MobileInsight.SendSessionStartEvent();

		// Set last, so an exception in the JNI calls above leaves the helper disabled rather than
		// half-started.
		initialize = true;
	}

	/**
	 * MI_EVENT_TYPE用の送信メソッド
	 */
	private static void _CallMIEvent(MI_EVENT_TYPE type, string name, string key, string value)
	{
		if (!initialize)
		{
			return;
		}

		// Payload text shaped as {TYPE:"name", key:"value"}; for example SendEvent(EV_SNS_SHARE)
		// gives {MI_SHARE:"SNSシェア", param:""}.
		string str = "{" + type + ":\"" + name + "\", " + key + ":\"" + value + "\"}";

		/* 広告関連 */ 
		if (type == MI_EVENT_TYPE.MI_VIEW_PRODUCT || type == MI_EVENT_TYPE.MI_ADD_CART || type == MI_EVENT_TYPE.MI_VIEW_BASKET
			|| type == MI_EVENT_TYPE.MI_CHECK_OUT || type == MI_EVENT_TYPE.MI_PAYMENT_INFO || type == MI_EVENT_TYPE.MI_ADD_FAVORITE
			|| type == MI_EVENT_TYPE.MI_SIGN_UP)
		{
			// 通貨の設定
			MobileInsightCurrency currnecy = new MobileInsightCurrency();
			// The commerce-style kinds share one JPY currency, a single item named by the payload
			// with 1 and a fixed 100 where SendPurchaseEvent passes 1 and the real price, and
			// today's date as both date arguments.
			currnecy.SetHardCurrency(MICurrencyType.JPY);
			// アイテム情報の設定
			List<MobileInsightItem> items = new List<MobileInsightItem>();
			items.Add(new MobileInsightItem(str, 1, 100));
			// Date only, year/month/day, so each of these events spans a single day.
			string start_time = System.DateTime.Now.ToString("yyyy/MM/dd");

			if (type == MI_EVENT_TYPE.MI_VIEW_PRODUCT) // 視聴完了
			{
				MobileInsight.SendViewProductEvent(currnecy, items, true, start_time, start_time);
			}
			else if (type == MI_EVENT_TYPE.MI_ADD_CART)
			{
				MobileInsight.SendAddCartEvent(currnecy, items, true, start_time, start_time);
			}
			else if (type == MI_EVENT_TYPE.MI_VIEW_BASKET)
			{
				MobileInsight.SendViewBasketEvent(currnecy, items, true, start_time, start_time);
			}
			else if (type == MI_EVENT_TYPE.MI_CHECK_OUT)
			{
				MobileInsight.SendCheckOutEvent(currnecy, items, true, start_time, start_time);
			}
			else if (type == MI_EVENT_TYPE.MI_PAYMENT_INFO)
			{
				MobileInsight.SendPaymentInfoEvent(currnecy, items, true, start_time, start_time);
			}
			else if (type == MI_EVENT_TYPE.MI_ADD_FAVORITE)
			{
				MobileInsight.SendAddFavoriteEvent( currnecy, items, true, start_time, start_time);
			}
			else if (type == MI_EVENT_TYPE.MI_SIGN_UP)
			{
				MobileInsight.SendAddFavoriteEvent( currnecy, items, true, start_time, start_time);
			}
		}
		else if (type == MI_EVENT_TYPE.MI_SEARCH)
		{
			MobileInsight.SendSearchEvent(str);
		}
		else if (type == MI_EVENT_TYPE.MI_SHARE)
		{
			// Share and review events add the app's product name and platform name; the share is
			// tagged as content type Others.
			MobileInsight.SendShareEvent(str, Application.productName, Application.platform.ToString(), MIEventContentType.Others);
		}
		else if (type == MI_EVENT_TYPE.MI_REVIEW)
		{
			MobileInsight.SendReviewEvent(0, Application.productName, Application.platform.ToString(), str);
		}
		else if (type == MI_EVENT_TYPE.MI_LOGIN)
		{
			MobileInsight.SendLoginEvent(str, true, "status");
		}
		else if (type == MI_EVENT_TYPE.MI_INVITE)
		{
			MobileInsight.SendInviteEvent(str);
		}
		else if (type == MI_EVENT_TYPE.MI_START_LEVEL)
		{
			MobileInsight.SendStartLevelEvent(str, 0);
		}
		else if (type == MI_EVENT_TYPE.MI_END_LEVEL)
		{
			MobileInsight.SendEndLevelEvent(str, 0, true);
		}
		else if (type == MI_EVENT_TYPE.MI_TUTORIAL)
		{
			MobileInsight.SendTutorialEvent(str, true);
		}
		else if (type == MI_EVENT_TYPE.MI_CUSTOM_1)
		{
			// Custom kinds pass name, key and value as separate fields instead of the combined
			// payload, with an empty fourth field.
			MobileInsight.SendCustom1Event(name, key, value, string.Empty);
		}
		else if (type == MI_EVENT_TYPE.MI_CUSTOM_2)
		{
			MobileInsight.SendCustom2Event(name, key, value, string.Empty);
		}
		else if (type == MI_EVENT_TYPE.MI_CUSTOM_3)
		{
			MobileInsight.SendCustom3Event(name, key, value, string.Empty);
		}
	}

	/**
	 * SNS送信
	 */
	public static void SendEvent(EVENT_TYPE type)
	{
		// Sends the table label with key "param" and an empty value; a type whose number is
		// outside 0 to 11 throws an index error before any guard runs.
		_CallMIEvent( eventString[(int)type].Value, eventString[(int)type].Key, "param", string.Empty);
	}

	/**
	 * SNS送信
	 */
	public static void SendEventWithParam( EVENT_TYPE type, string key, string value)
	{
		_CallMIEvent( eventString[(int)type].Value, eventString[(int)type].Key, key, value );
	}

	/**
	 * レシート送信
	 */
	public static void SendPurchaseEvent(string productId, string transactionId, float jpy, Dictionary<string, string> dict)
	{
		if( !initialize)
		{
			return;
		}

		// 通貨の設定
		var currency = new MobileInsightCurrency();
		currency.SetHardCurrency( MICurrencyType.JPY );

		// アイテム情報の設定
		var items = new List<MobileInsightItem>();
		// One unit of the purchased product at the given yen amount; the transaction ID goes
		// separately below.
		items.Add( new MobileInsightItem( productId, 1, jpy ) );
		string start_time = DateTime.Now.ToString( "yyyy/MM/dd" );

		// 購入完了時のレシート送信
		MobileInsight.SendPurchaseEvent(currency, items, transactionId, true, start_time, start_time);
	}
}
