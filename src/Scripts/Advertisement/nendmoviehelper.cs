/*
 * Drives one nend rewarded video ad through static state. Init creates the ad from the current
 * platform's setting record, subscribes to its closed and completed events, and starts loading.
 * Play shows the ad only when it exists and is loaded, and stores the finish and pause callbacks.
 * When the ad closes, the finish callback is told whether the ad was not completed, and a new load
 * starts. Release unsubscribes and drops the ad so that Init can create it again.
 */
using UnityEngine;
using NendUnityPlugin.AD.Video;

/**
 * Nend動画広告管理クラス
 */
public static class NendMovieHelper
{
	/** インスタンス */
	private static NendAdRewardedVideo m_RewardedVideoAd;

	/** 広告視聴成功 */
	private static bool m_isSuccessAD;

	/** プレイイベントのデリゲート */
	private static AdMovieSelector.OnAdFinishDelegate m_onFinish;

	/** 停止イベントのデリゲート */
	private static AdMovieSelector.OnAdPauseDelegate m_onPause;

	/** ロードが成功したかどうか */
	private static bool IsSuccessLoaded
	{
		// A missing ad counts as not loaded.
		get{ return (m_RewardedVideoAd == null)? false: m_RewardedVideoAd.IsLoaded(); }
	}

	public static bool Inited
	{
		get { return !(m_RewardedVideoAd == null); }
	}

	/**
	 * 初期化
	 */
	public static void Init()
	{
		if (m_RewardedVideoAd == null)
		{
			int video_index = 0;

			// 動画用のIDを取得
			video_index = (int)(Application.platform == RuntimePlatform.IPhonePlayer ? NendAdHelper.eAdNendId.NEND_AD_MOVIE_IOS : NendAdHelper.eAdNendId.NEND_AD_MOVIE_ANDROID);

			s_nend_setting.Record nend_data = StaticTextLoader.GetNendAdData( video_index);
			if( nend_data == null)
			{
				return;
			}

			m_RewardedVideoAd = NendAdRewardedVideo.NewVideoAd(nend_data.spot_id.ToString(), nend_data.api_key);
			m_RewardedVideoAd.AdClosed += OnFinishedAD;
			m_RewardedVideoAd.AdCompleted += OnSuccessADPlayed;
		}
		// This also runs when the ad already exists, so calling Init again starts another load.
		StartLoad();

		Debug.Log("Nend Movie Initialized");
	}

	/**
	 * リリース
	 */
	public static void Release()
	{
		if (m_RewardedVideoAd  != null)
		{
			m_RewardedVideoAd.AdClosed -= OnFinishedAD;
			m_RewardedVideoAd.AdCompleted -= OnSuccessADPlayed;
			m_RewardedVideoAd.Release();
			m_RewardedVideoAd = null;
		}
	}

	/**
	 * アプリケーション停止
	 */
	public static void OnApplicationPause(bool pauseStatus)
	{
		// Pauses are forwarded only after a Play call that supplied a callback.
		if (m_onPause != null)
		{
			m_onPause(pauseStatus);
		}
	}

	/**
	 * 広告プレイ可能チェック
	 */
	public static bool IsAdPlayable(int zone = 0)
	{
		return IsSuccessLoaded && Inited;
	}

	/**
	 * プレイ
	 */
	public static bool Play(int zone = 0, AdMovieSelector.OnAdFinishDelegate onFinish = null, AdMovieSelector.OnAdPauseDelegate onPause = null)
	{
		if (!Inited)
		{
			return false;
		}

		if (!IsSuccessLoaded)
		{
			return false;
		}

		// Callbacks are replaced only on a successful Play; a refused Play keeps the earlier ones.
		m_onFinish = onFinish;
		m_onPause = onPause;

		_Play();
		return true;
	}

	/**
	 * ロードが完了したら動画を再生する
	 */
	private static void _Play()
	{
		// Reset so that a completion from an earlier showing is not carried over.
		m_isSuccessAD = false;
		m_RewardedVideoAd.Show();
	}

	/**
	 * ロード開始
	 */
	private static void StartLoad()
	{
		m_RewardedVideoAd.Load();
	}

	/**
	 * 報酬の付与も含めて終了
	 */
	static private void OnFinishedAD(NendAdVideo  instance)
	{
		if (m_onFinish != null) {
			// The argument is true when the ad closed without AdCompleted firing since Show; after
			// a completed view it is false.
			m_onFinish( !m_isSuccessAD);
		}
		// Reloads right away so that the next Play can find a loaded ad.
		StartLoad();
	}

	/**
	 * 動画再生成功
	 */
	static private void OnSuccessADPlayed( NendAdVideo  instance)
	{
		m_isSuccessAD = true;
	}

	/**
	 * 動画再生失敗
	 */
	static private void OnFailADPlayed( NendAdVideo instance)
	{
		m_isSuccessAD = false;
	}
}
