/*
 * Drives the boss challenge event screen. Load reads the boss event record, asks the server for
 * stage data only when the local stage table is empty, and waits for the reply before filling the
 * banner, date range and ranking texts. The button handlers open one popup at a time, using
 * m_eState as a lock that each popup's close callback releases. Update re-checks the event's time
 * table about once a second, refreshing the remaining-time text and the m_isActive flag that gates
 * the challenge button. Update and the reward button read m_bossEvent, which Load assigns.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

/// <summary>
/// ボスチャレンジイベントコントローラ
/// </summary>
public class BossEventController : MonoBehaviour
{
    /// <summary>
    /// Popup lock. Standby means no popup is open. PopupOpen makes every guarded button handler
    /// return early until that popup's close callback sets Standby again.
    /// </summary>
    private enum eState
    {
        Standby = 0,
        PopupOpen,
    };

    private eState m_eState;

    [SerializeField] private Image m_eventBanner;
    [SerializeField] private TextMeshProUGUI m_eventLimit;
    [SerializeField] private TextMeshProUGUI m_eventActiveTime;
    [SerializeField] private TextMeshProUGUI m_myRanking;
    [SerializeField] private TextMeshProUGUI m_myRankingPoint;
    [SerializeField] private GameObject m_objLimitText;

    private SystemData.EventData m_bossEvent;

    private bool m_isActive = false;
    /// <summary>
    /// Set to false while the stage request is in flight and back to true by OnNetworkCallback; the
    /// WaitUntil in Load polls it each frame.
    /// </summary>
    private bool mIsReqFinish = false;

    /// <summary>
    /// Seconds counted since Update last refreshed. It is compared with span (1 second) so the
    /// refresh runs about once a second instead of every frame.
    /// </summary>
    private float currentTime = 0.0f;

    private float span = 1.0f;

    //=============================================================================
    /**
    * ローディング
    */
    public IEnumerator Load()
    {
        m_bossEvent = EventCalendar.GetEventDataByCategory(GameClass.eEventCategory.Boss);

        // Starts as true so that, when stage data is already present, the WaitUntil below passes
        // on its first check and no request is sent.
        mIsReqFinish = true;
        if (DB.mBossEventStage == null || DB.mBossEventStage.Length <= 0)
        {
            mIsReqFinish = false;
            // The request carries the event id as its only input and names this transform as the
            // callback target. OnNetworkCallback is the method here that ends the wait.
            ConnectionRequest connection = new ConnectionRequest(CONNECTION_TYPE.EVENT_BOSS_STAGE);
            connection.postAction = POST_ACTION_TYPE.CALLBACK;
            connection.postTarget = this.transform;

            // 送信データ
            connection.input.Add(m_bossEvent.eventId);

            Singleton<NetManager>.Instance.RequestConnection(connection, false);
        }

        // Suspends the coroutine until mIsReqFinish is true. If it never becomes true, the texts
        // below are never filled.
        yield return new WaitUntil(() =>
        {
            return mIsReqFinish;
        });

        if (m_eventBanner != null)
        {
            // The banner stays hidden until its sprite arrives. The callback checks for null again
            // because the image may be gone by the time the asynchronous load finishes.
            m_eventBanner.enabled = false;
            StaticResourcePool.GetAsync_EventBannerSprite(m_bossEvent.eventId, (Sprite _spr) =>
            {
                if (m_eventBanner != null)
                {
                    m_eventBanner.sprite = _spr;
                    m_eventBanner.enabled = true;
                }
            });
        }

        // 開催日時の取得
        DateTime start_date = EventCalendar.GetUnixTimeToDateTime(m_bossEvent.startDate);
        DateTime end_date = EventCalendar.GetUnixTimeToDateTime(m_bossEvent.endDate);
        // The arguments map to indices 0 to 4 as start year, start month, start day, end month and
        // end day. The end year is not passed.
        m_eventLimit.text = string.Format(StaticTextLoader.GetCommonText("EventEnableDate"), start_date.Year, start_date.Month, start_date.Day, end_date.Month, end_date.Day);
        if (DB.mMyPointRanking != null)
        {
            m_myRanking.text = string.Format(StaticTextLoader.GetCommonText("PointEventRanking"), DB.mMyPointRanking.ranking);
            m_myRankingPoint.text = string.Format(StaticTextLoader.GetCommonText("EventPoint"), DB.mMyPointRanking.point);
        }
        else
        {
            // Without a ranking record, both the rank text and the point text show 0.
            m_myRanking.text = string.Format(StaticTextLoader.GetCommonText("PointEventRanking"), 0);
            m_myRankingPoint.text = string.Format(StaticTextLoader.GetCommonText("EventPoint"), 0);
        }

        // Sets the starting value of the flag that OnPressChallenge checks. Update recomputes it
        // about once a second after this.
        m_isActive = EventCalendar.check_hour(m_bossEvent.timeTable);

        yield return null;
    }

    //=============================================================================
    /**
    * 初期化
    */
    public IEnumerator Init()
    {
        m_eState = eState.Standby;
        yield return null;
    }

    //=============================================================================
    /**
    * フェードイン完了時に呼ばれる
    */
    public void OnEndFadeIn()
    {

    }

    /// <summary>
    /// API受信用イベント
    /// </summary>
    private void OnNetworkCallback()
    {
        mIsReqFinish = true;
    }

    #region ボタンイベント
    //=============================================================================
    /**
    * ボタンが押されたら呼ばれる(ストーリー開始)
    */
    public void OnPressStory()
    {
        // Every popup handler uses the same guard: return if a popup is already open, take the
        // lock, and release it in the close callback handed to PopupManager.
        if (m_eState != eState.Standby) { return; }
        m_eState = eState.PopupOpen;

        PopupManager.Instance.Open<Popup_BossEvent>(Popup_BossEvent.ePopType.Story, new Action(() =>
       {
           m_eState = eState.Standby;
       }));

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
    }

    //=============================================================================
    /**
    * ボタンが押されたら呼ばれる(遊び方)
    */
    public void OnPressHowToPlay()
    {
        if (m_eState != eState.Standby) { return; }
        m_eState = eState.PopupOpen;

        // ポップアップ遷移
        PopupManager.Instance.Open<Popup_BossEvent>(Popup_BossEvent.ePopType.HowToPlay, new Action(() =>
        {
            m_eState = eState.Standby;
        }));

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
    }

    //=============================================================================
    /**
    * ボタンが押されたら呼ばれる(アイテム使用)
    */
    public void OnPressUseItem()
    {
        Debug.LogWarning("OnPressUseItem");
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
    }

    //=============================================================================
    /**
    * ボタンが押されたら呼ばれる(チャレンジ開始)
    */
    public void OnPressChallenge()
    {
        // The challenge popup opens only inside the event's active hours, as last computed from
        // the time table, and it also needs the popup lock.
        if (!m_isActive) { return; }
        if (m_eState != eState.Standby) { return; }
        m_eState = eState.PopupOpen;

        // ポップアップ表示
        PopupManager.Instance.Open<Popup_BossEventsLevelSelect>(new Action(() =>
        {
            m_eState = eState.Standby;
        }));

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
    }

    //=============================================================================
    /**
    * ボタンが押されたら呼ばれる(ランキング)
    */
    public void OnPressRanking()
    {
        if (m_eState != eState.Standby) { return; }
        m_eState = eState.PopupOpen;

        // ポップアップ表示
        PopupManager.Instance.Open<Popup_BossEventsRanking>(new Action(() =>
        {
            m_eState = eState.Standby;
        }));

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
    }

    //=============================================================================
    /**
    * ボタンが押されたら呼ばれる(報酬一覧)
    */
    public void OnPressReward()
    {
        if (m_eState != eState.Standby) { return; }
        m_eState = eState.PopupOpen;

        // ポップアップ表示
        PopupManager.Instance.Open<Popup_BossEventsRemuneration>(m_bossEvent.eventId, new Action(() =>
        {
            m_eState = eState.Standby;
        }));

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
    }

    //=============================================================================
    /**
    * ボタンが押されたら呼ばれる(戻る)
    */
    public void OnPressBackBtn()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
        // Back does not check or change the popup lock; it goes straight to the home scene.
        Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Home);
    }
    #endregion

    private void Update()
    {
        currentTime += Time.deltaTime;
        // 指定の時間に達したかチェック
        if (currentTime < span) { return; }

        // 処理カウントをリセット
        currentTime = 0.0f;

        if(m_eventActiveTime != null)
        {
            m_eventActiveTime.text = EventCalendar.GetEventBossEndTime();
        }

        m_isActive = EventCalendar.check_hour(m_bossEvent.timeTable);
        // SetActive is called only when the wanted state differs from activeSelf, so an unchanged
        // state makes no call.
        if (m_objLimitText.activeSelf != m_isActive)
        {
            m_objLimitText.SetActive(m_isActive);
        }
    }
}
