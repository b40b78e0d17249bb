/*
 * Shows interstitial ads: first, a chance of an in-house ("pure") ad fetched from the server,
 * otherwise one external network ad. SetUp attaches or reuses the single component, and Init must
 * then run before PlayInterstitial does anything. PlayInterstitial is a coroutine that waits on a
 * server request, which OnNetworkCallback ends. It then either opens the pure-ad popup or falls
 * through to a time-gated, weight-chosen external network ad.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// インタースティシャル広告用マネージャー
/// </summary>
public class InterstitialManager : MonoBehaviour
{
	/// <summary>参照情報を持ったインスタンス</summary>
	static InterstitialManager mInstance = null;

	//広告判別用文字列
	private const string AD_NAME_IMOBILE = "iMobile";
	private const string AD_NAME_NEND = "Nend";
	private const string AD_NAME_FIVE = "Five";

	/// <summary>
	/// 60*60*12 = 43200, the fallback gap between external ads when the server setting is zero or
	/// absent.
	/// </summary>
	private readonly double DEFAULT_INTERSTITIAL_INTERVAL = 60d * 60d * 12d;

	/// <summary>広告初期化完了してるか管理</summary>
	private bool mIsInitialized = false;
	/// <summary>
	/// Static, so it counts pure ads shown across instances; only Init resets it.
	/// </summary>
	private static int mPureInterstitialCount;
	/// <summary>
	/// Set true while the pure-ad request is in flight; PlayInterstitial polls it each frame.
	/// </summary>
	private bool mIsRequest;

	/// <summary>
	/// インスタンスの参照取得
	/// </summary>
	public static InterstitialManager Instance
	{
		get { return mInstance; }
	}

	/// <summary>
	/// 広告のセットアップ
	/// </summary>
	public static InterstitialManager SetUp(GameObject go_parent)
	{
		// Object not exists
		if (!go_parent)
		{
			return null;
		}

		// InterstitialManager already prepared.
		if (mInstance)
		{
			// Already Instance Alive
			return mInstance;
		}

		//まだインスタンスが無い場合
		mInstance = go_parent.GetComponent<InterstitialManager>();
		// Reuses an existing component on the object before adding a new one.
		if (!mInstance)
		{
			mInstance = go_parent.AddComponent<InterstitialManager>();
		}

		return mInstance;
	}

	public void Init()
	{
		mPureInterstitialCount = 0;

		// Returning here leaves mIsInitialized false, so PlayInterstitial will do nothing.
		if ((DB.mAdSetting == null) || mInstance == null)
		{
			return;
		}

		// Nend
		if (DB.mAdSetting.interstitialNend > 0)
		{
			NendAdHelper.Setup(transform);
			NendAdHelper.Instance.InitInterstitial();
		}

		//iMobile
		if (DB.mAdSetting.interstitialImobile > 0)
		{
			iMobileHelper.Init();
		}

		//five
		if (DB.mAdSetting.interstitialFive > 0)
		{
			FiveHelper.InitInterstitial();
		}

		// 初期化済み
		mIsInitialized = true;
	}

	/// <summary>
	/// インタースティシャルの再生
	/// 上部にて再生した広告の種類判別定数を用いて再生
	/// </summary>
	public IEnumerator PlayInterstitial(bool is_load_first)
	{
		if (!mIsInitialized)
		{
			yield break;
		}

		//最初に純広を再生する
		mIsRequest = PureAdInterstitial(is_load_first);
		// Only OnNetworkCallback clears this, so the coroutine waits until the server answers.
		while (mIsRequest)
		{
			yield return null;
		}

		//純広を再生した場合広告系統は再生しない
		if ((DB.mPureAdInterstitial != null) && (DB.mPureAdInterstitial.adId > 0))
		{
			mPureInterstitialCount++;
			PopupManager.Instance.Open<Popup_Interstitial>();
			yield break;
		}

		// Show Operation when it started regardless of the download
		if (!is_load_first)
		{
			PlayExtarnalInterstitial();
		}
		yield break;
	}

	/// <summary>
	/// 純広のインタースティシャル再生
	/// </summary>
	/// <returns></returns>
	private bool PureAdInterstitial(bool is_load_first)
	{
		// Cleared first so a previous request's result cannot trigger the popup.
		DB.mPureAdInterstitial = null;

		//広告設定データがない場合は再生しない
		if ((DB.mAdSetting == null) || (mPureInterstitialCount >= DB.mAdSetting.pureInterstitialCount))
		{
			return false;
		}

		//抽選
		int rand = UnityEngine.Random.Range(0, 100);
		// Random.Range with ints excludes 100, so rand is 0..99; a rate of 30 passes for rand
		// 0..30, 31 values out of 100.
		if (rand <= DB.mAdSetting.pureInterstitialRate)
		{
			// WebAPI接続
			ConnectionRequest req = new ConnectionRequest(CONNECTION_TYPE.PURE_AD_INTERSTITIAL, true);
			req.postAction = POST_ACTION_TYPE.CALLBACK;
			req.postTarget = transform;
			req.input.Add((is_load_first ? "1" : "0"));
			Singleton<NetManager>.Instance.RequestConnection(req, false);

			return true;
		}

		return false;
	}

	/// <summary>APIのコールバック</summary>
	private void OnNetworkCallback(ConnectionRequest req)
	{
		// Releases the wait loop in PlayInterstitial; the request's result is read from
		// DB.mPureAdInterstitial there.
		mIsRequest = false;
	}

	/// <summary>
	/// 通常のインタースティシャル
	/// </summary>
	/// <returns> 
	/// 広告展示されたか否か
	/// </returns>
	private bool PlayExtarnalInterstitial()
	{
		double next_time = SaveDataManager.Get_LastInterstitialTime();
		double next_interval = DEFAULT_INTERSTITIAL_INTERVAL;
		if ((DB.mAdSetting != null) && (DB.mAdSetting.interstitialInterval > 0))
		{
			next_interval = DB.mAdSetting.interstitialInterval;
		}
		next_time += next_interval;

		// Example: last shown at 1000 with interval 43200 gives 44200; nothing plays until
		// serverTime reaches it.
		if (next_time > TimeManager.serverTime)
		{
			return false;
		}

		try
		{
			Play();
		}
		catch (System.Exception)
		{
			//例外出てもキルしたくないのでcatchする
		}

		// 最終表示タイミングを保存
		SaveDataManager.Set_LastInterstitialTime(TimeManager.serverTime);
		return true;
	}

	/// <summary>
	/// 種類別の広告再生
	/// </summary>
	void Play()
	{
		//割合を格納
		List<KeyValuePair<string, int>> _rateList = new List<KeyValuePair<string, int>>();
		if (DB.mAdSetting.interstitialImobile > 0)
		{
			_rateList.Add(new KeyValuePair<string, int>(AD_NAME_IMOBILE, DB.mAdSetting.interstitialImobile));
		}
		if (DB.mAdSetting.interstitialNend > 0)
		{
			_rateList.Add(new KeyValuePair<string, int>(AD_NAME_NEND, DB.mAdSetting.interstitialNend));
		}
		if (DB.mAdSetting.interstitialFive > 0)
		{
			_rateList.Add(new KeyValuePair<string, int>(AD_NAME_FIVE, DB.mAdSetting.interstitialFive));
		}

		// 値の強い順に並び替え
		_rateList.Sort((a, b) => b.Value - a.Value);

		// 重みの合算を取得
		int _sum = 0;
		// If no network has a weight, _sum is 0 and nothing is played.
		_rateList.ForEach(obj => _sum += obj.Value);

		//重み抽選
		string _selectIndex = null;
		int rand = Random.Range(0, _sum);
		foreach (var rate in _rateList)
		{
			// Example: weights Nend 50, Five 30, iMobile 20 sort in that order; rand 65 is not
			// under 50, becomes 15, which is under 30, so Five is chosen.
			if (rand < rate.Value)
			{
				// 選抜確定
				_selectIndex = rate.Key;
				break;
			}
			rand -= rate.Value;
		}

		//選抜されるキー順に格納するリスト生成
		List<string> selectList = new List<string>();

		//当たり確保
		if (_selectIndex != null)
		{
			selectList.Add(_selectIndex);
			_rateList.RemoveAll(obj => obj.Key == _selectIndex);
		}

		//残りは重みの降順で格納
		_rateList.ForEach(obj => selectList.Add(obj.Key));

		//再生処理（先頭のみ）
		if (selectList.Count > 0)
		{
			// Only the first entry is played; the rest of the ordering is unused here.
			switch (selectList[0])
			{
			case AD_NAME_IMOBILE:
				PopupManager.Instance.OpenError<Popup_iMobile_Interstitial>(1);
				break;
			case AD_NAME_NEND:
				NendAdHelper.Instance.ShowInterstitial();
				break;
			case AD_NAME_FIVE:
				FiveHelper.ShowInterstitial();
				break;
			}
		}
	}
}
