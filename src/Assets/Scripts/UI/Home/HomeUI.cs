/*
 * Drives the home screen. It forwards button presses to Action callbacks set by the screen's
 * owner, keeps the notice, present, gacha, TV and login-bonus badges in line with DB data, and
 * runs a sliding banner carousel with page lamps. Start builds the banners and the boss-event
 * button once. OnEnable refreshes the notice, present and TV badges each time the screen is shown.
 * Update advances the carousel through an AutoScrollModel, moves it on its own every few seconds,
 * and checks the boss-event schedule once a second, rebuilding the button when the event opens or
 * closes.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UIIcon;
using UnityEngine;
using UnityEngine.UI;

public class HomeUI : MonoBehaviour
{
	//1. 冒険へ出る 2. メニュー 3. お知らせ 4. プレゼント 5. プロフィール
	public Action onPressAdventure = null;
	public Action onPressMenu = null;
	public Action onPressNotice = null;
	public Action onPressPresent = null;
	public Action onPressGacha = null;
	public Action onPressEvent = null;
    public Action onPressTv = null;
    public Action onLoginBonus = null;
    public Action onShareBonus = null;

    [SerializeField] private Canvas m_main_canvas = null;

	[SerializeField] private RectTransform m_uiSafeArea = null;
    [SerializeField] private GameObject m_loginBonusObj = null; // ログインボーナス発生時に呼び出すオブジェクト
    [SerializeField] private GameObject m_loginBonusGoldEggObj = null;//ゴールドの卵
    [SerializeField] private GameObject m_loginBonusSilverEggObj = null;//シルバーの卵
    [SerializeField] private GameObject m_snsShareBonusObj = null;			// SNSシェアボタン
    [SerializeField] private Image     m_jobUnitImge = null; // プロフィールボタン
    [SerializeField] private GameObject m_noticeNewObj = null;

    //プレゼント通知メンバ変数
	[SerializeField] private GameObject m_presentNewObj = null;

    //ガチャ通知メンバ変数
    [SerializeField] private GameObject     m_gachaIconNotice = null;

    //TV通知メンバ変数
    [SerializeField] private GameObject m_tvActive = null;

    [SerializeField] private AnimationCurve m_animationCurve = null;
    [SerializeField] private Transform m_bannerParent = null;
    [SerializeField] private Image m_bannerObj = null;
    [SerializeField] private Transform m_ToggleButtonParent = null;
    [SerializeField] private ToggleButton m_ToggleButton = null;
    private SystemData.EventData[] m_bnnerEventDatas;
    private int m_currentBannerIndex = 0;
    /// <summary>
    /// Seconds without a move before the carousel steps right by itself; the left and right presses
    /// reset this wait.
    /// </summary>
    private readonly float BANNER_UPDATE_SPAN = 5f;
    /// <summary>
    /// Banner spacing: banner i sits at x = i * 350 under m_bannerParent, and Move scrolls that
    /// parent by multiples of the same width.
    /// </summary>
    private readonly float BANNER_WITEH = 350f;
    private float m_bannerCurrentTime;
    /// <summary>
    /// Handed to AutoScrollModel as onceSec when the carousel is built.
    /// </summary>
    private float m_onceSec = 0.25f;
    private AutoScrollModel m_autoScrollModel = new AutoScrollModel();
    private List<GameObject> m_bannerObjList = new List<GameObject>();
    private List<ToggleButton> m_pageLamps = new List<ToggleButton>();

    //ボスイベントの状態
    enum eEventState
	{
		/// <summary>
		/// Active means the time table says the boss event is running now. InActive means the event
		/// exists but is outside its hours. None means there is no boss event, so Update stops
		/// checking.
		/// </summary>
		Active = 0,
		InActive,
		None
	}

    //ボスイベント表示ボタン
    [SerializeField] private GameObject m_bossEventBtn = null;
	[SerializeField] private GameObject m_stateActive = null;
	[SerializeField] private TextMeshProUGUI m_txtActiveTime = null;
	[SerializeField] private GameObject m_stateInActive = null;
	[SerializeField] private TextMeshProUGUI m_txtInActiveTime = null;
	[SerializeField] private GameObject m_stateNone = null;
	private readonly float EVENT_UPDATE_SPAN = 1f;
	/// <summary>
	/// Starts at None, so Update does no event checking until SetEventBtn finds an event.
	/// </summary>
	private eEventState m_eEventState = eEventState.None;

	// ボスイベントの情報
	private SystemData.EventData m_bossEvent;
	private float m_eventCurrentTime;

	private void Start()
	{
		// Without the safe-area reference, none of the badge, banner or event setup below runs.
		if(!m_uiSafeArea)
		{
			return;
		}

        // ログインボーナス時に呼び出しを行う
        GameObjectUtil.SetActiveWhenNeeded(m_loginBonusObj, false);
        // The login-bonus object is hidden first and shown only when the bonus is available; then
        // one egg variant, gold or silver, is chosen by DB.IsLoginBonusGoldEgg.
        if(DB.GetTimeBonusIsEnable(GameClass.eTimeType.LoginBonus)) // 呼び出しが可能な場合
        {
            GameObjectUtil.SetActiveWhenNeeded(m_loginBonusObj, true);
            GameObjectUtil.SetActiveWhenNeeded(m_loginBonusGoldEggObj, DB.IsLoginBonusGoldEgg());
            GameObjectUtil.SetActiveWhenNeeded(m_loginBonusSilverEggObj, !DB.IsLoginBonusGoldEgg());
        }
		SetJobUnitImage();
        SetNoticeAndPresentNew();
		SetEventBtn();
        SetHomeBanner();
    }

    /// <summary>
    /// Unity runs OnEnable before Start on first activation, so the badges are set twice then; each
    /// later re-enable refreshes them and the TV badge.
    /// </summary>
    private void OnEnable()
    {
        SetNoticeAndPresentNew();
        SetTvActive();
    }

    public void    SetJobUnitImage()
    {
        // The sprite arrives asynchronously, so the image reference is checked again inside the
        // callback.
        StaticResourcePool.GetAsync_JobSprite(DB.GetDeckJobId(), (Sprite _asset) => {
            if (m_jobUnitImge != null)
            {
                m_jobUnitImge.sprite = _asset;
            }
        });
    }
    public void SetNoticeAndPresentNew()
	{
		bool isNotice = false;
		SystemData.Notice[] noticeList = DB.GetNoticeList();
		if (noticeList != null)
		{
			for (int i = 0; i < noticeList.Length; i++)
			{
				// A notice counts as new only while it is live and unread: startTime <= server
				// time < endTime and isRead false. The first such notice ends the search.
				if (noticeList[i].startTime > TimeManager.serverTime || noticeList[i].endTime <= TimeManager.serverTime || noticeList[i].isRead)
				{
					continue;
				}

				isNotice = true;
				break;
			}
		}

		// お知らせのアイコン
		if (m_noticeNewObj != null)
		{
			m_noticeNewObj.SetActive(isNotice);
		}

		// プレゼントのアイコン
		if (m_presentNewObj != null)
		{
			// The present badge shows whenever the present array has any entries.
			m_presentNewObj.SetActive(DB.mPresentData != null && DB.mPresentData.Length > 0);
		}
	}
	public void SetTvActive()
    {
        bool is_enable = false;
		if (DB.mUserTvData != null && DB.mAdSetting != null)
		{
			// Once the stored update time has passed, playCount is zeroed in DB.mUserTvData
			// itself. The badge then shows while playCount is below tvDayLimit: 2 plays against a
			// limit of 3 shows it.
			if(DB.mUserTvData.updateSec < TimeManager.serverTime)
			{
				DB.mUserTvData.playCount = 0;
			}
			is_enable = DB.mUserTvData.playCount < DB.mAdSetting.tvDayLimit;
		}
		// If either the TV data or the ad settings are missing, the badge stays hidden.
		GameObjectUtil.SetActiveWhenNeeded(m_tvActive, is_enable);
    }

    public void OnPressAdventure()
	{
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		NullCheckUtil.Execute_Action( onPressAdventure );
	}

	public void OnPressMenu()
	{
		NullCheckUtil.Execute_Action( onPressMenu );
	}

	public void OnPressNotice()
	{
		NullCheckUtil.Execute_Action( onPressNotice );
	}

	public void OnPressPresent()
	{
		NullCheckUtil.Execute_Action( onPressPresent );
	}

    public void OnPressGacha()
    {
        NullCheckUtil.Execute_Action( onPressGacha );
    }

    public void OnPressEvent()
    {
        NullCheckUtil.Execute_Action( onPressEvent );
    }

    public void OnPressTv()
    {
        NullCheckUtil.Execute_Action(onPressTv);
    }

    public void OnPressLoginBonus()
    {
        // The bonus object is hidden before the callback runs, so the button disappears as soon as
        // it is pressed.
        m_loginBonusObj.SetActive(false);
        NullCheckUtil.Execute_Action(onLoginBonus);
    }

	public void OnPressShare()
	{
        NullCheckUtil.Execute_Action(onShareBonus);
        GameObjectUtil.SetActiveWhenNeeded(m_snsShareBonusObj, false);
    }

	/// <summary>
	/// UI用のカメラを反映させるための処理
	/// </summary>
	/// <param name="_camera"></param>
	public void SetCamera( Camera _camera )
	{
		if ( m_main_canvas != null )
		{
			// The render mode is switched as well, because worldCamera only takes effect on a
			// ScreenSpaceCamera canvas.
			m_main_canvas.worldCamera = _camera;
			m_main_canvas.renderMode = RenderMode.ScreenSpaceCamera;
		}
	}

	public void SetEventBtn()
	{
		// The event is kept in m_bossEvent because Update re-reads its time table every second.
		m_bossEvent = EventCalendar.GetEventDataByCategory(GameClass.eEventCategory.Boss,true);

		// イベント開催がなければここで閉じる
		if(m_bossEvent==null)
		{
			GameObjectUtil.SetActiveWhenNeeded(m_bossEventBtn,false);
			GameObjectUtil.SetActiveWhenNeeded(m_stateNone,true);
			m_eEventState = eEventState.None;
			return;
		}

		bool isActive = EventCalendar.check_hour(m_bossEvent.timeTable);
		if (isActive)
		{
			// The time text is blanked here and filled by Update at its next one-second tick.
			m_txtActiveTime.text = string.Empty;
			m_eEventState = eEventState.Active;
		}
		else
		{
			m_txtInActiveTime.text = string.Empty;
			m_eEventState = eEventState.InActive;
		}

		// Only one of the active and inactive panels is visible, chosen by isActive.
		GameObjectUtil.SetActiveWhenNeeded(m_bossEventBtn,true);
		GameObjectUtil.SetActiveWhenNeeded(m_stateActive,isActive);
		GameObjectUtil.SetActiveWhenNeeded(m_stateInActive,!isActive);
	}

	public void SetHomeBanner()
    {
        // A null result leaves m_bannerObjList empty, so Update never scrolls.
        m_bnnerEventDatas = EventCalendar.GetHomeBannerEventDatas();
        if(m_bnnerEventDatas == null)
		{
            return;
		}

        m_bannerObjList = new List<GameObject>();
        for (int i = 0; i < m_bnnerEventDatas.Length; i++)
        {
            // Each banner is cloned from the template and placed one width to the right of the
            // last: the third banner (i = 2) sits at x = 700.
            var obj = Instantiate(m_bannerObj, m_bannerParent);
            obj.transform.localPosition = new Vector3(i * BANNER_WITEH, 0f, 0f);
            // The sprite loads asynchronously; the captured clone is checked in case it was
            // destroyed before loading finished.
            StaticResourcePool.GetAsync_HomeBannerSprite(m_bnnerEventDatas[i].eventId,m_bnnerEventDatas[i].bannerPath, (Sprite _spr) => {
                if (obj != null)
                {
                    obj.sprite = _spr;
                }
            });
            obj.gameObject.SetActive(true);
            m_bannerObjList.Add(obj.gameObject);

            // ページランプ生成
            var lamp = GameObject.Instantiate<ToggleButton>(m_ToggleButton, m_ToggleButtonParent);
            lamp.gameObject.SetActive(true);
            m_pageLamps.Add(lamp);
        }

        m_autoScrollModel.animationCurve = m_animationCurve;
        m_autoScrollModel.onceSec = m_onceSec;
        // maxIndex is the banner count. It is the wrap length for the left and right steps and the
        // scale factor in Move.
        m_autoScrollModel.maxIndex = m_bnnerEventDatas.Length;
        m_autoScrollModel.index = 0;
        m_autoScrollModel.cb_onChangeNormalize = Move;
        UpdatePageRamp();
    }

    private void Move(float _normalize)
    {
        // Scrolls the parent left by width × banner count × the normalized value. With 4 banners,
        // 0.5 gives -700, which brings the banner at x = 700 to the parent's origin.
        m_bannerParent.localPosition = new Vector3(-1f * BANNER_WITEH * m_autoScrollModel.maxIndex * _normalize, 0f);
    }

    public void OnPressHomeBanner()
    {
        // Taps during a scroll are ignored, so the index read below matches the banner on screen.
        if (m_autoScrollModel.moving)
        {
            return;
        }

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        if (m_bnnerEventDatas == null || m_bnnerEventDatas.Length <= m_autoScrollModel.index) return;

        switch (m_bnnerEventDatas[m_autoScrollModel.index].bannerType)
        {
            case GameClass.eHomeBannerType.MoveScene:
                // For MoveScene, bannerOpen holds a scene number, parsed as an int and cast to
                // SceneManager.eScene. int.Parse throws if the text is not numeric.
                var sceneNo = int.Parse(m_bnnerEventDatas[m_autoScrollModel.index].bannerOpen);
                Singleton<SceneManager>.Instance.ChangeScene((SceneManager.eScene)sceneNo);
                break;
            case GameClass.eHomeBannerType.NoticeOpen:
                // For NoticeOpen, bannerOpen is parsed as the notice to open in the Notice tab;
                // the callback refreshes the badges when it runs.
                PopupManager.Instance.Open<Popup_Notice>(Popup_Notice.eTabType.Notice, int.Parse(m_bnnerEventDatas[m_autoScrollModel.index].bannerOpen), new System.Action(() =>
                {
                    SetNoticeAndPresentNew();
                }));
                break;
            case GameClass.eHomeBannerType.OpenURL:
                if (string.IsNullOrEmpty(m_bnnerEventDatas[m_autoScrollModel.index].bannerOpen) == false)
                {
                    Application.OpenURL(m_bnnerEventDatas[m_autoScrollModel.index].bannerOpen);
                }
                break;
            case GameClass.eHomeBannerType.WebView:
                if (string.IsNullOrEmpty(m_bnnerEventDatas[m_autoScrollModel.index].bannerOpen) == false)
                {
                    // The footer ad banner is hidden while the full-screen web view is open. One
                    // shared callback restores it on Close, Accept or Refuse.
                    BannerManager.Instance.SetFooterBannerActive(false, BannerManager.eAD_TYPE.UNKNOWN);
                    var tagCallBackReceiver = new WebViewTagCallBackReceiver();
                    Action<string> callback = (string _s) => {
                        BannerManager.Instance.SetFooterBannerActive(true, BannerManager.eAD_TYPE.UNKNOWN);
                    };
                    tagCallBackReceiver.SetCallBack(WebViewTagCallBackReceiver.eCallBackType.Close, callback);
                    tagCallBackReceiver.SetCallBack(WebViewTagCallBackReceiver.eCallBackType.Accept, callback);
                    tagCallBackReceiver.SetCallBack(WebViewTagCallBackReceiver.eCallBackType.Refuse, callback);

                    PopupManager.Instance.Open<Popup_FullScreenWeb>(
                        m_bnnerEventDatas[m_autoScrollModel.index].bannerOpen,
                        tagCallBackReceiver
					);
                }
                break;
        }
    }

    public void OnPressHomeBannerLeft()
    {
        if (m_autoScrollModel.moving)
        {
            return;
        }

        // Mathf.Repeat wraps the index: stepping left from 0 with 3 banners gives Repeat(-1, 3) =
        // 2, the last banner.
        m_autoScrollModel.index = (int)Mathf.Repeat(m_autoScrollModel.index - 1, m_autoScrollModel.maxIndex);
        UpdatePageRamp();
        // Resetting the timer restarts the five-second wait before the next automatic step.
        m_bannerCurrentTime = 0f;
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
    }

    public void OnPressHomeBannerRight()
    {
        if (m_autoScrollModel.moving)
        {
            return;
        }

        // Stepping right from the last banner wraps: index 2 of 3 gives Repeat(3, 3) = 0.
        m_autoScrollModel.index = (int)Mathf.Repeat(m_autoScrollModel.index + 1, m_autoScrollModel.maxIndex);
        UpdatePageRamp();
        m_bannerCurrentTime = 0f;
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
    }

    /// <summary>
    /// Automatic step used by Update, without a sound. While the model is moving it returns without
    /// resetting the timer, so Update retries every frame until the scroll ends.
    /// </summary>
    public void OnPressHomeBannerRightAuto()
    {
        if (m_autoScrollModel.moving)
        {
            return;
        }

        m_autoScrollModel.index = (int)Mathf.Repeat(m_autoScrollModel.index + 1, m_autoScrollModel.maxIndex);
        UpdatePageRamp();
        m_bannerCurrentTime = 0f;
    }

    private void UpdatePageRamp()
    {
        // Turns on only the lamp whose index equals the current banner index; destroyed lamps are
        // skipped.
        for (int i = 0; i < m_pageLamps.Count; i++)
        {
            if (!m_pageLamps[i])
            {
                continue;
            }
            m_pageLamps[i].IsOn = (i == m_autoScrollModel.index);
        }
    }

    private void Update()
	{
        // The carousel animates and steps on its own only with two or more banners.
        if (m_bannerObjList.Count > 1)
        {
            m_autoScrollModel.Update();

            // バナースクロール
            m_bannerCurrentTime += Time.deltaTime;
            if (m_bannerCurrentTime > BANNER_UPDATE_SPAN)
            {
                OnPressHomeBannerRightAuto();
            }
        }

        // ボスイベント表示
        if (m_eEventState!=eEventState.None)
        {
            // The timer is reset after each check, so the schedule is read about once a second and
            // only while an event exists.
            m_eventCurrentTime += Time.deltaTime;
            if (m_eventCurrentTime > EVENT_UPDATE_SPAN)
            {
                m_eventCurrentTime = 0;
                bool isActive = EventCalendar.check_hour(m_bossEvent.timeTable);

                switch(m_eEventState)
                {
                case eEventState.Active:
                        // While active, the end-time text is refreshed each tick. When the time
                        // table stops reporting active hours, SetEventBtn rebuilds the button and
                        // the state.
                        m_txtActiveTime.text = EventCalendar.GetEventBossEndTime();
                        if(!isActive)
                        {
                            // ボスイベント状態更新
                            SetEventBtn();
                        }
                    break;
                case eEventState.InActive:
                        if(m_bossEvent!=null)
                        {
                            // While inactive, this shows the next opening time and switches to the
                            // active state once the time table reports that the event has opened.
                            m_txtInActiveTime.text = EventCalendar.GetEventBossOpenTime(m_bossEvent.timeTable);
                        }
                        if(isActive)
                        {
                            // ボスイベント状態更新
                            SetEventBtn();
                        }
                    break;
                }
            }
        }

        // ガチャバナー有効化
        if (m_gachaIconNotice)
        {
        	// The gacha badge is set again every frame from DB.
        	GameObjectUtil.SetActiveWhenNeeded(m_gachaIconNotice, DB.IsGachaNoticeActive());
        }
	}
}
