/*
 * Wraps the Tapjoy SDK for rewarded video zones and an offer wall, and forwards user data and
 * event tracking. Init registers SDK handlers once. When the connection succeeds,
 * HandleConnectSuccess sends the stored user ID, creates a placement for each zone and wall name,
 * and requests its content. The content-ready handler keeps playableZoneList keyed by placement
 * name, and Play and OfferWallPlay look placements up there to show content. A play stores
 * one-shot finish and pause callbacks and presets is_skipped to true; the video-complete handler
 * clears it, and the dismiss handler passes it to the finish callback, drops the placement and
 * requests fresh content.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using TapjoyUnity;


/**
 * 補助クラス
 */
public static class TapJoyHelper
{
	// 視聴完了時delegate
	public delegate void OnAdFinishDelegate( bool isSkipped);

	// 視聴中止時delegate
	public delegate void OnAdPauseDelegate( bool isPaused);

	/** フラグ立てるの嫌だけど動画の途中終了フラグ */
	public static bool is_skipped;

	/** 初期化が終わっているかフラグ */
	private static bool IsConnected = false;

	/** ユーザーID送信したかどうか */
	private static bool mIsSendUserId = false;

	/** ユーザーID */
	private static string mUserId = null;

	/** ユーザー作成フラグ */
	private static bool mIsUserCreate = false;

	/** 初期化済みかどうか */
	static bool initialized = false;

	/** ゾーン */
	static string[] zones = new string[] { "Tv", "Gacha", "TresureBox" };

	/** ウォール用 */
	static string[] wall_placements = new string[] { "DefaultWall" };

	// 作成したplacementの保存先
	private static Dictionary< TJPlacement, string> placementSave = new Dictionary<TJPlacement, string>();

	// 動画再生が可能な状態の
	private static Dictionary< string, TJPlacement> playableZoneList = new Dictionary< string, TJPlacement>();

	/** 視聴完了時 */
	public static OnAdFinishDelegate adFinishCallback = null;

	/** 視聴停止時 */
	public static OnAdPauseDelegate adPauseCallback = null;

	/**
	 * 初期化済みチェック
	 */
	public static bool IsInitialized()
	{
		return initialized;
	}

	/**
	 * ゾーンID取得
	 */
	static string GetZoneID( int zoneNo)
	{
		// zoneNo indexes zones directly: 0 Tv, 1 Gacha, 2 TresureBox; any other number throws.
		return zones[zoneNo];
	}

	/**
	 * プレースID取得
	 */
	static string GetPlacementID( int place_no)
	{
		// Only index 0 exists, so any other place_no throws.
		return wall_placements[place_no];
	}

	/**
	 * 初期化
	 */
	public static void Init( string user_id)
	{
		// Repeat calls return here, so handlers are never registered twice and a later user ID is
		// ignored.
		if( initialized)
        {
            return;
        }

		// Kept until the connection succeeds, because SetUserId drops the ID while Tapjoy is not
		// connected.
		mUserId = user_id;
		// ハンドラの登録
		Tapjoy.OnConnectSuccess += HandleConnectSuccess;
		Tapjoy.OnConnectFailure += HandleConnectFailure;
		TJPlacement.OnContentDismiss += OnAdFinished;
		TJPlacement.OnVideoComplete += OnVideoComplete;
		// Readiness is tracked per placement name, so zones and walls share one map; a repeat of
		// the same ready or not-ready state changes nothing.
		TJPlacement.OnContentReady += (TJPlacement placement ) =>
		{
			// 完了したかどうか
			bool is_ready = placement.IsContentAvailable() && placement.IsContentReady();

			// ゾーン名取得
			string name = placement.GetName();

			// 表示可能登録
            if (is_ready && !playableZoneList.ContainsKey(name))
            {
                playableZoneList.Add(name, placement);
            }
			// 表示不可登録抹消
            else if (!is_ready && playableZoneList.ContainsKey(name))
            {
                playableZoneList.Remove(name);
            }
		};

		initialized = true;
	}

	/**
	 * 初期化情報取得
	 */
	public static void HandleConnectSuccess()
	{
		// ユーザーが存在するなら送信
		if (!String.IsNullOrEmpty(mUserId))
		{
			SetUserId(mUserId);
		}

		// 初プレイならlevel1をセット
		if( mIsUserCreate)
		{
			SetUserLevel(1); 
		}

		// ゾーン情報の要求
		foreach (string zone in zones)
		{
			// A placement that comes back null gets no request and can never become playable.
			TJPlacement placement = TJPlacement.CreatePlacement(zone);
			if (placement != null)
			{
				// ゾーンでリクエスト
				placement.RequestContent();

				// plachement の保存
				placementSave.Add(placement, zone);
			}
        }

		// ウォールの情報
		foreach (string wall_placement in wall_placements)
		{
			// placement の作成
			TJPlacement placement = TJPlacement.CreatePlacement(wall_placement);
			// Wall placements follow the same steps; the connected flag set in this loop is what
			// the tracking and play methods check besides Tapjoy.IsConnected.
			if (placement != null)
			{
				// ゾーンでリクエスト
				placement.RequestContent();

				// plachement の保存
				placementSave.Add(placement, wall_placement);
			}

			// 接続完了で初期化扱い
        	IsConnected = true;
        }
	}

	/**
	 * 初期化失敗
	 */
	public static void HandleConnectFailure()
	{
	}

	/**
	 * ユーザーID送信
	 */
	public static void SetUserId(string userId)
	{
		// mIsSendUserId lets the ID go out at most once per run; a call before the SDK connects is
		// dropped, and HandleConnectSuccess later sends the ID stored by Init.
		if (mIsSendUserId || !Tapjoy.IsConnected)
		{
			return;
		}

		Tapjoy.SetUserID(userId);
		mIsSendUserId = true;
	}

	/**
	 * ユーザー作成フラグ
	 */
	public static void SetUserCreateFlag()
	{
		// Only HandleConnectSuccess reads this flag, so it has effect only if set before the
		// connection succeeds.
		mIsUserCreate = true;
	}

	/**
	 * ユーザーレベル記録
	 */
	public static void SetUserLevel(int userLevel)
	{
		// The user and tracking calls share this guard and are dropped unless both the helper's
		// flag and the SDK report a connection.
		if (!IsConnected || !Tapjoy.IsConnected)
		{
			return;
		}

		Tapjoy.SetUserLevel(userLevel);
	}

	/**
	 * フレンド数送信
	 */
	public static void SetUserFriendCount(int friendCount)
	{
		if (!IsConnected || !Tapjoy.IsConnected)
		{
			return;
		}

		Tapjoy.SetUserFriendCount(friendCount);
	}

	/**
	 * 詳細情報設定
	 */
	public static void setUserCohortVariable(int variableIndex, string value)
	{
		if (!IsConnected || !Tapjoy.IsConnected)
		{
			return;
		}

		Tapjoy.SetUserCohortVariable(variableIndex, value);
	}


    /**
     * 購入記録
     * 通貨コードはISO 4217
     * https://ja.wikipedia.org/wiki/ISO_4217を参照
     */
	public static void TrackPurchase(string productIdentifier, string currencyCode, double price, string campaignId = null)
	{
		if (!IsConnected || !Tapjoy.IsConnected)
		{
			return;
		}

		Tapjoy.TrackPurchase(productIdentifier, currencyCode, price, campaignId);
	}

    /**
     * イベント記録
     */
    public static void TrackEvent(string category, string name, string parameter1, string parameter2)
    {
		if (!IsConnected || !Tapjoy.IsConnected)
		{
			return;
		}

		// This overload sends 0 as the numeric value; the longer ones fill unused name/value pairs
		// with null and 0.
		Tapjoy.TrackEvent(category, name, parameter1, parameter2, 0);
    }

    /**
     * イベント記録
     */
    public static void TrackEvent(string category, string name, string parameter1, string parameter2, string value1Name, long value1)
    {
		if (!IsConnected || !Tapjoy.IsConnected)
		{
			return;
		}

		Tapjoy.TrackEvent(category, name, parameter1, parameter2, value1Name, value1, null, 0, null, 0);
    }

	/**
	 * イベント記録
	 */
	public static void TrackEvent(string category, string name, string parameter1, string parameter2, string value1Name, long value1, string value2Name, long value2)
	{
		if (!IsConnected || !Tapjoy.IsConnected)
		{
			return;
		}

		Tapjoy.TrackEvent(category, name, parameter1, parameter2, value1Name, value1, value2Name, value2, null, 0);

	}

	/**
	 * イベント記録
	 */
	public static void TrackEvent(string category, string name, string parameter1, string parameter2, string value1Name, long value1, string value2Name, long value2, string value3Name, long value3)
	{
		if (!IsConnected || !Tapjoy.IsConnected)
		{
			return;
		}

		Tapjoy.TrackEvent(category, name, parameter1, parameter2, value1Name, value1, value2Name, value2, value3Name, value3);
	}

	/**
	 * 広告プレイ可能チェック
	 */
	static public bool IsAdPlayable(int zoneNo)
	{
		// Playable means the zone's name is currently in playableZoneList, as last set by the
		// content-ready handler.
		if (!initialized || !Tapjoy.IsConnected || !IsConnected)
		{
			return false;
		}

		// ゾーンを取得し、再生可能な物の中に含まれているかチェック
		return playableZoneList.ContainsKey(GetZoneID(zoneNo));
	}

	/**
	 * プレイ
	 */
	static public bool Play(int zoneNo, OnAdFinishDelegate finishFunc = null, OnAdPauseDelegate pauseFunc = null)
	{
		if (!initialized || !Tapjoy.IsConnected || !IsConnected)
		{
			return false;
		}

		// プレイ可能かどうかチェック
		if (!IsAdPlayable(zoneNo))
		{
			return false;
		}
		// Preset to skipped; only OnVideoComplete clears it, so a dismiss without a completed
		// video reports true to the finish callback.
		is_skipped = true;

		// 渡されたデリゲートを登録
		adFinishCallback = finishFunc;
		// Replaces any callbacks still pending from an earlier play.
		adPauseCallback = pauseFunc;

		// ゾーンを位置情報から割り出し
		var zone = (AdMovieSelector.eZone)System.Enum.ToObject( typeof( AdMovieSelector.eZone), zoneNo);
		// Turns zoneNo into an AdMovieSelector.eZone member name for the event names, so a member
		// named N gives N_Play; a number with no member gives a null name and just "_Play".
		var zone_name = System.Enum.GetName(typeof(AdMovieSelector.eZone), zone);
		try {
        	// An exception from ShowContent is caught, logged as a failed event, and reported as
        	// false.
        	playableZoneList[GetZoneID(zoneNo)].ShowContent();
		}
		catch( Exception)
		{
			TrackEvent("Ad_Movie", zone_name + "_Faild", "Tapjoy", string.Empty);
			return false;
		}

		// 再生開始を記録
		TrackEvent("Ad_Movie", zone_name + "_Play", "Tapjoy", string.Empty);
		return true;
	}

    /**
     * ポーズ状態遷移
     * pauseStatusが停止状態を表します
     */
    public static void OnApplicationPause(bool pauseStatus)
	{
		if (!initialized || !Tapjoy.IsConnected || !IsConnected)
		{
			return;
		}

		// One-shot: the first pause state after a play goes to the callback, which is then
		// cleared.
		if (adPauseCallback != null)
		{
			adPauseCallback.Invoke( pauseStatus);
			adPauseCallback = null;
		}
	}

	/**
	 * 再生可能
	 */
	public static bool IsOfferWallReady(int place_no = 0 )
	{
		if (!initialized || !Tapjoy.IsConnected || !IsConnected)
		{
			return false;
		}

		if( !playableZoneList.ContainsKey(GetPlacementID(place_no)))
		{
			return false;
		}
		// Besides being listed, the wall must still report ready content; OfferWallPlay checks
		// only the listing.
		if (!playableZoneList[GetPlacementID(place_no)].IsContentReady())
		{
			return false;
		}

		return true;
	}

	/**
	 * プレイ
	 */
	public static bool OfferWallPlay(int place_no, OnAdFinishDelegate finishFunc = null, OnAdPauseDelegate pauseFunc = null)
	{
		if (!initialized || !Tapjoy.IsConnected || !IsConnected)
		{
			return false;
		}

		// プレイ可能かどうかチェック
		if (!playableZoneList.ContainsKey(GetPlacementID(place_no)))
		{
			return false;
		}

		// 渡されたデリゲートを登録
		adFinishCallback = finishFunc;
		adPauseCallback = pauseFunc;
		// ゾーンを位置情報から割り出し
		try {
        	playableZoneList[GetPlacementID(place_no)].ShowContent();
		}
		catch( Exception)
		{
			return false;
		}

		// 再生開始を記録
		TrackEvent("OfferWall", "WallOpen", GetPlacementID(place_no), string.Empty);
		return true;
	}

	/**
	 * 広告再生終了
	 * Tapjoyでは終了ではなく一度再生を始めたら再度キャッシュを作り直している
	 */
	static void OnAdFinished(TJPlacement placement)
	{
		// 再生終了を通知する
		if (adFinishCallback != null)
		{
			// Cleared after firing so a later dismiss without a new play calls nothing.
			adFinishCallback.Invoke( is_skipped);
			adFinishCallback = null;
		}

		// 再生可能からは抜く
		playableZoneList.Remove(placement.GetName());
	
		// 再読み込み開始
		placement.RequestContent();
	}

    /// <summary>
    /// Clears the flag OnAdFinished passes on, so a video that completes before its dismiss is
    /// reported as not skipped.
    /// </summary>
    static void OnVideoComplete(TJPlacement placement)
	{
		// 最後まで視聴したことを記録する
		is_skipped = false;
	}
}
