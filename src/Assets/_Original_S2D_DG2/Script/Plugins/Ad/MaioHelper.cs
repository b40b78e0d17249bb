/*
 * Wraps the static Maio SDK for rewarded-video playback. Init registers SDK event handlers once
 * and starts the SDK; Play then shows the ad for a zone number mapped onto the zone ID table. A
 * zone counts as playable if the SDK's CanShow says so or if a list kept in step with the SDK's
 * availability event contains it. Each Play stores one-shot finish and pause callbacks: the SDK's
 * finish event records the skip result, and the close event hands it to the finish callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Maio広告のヘルパー
/// </summary>
public class MaioHelper
{
	protected MaioHelper()
	{
	}

	/// <summary>
	/// ゾーンID決定
	/// </summary>
	private static string GetZoneID(int zoneNo)
	{
		// Zone numbers wrap around the table; with one entry, zoneNo 3 gives 3 % 1 = 0, the first
		// ID.
		return zones[zoneNo % zones.Length];
	}

	// 初期化済みフラグ
	private static bool initialized = false;

	//メディアID
	private const string MEDIA_ID = "YOUR_MAIO_MEDIA_ID";

	// 通常のゾーン
	private static string[] zones = new string[] {
		"YOUR_MAIO_ZONE_ID",
	};

	// 再生可能ゾーンリスト
	static List<string> playableZoneList = new List<string>();

	// 終了コールバック
	public delegate void OnAdFinishDelegate(bool skipped);
	public static OnAdFinishDelegate adFinishCallback = null;

	// ポーズコールバック
	public delegate void OnAdPauseDelegate(bool isPaused);
	public static OnAdPauseDelegate adPauseCallback = null;

	//スキップされたか格納フラグ
	public static bool is_skipped = false;


	/// <summary>
	/// 実行が可能か
	/// </summary>
	public static bool IsInitialized()
	{
		return initialized;
	}

	/// <summary>
	/// 対象ゾーンが再生可能であればtrueを返す
	/// </summary>
	public static bool IsAdPlayable(int zoneNo)
	{
		if (!initialized)
		{
			return false;
		}

		// Either the SDK reporting the zone showable now or an earlier availability event marking
		// it true is enough.
		return Maio.CanShow(GetZoneID(zoneNo)) || playableZoneList.Contains(GetZoneID(zoneNo));
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public static void Init()
	{
		Init(MEDIA_ID);
	}

	/// <summary>
	/// 初期化 エントリーポイント
	/// </summary>
	private static void Init(string mediaId)
	{
		if (initialized)
		{
			// Returning here keeps the SDK handlers from being registered more than once.
			return;
		}
		// パラメータ設定
		Maio.SetAdTestMode(false);

		// コールバック登録
		Maio.OnClosedAd += OnAdClosed;
		Maio.OnFinishedAd += OnAdFinished;
		// Keeps playableZoneList free of duplicates: a zone is added on true and removed on false.
		Maio.OnChangedCanShow += delegate (string zoneId, bool newValue)
		{
			if (newValue && !playableZoneList.Contains(zoneId))
			{
				playableZoneList.Add(zoneId);
			}
			else if (!newValue && playableZoneList.Contains(zoneId))
			{
				playableZoneList.Remove(zoneId);
			}
		};
	// Start
	Maio.Start(mediaId);
		// フラグを最後に設定
		initialized = true;
	}

	public static bool Play(int zoneNo, OnAdFinishDelegate finishFunc = null,OnAdPauseDelegate pauseFunc = null)
	{
		// 初期化されてなければ再生しない
		if (!initialized)
		{
			return false;
		}

		// 対象ゾーンでなければ再生しない
		if (!IsAdPlayable(zoneNo))
		{
			return false;
		}

		// コールバック関数を記憶
		adFinishCallback = finishFunc;

		// ポーズ時のコールバック関数を記憶
		adPauseCallback = pauseFunc;

		// スキップフラグ初期化
		is_skipped = true;

		// 再生
		try
		{
			// is_skipped was set to true above, so if the SDK closes the ad without a finish
			// event, the finish callback receives true.
			Maio.Show(GetZoneID(zoneNo));
		}
		catch (Exception)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// アプリケーションのポーズ状態変化を通知
	/// </summary>
	public static void OnApplicationPause(bool pauseStatus)
	{
		if (!initialized)
		{
			return;
		}
		if (adPauseCallback != null)
		{
			adPauseCallback(pauseStatus);
			// Clearing makes the pause callback fire for only the first pause change after Play.
			adPauseCallback = null;
		}
	}

	/// <summary>
	/// 広告が完了
	/// </summary>
	/// <param name="zoneId">ゾーンID</param>
	/// <param name="playtime">再生時間</param>
	/// <param name="skipped">スキップされたならtrue</param>
	/// <param name="rewardParam">リワードパラメータ</param>
	public static void OnAdFinished(string zoneId, int playtime, bool skipped, string rewardParam)
	{
		//スキップ格納
		is_skipped = skipped;
	}

	/// <summary>
	/// 広告が閉じる
	/// </summary>
	/// <param name="zoneId">ゾーンID</param>
	public static void OnAdClosed(string zoneId)
	{
		if (adFinishCallback != null)
		{
			adFinishCallback(is_skipped);
			// Clearing makes each Play's finish callback run at most once, even if more close
			// events arrive.
			adFinishCallback = null;
		}
	}
}
