/*
 * Wraps the nend banner and interstitial ads behind one scene component that is reached through a
 * static instance. Setup creates the helper prefab once and parents it, and Awake stores the
 * instance. Init builds the footer banner through the lazy footerBanner property from ad-setting
 * records and marks the banner ready, after which SetIsShowFooterBanner shows or hides it and
 * records the requested state in isPlaying. InitInterstitial must run before LoadInterstitial and
 * ShowInterstitial, because until then both return without doing anything.
 */
using UnityEngine;
using System;
using NendUnityPlugin.AD;
using NendUnityPlugin.Common;

/**
 * Nend広告補助クラス
 */
public class NendAdHelper : MonoBehaviour
{
    /**
     * Nend広告の管理ID
     * 指定する数値が重要になるため、
     * 各プロジェクト台ので内容を確認してください。
     */
    public enum eAdNendId
    {
        /// <summary>
        /// UNKONWN takes 0, so the other members get 1 through 6 in declaration order. Those
        /// integers are the keys passed to GetNendAdData, so reordering members changes which
        /// record is fetched.
        /// </summary>
        UNKONWN = 0,                    //!< 取得エラー時の誤動作防止用

        /** AD_BANNER */
        NEND_AD_FOTTER_ANDROID,         //!< フッターAndroid
        NEND_AD_FOTTER_IOS,             //!< フッターIOS

        /** AD_INTERSTITIAL */
        NEND_AD_INTERSTITIAL_ANDROID,   //!< 中間位置Android
        NEND_AD_INTERSTITIAL_IOS,       //!< 中間位置IOS

        /* AD_NATIVE */
        NEND_AD_MOVIE_ANDROID,          //!< 動画Android
        NEND_AD_MOVIE_IOS,              //!< 動画IOS
    }

    /** バナー広告情報 */
    public class NendAdBannerExt
    {
        public NendAdBanner banner;     //!< バナー広告
        public bool isReceived;         //!< 受信したかどうか
        public int nendId;              //!< NendID
        public double intervalSecond;   //!< 取得間隔(秒)
    }

    /** 再生中かどうか */
    public bool isPlaying;

    /** 初期化チェック */
    bool mIsInitBanner;

    /** 中間画面初期化チェック */
    bool mIsInitInterstitial;

    /** フッターバナー */
    NendUnityPlugin.AD.NendAdBanner mFooterBanner;

    /** インスタンス */
    static NendAdHelper mInstance = null;

    /**
     * インスタンスの公開
     */
    public static NendAdHelper Instance
    {
        get { return mInstance; }
    }

    /**
     * 処理開始
     */
    void Awake()
	{
        // Setup's early return depends on this assignment; a second instance created later would
        // replace the stored one.
        mInstance = this;
	}

	/**
	 * セットアップ
	 */
    public static GameObject Setup(Transform parent)
	{
        // When an instance already exists, its GameObject is returned and the given parent is not
        // applied.
        if (mInstance != null)
		{
            return mInstance.gameObject;
		}

        GameObject go_res = (GameObject)Instantiate(Resources.Load("Ad/NendAdHelper"));
        if( go_res != null)
        {
            go_res.transform.parent = parent;
        }

        return go_res;
	}

    /**
     * 初期化
     */
    public void Init()
    {
        // Reading footerBanner creates the banner here. If either setting record is missing it
        // stays null, mIsInitBanner stays false, and SetIsShowFooterBanner ignores every call.
        if (footerBanner == null)
        {
            return;
        }

        Debug.LogWarning("NendAd Init Finish.");
        mIsInitBanner = true;
    }

    /**
     * 中間位置広告初期化
     */
    public void InitInterstitial()
    {
        NendAdInterstitial.Instance.AdClicked += (sender, e) =>
        {
        };

        NendAdInterstitial.Instance.AdLoaded += (sender, e) =>
        {
        };

        NendAdInterstitial.Instance.AdShown += (sender, e) =>
        {
        };

        mIsInitInterstitial = true;
        // The flag is set first, because LoadInterstitial returns early without it.
        LoadInterstitial();
    }

    /**
     * フッターバナープロパティ
     */
    public NendAdBanner footerBanner
    {
        get {
            if (mFooterBanner == null)
            {
                // Both platform records are required because SetAccount takes both key and spot
                // pairs. If either is null the property returns null and retries on its next read.
                s_nend_setting.Record data_a = StaticTextLoader.GetNendAdData( (int)eAdNendId.NEND_AD_FOTTER_ANDROID );
                s_nend_setting.Record data_i = StaticTextLoader.GetNendAdData( (int)eAdNendId.NEND_AD_FOTTER_IOS );
                if( data_a == null || data_i == null)
                {
                    return null;
                }

                // The account is set on the loaded prefab asset, which is then instantiated, and
                // the clone's component is cached.
                NendAdBanner prefab = Resources.Load<NendAdBanner>("Ad/NendAdBanner");
                prefab.SetAccount( data_a.api_key, data_a.spot_id, data_i.api_key, data_i.spot_id );
                GameObject go = GameObject.Instantiate<GameObject>(prefab.gameObject);
                mFooterBanner = go.GetComponent<NendAdBanner>();
                mFooterBanner.AdLoaded += (object sender, System.EventArgs args) =>
                {
                    // A banner that finishes loading while no show is requested, for example after
                    // SetIsShowFooterBanner(false), is hidden at once.
                    if (!isPlaying)
                    {
                        footerBanner.Hide();
                    }
                };
                mFooterBanner.AdFailedToReceive += (object sender, NendAdErrorEventArgs args) =>
                {
                };
            }
            return mFooterBanner;
        }
    }

    /**
     * 表示・非表示設定
     */
    public void SetIsShowFooterBanner( bool isShow)
    {
        if (!mIsInitBanner)
        {
            return;
        }

        // isPlaying is stored before Show or Hide so the AdLoaded handler sees the current
        // request.
        isPlaying = isShow;
        if (isShow) {
            footerBanner.Show();
            footerBanner.Resume();
        }
        else {
            footerBanner.Hide();
        }
    }

    /**
     * 中間広告読み込み
     */
    public void LoadInterstitial()
    {
        if (!mIsInitInterstitial)
        {
            return;
        }

        // Only the iOS player uses the iOS record; any other platform, the editor included, uses
        // the Android record.
        s_nend_setting.Record data = StaticTextLoader.GetNendAdData( (int)(Application.platform == RuntimePlatform.IPhonePlayer ? eAdNendId.NEND_AD_INTERSTITIAL_IOS : eAdNendId.NEND_AD_INTERSTITIAL_ANDROID) );
        NendAdInterstitial.Instance.Load(data.api_key, data.spot_id.ToString());
    }

    /**
     * 中間広告表示
     */
    public void ShowInterstitial()
    {
        if (!mIsInitInterstitial)
        {
            return;
        }

        s_nend_setting.Record data = StaticTextLoader.GetNendAdData( (int)(Application.platform == RuntimePlatform.IPhonePlayer ? eAdNendId.NEND_AD_INTERSTITIAL_IOS : eAdNendId.NEND_AD_INTERSTITIAL_ANDROID) );
        NendAdInterstitial.Instance.Show(data.spot_id.ToString());
    }
}
