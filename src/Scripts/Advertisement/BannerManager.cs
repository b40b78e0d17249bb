/*
 * Lazily created singleton that draws one footer banner network by weight from the rates in
 * DB.mAdSetting. It then shows that network and hides the rest. The choice is kept in m_adType and
 * reused by later calls until a caller names a type. Each network is initialised the first time it
 * is shown and recorded in m_initialized. A network that was never shown is skipped when hiding.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// フッターバナー広告の管理
/// 広告設定 (DB.mAdSetting) の割合で純広・Nend・iMobile から表示する広告を決めて、表示・非表示を切りかえる
/// </summary>
public class BannerManager : MonoBehaviour
{
	/// <summary>
	/// 広告の種類
	/// </summary>
	public enum eAD_TYPE
	{
		UNKNOWN = 0,	//!< 指定なし（設定の割合で決めたもの）
		PURE,			//!< 純広
		NEND,			//!< Nend
		IMOBILE,		//!< iMobile
	}

	/// <summary>
	/// 純広バナー
	/// </summary>
	[SerializeField]
	private PureAdBanner m_pureAdBanner;

	/// <summary>インスタンス</summary>
	private static BannerManager mInstance = null;

	/// <summary>表示する広告</summary>
	private eAD_TYPE m_adType = eAD_TYPE.UNKNOWN;

	/// <summary>初期化した広告</summary>
	private HashSet<eAD_TYPE> m_initialized = new HashSet<eAD_TYPE>();

	/// <summary>
	/// インスタンスの参照取得（無ければ作る）
	/// </summary>
	public static BannerManager Instance
	{
		get
		{
			// A manager created here has no inspector-assigned m_pureAdBanner, so the pure banner
			// can never be drawn or shown through it.
			if (mInstance == null)
			{
				GameObject go = new GameObject("BannerManager");
				DontDestroyOnLoad(go);
				mInstance = go.AddComponent<BannerManager>();
			}
			return mInstance;
		}
	}

	void Awake()
	{
		// Keeps the first instance registered. A later copy does not replace it.
		if (mInstance == null)
		{
			mInstance = this;
		}
	}

	void OnDestroy()
	{
		// Clears the reference only when this copy is the registered one, so destroying a second
		// copy leaves the first reachable.
		if (mInstance == this)
		{
			mInstance = null;
		}
	}

	/// <summary>
	/// フッターバナーの表示・非表示
	/// </summary>
	/// <param name="is_enable">表示するか</param>
	/// <param name="ad_type">表示する広告（UNKNOWN なら設定の割合で決める）</param>
	public void SetFooterBannerActive(bool is_enable, eAD_TYPE ad_type = eAD_TYPE.UNKNOWN)
	{
		// An explicit type replaces the stored choice even when hiding, and later UNKNOWN calls
		// reuse it.
		if (ad_type != eAD_TYPE.UNKNOWN)
		{
			m_adType = ad_type;
		}
		else if (is_enable && m_adType == eAD_TYPE.UNKNOWN)
		{
			// Draws only when showing with nothing chosen yet. If the draw returns UNKNOWN, all
			// three are hidden and the next show draws again.
			m_adType = SelectAdType();
		}

		// Every type gets its own flag, so switching types hides the previous one in the same
		// call.
		SetAdActive(eAD_TYPE.PURE, is_enable && m_adType == eAD_TYPE.PURE);
		SetAdActive(eAD_TYPE.NEND, is_enable && m_adType == eAD_TYPE.NEND);
		SetAdActive(eAD_TYPE.IMOBILE, is_enable && m_adType == eAD_TYPE.IMOBILE);
	}

	/// <summary>
	/// 設定の割合で表示する広告を抽選する
	/// </summary>
	private eAD_TYPE SelectAdType()
	{
		if (DB.mAdSetting == null)
		{
			return eAD_TYPE.UNKNOWN;
		}

		//割合を格納
		List<KeyValuePair<eAD_TYPE, int>> _rateList = new List<KeyValuePair<eAD_TYPE, int>>();
		// The pure banner joins the draw only when its component is assigned and DB.mPureAdBanner
		// has at least one entry.
		if (DB.mAdSetting.bannerPure > 0 && m_pureAdBanner != null && DB.mPureAdBanner != null && DB.mPureAdBanner.Length > 0)
		{
			_rateList.Add(new KeyValuePair<eAD_TYPE, int>(eAD_TYPE.PURE, DB.mAdSetting.bannerPure));
		}
		if (DB.mAdSetting.bannerNend > 0)
		{
			_rateList.Add(new KeyValuePair<eAD_TYPE, int>(eAD_TYPE.NEND, DB.mAdSetting.bannerNend));
		}
		if (DB.mAdSetting.bannerImobile > 0)
		{
			_rateList.Add(new KeyValuePair<eAD_TYPE, int>(eAD_TYPE.IMOBILE, DB.mAdSetting.bannerImobile));
		}

		// 重みの合算を取得
		int _sum = 0;
		_rateList.ForEach(obj => _sum += obj.Value);

		//重み抽選
		int rand = Random.Range(0, _sum);
		// Example with pure 20, Nend 0 and iMobile 80: Nend is left out and the sum is 100. If
		// rand is 30, it is not below 20, so it becomes 10; 10 is below 80, so IMOBILE is chosen.
		foreach (var rate in _rateList)
		{
			if (rand < rate.Value)
			{
				return rate.Key;
			}
			rand -= rate.Value;
		}
		// Reached only when no network has a positive rate, leaving the sum at 0.
		return eAD_TYPE.UNKNOWN;
	}

	/// <summary>
	/// 種類別の表示・非表示（表示するときに初めてなら初期化する）
	/// </summary>
	private void SetAdActive(eAD_TYPE _type, bool _active)
	{
		// Hiding a network that was never shown returns here, so its SDK is never set up just to
		// hide it.
		if (!_active && !m_initialized.Contains(_type))
		{
			return;
		}

		try
		{
			switch (_type)
			{
			case eAD_TYPE.PURE:
				if (m_pureAdBanner == null)
				{
					return;
				}
				// HashSet.Add is true only on the first call for a type, so each network's
				// initialisation runs at most once.
				if (_active && m_initialized.Add(_type))
				{
					m_pureAdBanner.Init();
				}
				m_pureAdBanner.SetFooterPureAdBannerActive(_active);
				break;

			case eAD_TYPE.NEND:
				if (_active && m_initialized.Add(_type))
				{
					NendAdHelper.Setup(transform);
					NendAdHelper.Instance.Init();
				}
				if (NendAdHelper.Instance != null)
				{
					NendAdHelper.Instance.SetIsShowFooterBanner(_active);
				}
				break;

			case eAD_TYPE.IMOBILE:
				if (_active && m_initialized.Add(_type))
				{
					iMobileHelper.Init();
				}
				// If iMobile setup has not completed, neither starting nor hiding the banner is
				// attempted.
				if (!iMobileHelper.IsInitialized())
				{
					return;
				}
				if (_active)
				{
					iMobileHelper.StartBannerFooter((int)iMobileHelper.eSPOT_ID.BANNER);
				}
				else
				{
					iMobileHelper.SetVisible((int)iMobileHelper.eSPOT_ID.BANNER, false);
				}
				break;
			}
		}
		catch (System.Exception e)
		{
			//例外出てもキルしたくないのでcatchする
			Debug.LogWarning("BannerManager/SetAdActive " + _type + " : " + e.Message);
		}
	}
}
