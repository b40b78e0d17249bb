/*
 * Builds a scrolling list of notice and present entries from DB and shows one group or the other
 * according to the selected tab. Notices are listed only inside their server-time window, and
 * their unread count drives a badge. Pressing an entry either opens a detail popup or asks the
 * server to hand over that present. Each request moves m_eState off Standby, which blocks further
 * presses until OnNetworkCallback routes the reply to the matching finish method. Before each
 * request DB.mAssetData is cleared so the finish methods can tell whether the reply brought
 * rewards. A refresh re-fetches info and rebuilds the list, limited by a five second cooldown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

using UnityEngine;
using MiniJSON;
using TMPro;
using UnityEngine.UI;

public class Popup_Notice : PopupBase
{
    /// <summary>
    /// Gates input: only Standby accepts presses, and the request states are set while a server
    /// call or reward popup is in progress.
    /// </summary>
    enum eState
    {
        Standby,
        NoticeDetail,
        PresntRequest,
        PresentResult,
        RequestUpdate,
    };

    /// <summary>
    /// Selects which group of entries is shown; None is passed to an entry's SetTabUpdate once its
    /// present has been received.
    /// </summary>
    public enum eTabType
    {
        None,
        Notice,
        Present,
    };

    [SerializeField] Toggle m_noticeTab = null;
    [SerializeField] Toggle m_presentTab = null;
    [SerializeField] NoticeContent m_noticeContent = null;
    [SerializeField] NoticeContent m_presentContent = null;
    [SerializeField] GameObject m_unReadObj = null;
    [SerializeField] GameObject m_receiveObj = null;
    [SerializeField] TextMeshProUGUI m_TxtunReadCount = null;
    [SerializeField] Transform m_parent = null;
    [SerializeField] GameObject m_objNewNotice = null;
    [SerializeField] GameObject m_objNewPresent = null;
    [SerializeField] TextMeshProUGUI m_txtPresentZero = null;
    [SerializeField] TextMeshProUGUI m_txtNoticeZero = null;
    [SerializeField] ScrollRect m_scrollRect = null;

    /// <summary>
    /// Seconds that must pass after a refresh press before another is accepted, counted down in
    /// Update.
    /// </summary>
    readonly float UPDATE_COOL_TIME = 5f;

    /// <summary>
    /// True between OnPopupOpenBegin and OnPopupOpenEnd, while Update pins the scroll view to its
    /// top.
    /// </summary>
    bool m_isOpening = false;
    eState m_eState = eState.Standby;
    eTabType m_eTabType = eTabType.None;
    /// <summary>
    /// Notice id the caller wants opened at once; zero or less means none.
    /// </summary>
    int m_openNoticeId = 0;

    List<NoticeContent> m_ContentList = null;
    System.Action m_onCloseAction = null;

    /// <summary>
    /// Index into DB.mAssetData of the reward popup currently shown during a receive-all sequence.
    /// </summary>
    int m_receiveIndex = 0;
    /// <summary>
    /// Remaining refresh cooldown in seconds; zero means a refresh may be sent.
    /// </summary>
    float m_currentTime = 0f;

    /// <summary>
    /// Parameters are, in order, the tab to show, a notice id to open at once, and an action run
    /// after the popup has closed. Both markers start hidden, and CreateList turns them on again
    /// only when there are unread notices or presents.
    /// </summary>
    public override IEnumerator Load(params object[] _param)
    {
        m_objNewNotice.SetActive(false);
        m_objNewPresent.SetActive(false);

        CreateList();

        m_eTabType = NullCheckUtil.GetDataFromObjectArray<eTabType>(_param, 0);
        m_openNoticeId = NullCheckUtil.GetDataFromObjectArray<int>(_param, 1);
        m_onCloseAction = NullCheckUtil.GetDataFromObjectArray<System.Action>(_param, 2);

        m_noticeTab.isOn = (m_eTabType == eTabType.Notice);
        m_presentTab.isOn = (m_eTabType == eTabType.Present);
        if (m_txtPresentZero != null)
        {
            m_txtPresentZero.text = StaticTextLoader.GetCommonText("PresentPopNone");
        }
        if (m_txtNoticeZero != null)
        {
            m_txtNoticeZero.text = StaticTextLoader.GetCommonText("NoticePopNone");
        }
            

        m_eState = eState.Standby;

        return base.Load(_param);
    }

    public override void OnPopupOpenBegin()
    {
        m_isOpening = true;
        base.OnPopupOpenBegin();

        // Auto-opening applies only to the notice tab with a positive id. Every entry whose notice
        // id matches is passed to OnPressContent, which opens its detail and marks it read.
        if (m_eTabType != eTabType.Notice) return;
        if (m_openNoticeId <= 0) return;

        for (int i = 0; i < m_ContentList.Count; ++i)
        {
            if (m_ContentList[i].GetNoticeData == null) continue;
            if (m_ContentList[i].GetNoticeData.noticeId != m_openNoticeId) continue;
            OnPressContent(m_ContentList[i]);
        }
    }

    public override void OnPopupOpenEnd()
    {
        m_isOpening = false;
        base.OnPopupOpenEnd();
    }

    protected override void Update()
    {
        base.Update();

        // Clamped at zero so the "> 0" test in OnPressUpdate sees the cooldown as over; for
        // example, 0.01 left with a 0.016 frame gives -0.006, which is stored as 0.
        if (m_currentTime > 0f)
        {
            m_currentTime -= Time.deltaTime;

            if (m_currentTime < 0f)
            {
                m_currentTime = 0f;
            }
        }

        // Vector2.up is the normalized position (0,1), the top of the scroll area, so while the
        // open animation runs the list starts at its first entry.
        if (m_isOpening && m_scrollRect != null)
        {
            m_scrollRect.normalizedPosition = Vector2.up;
        }
    }

    /// <summary>
    /// Hands the current tab to every entry and counts how many entries belong to that tab. When
    /// the count is zero the matching "none" text shows; for example, the Present tab with no
    /// presents left shows m_txtPresentZero, while the notice text stays hidden. Only the unread
    /// panel or the receive panel is shown, following the tab.
    /// </summary>
    public void UpdateTab()
    {
        if (m_ContentList == null) return;

        int count = 0;
        for (int i = 0; i < m_ContentList.Count; ++i)
        {
            m_ContentList[i].SetActive(m_eTabType);

            count += (m_ContentList[i].tabType == m_eTabType) ? 1 : 0;
        }

        GameObjectUtil.SetActiveWhenNeeded(m_unReadObj, m_eTabType == eTabType.Notice);
        GameObjectUtil.SetActiveWhenNeeded(m_receiveObj, m_eTabType == eTabType.Present);

        if (m_txtPresentZero != null)
        {
            m_txtPresentZero.gameObject.SetActive((m_eTabType == eTabType.Present && (count <= 0)));
        }
        if (m_txtNoticeZero != null)
        {
            m_txtNoticeZero.gameObject.SetActive((m_eTabType == eTabType.Notice && (count <= 0)));
        }
    }

    /// <summary>
    /// The new-notice marker is shown only when at least one notice is unread.
    /// </summary>
    void SetUnReadCount( int _count )
    {
        m_TxtunReadCount.text = _count.ToString();
        m_objNewNotice.SetActive(_count > 0);
    }

    /// <summary>
    /// Replaces m_ContentList without destroying earlier entries, so old entries must be destroyed
    /// first, as UpdateList and OnFinishPresentReceiveAllRequest do.
    /// </summary>
    void CreateList()
    {
        m_ContentList = new List<NoticeContent>();

        int count = 0;
        // Sorting by negative priority puts the highest priority first; for example, priorities 1,
        // 5, 3 become 5, 3, 1.
        var noticeList = DB.GetNoticeList().OrderBy(x => -x.priority);
        if (noticeList != null)
        {
            foreach (var data in noticeList)
            {
                // A notice is listed only while startTime <= server time < endTime; at exactly
                // endTime it is already dropped.
                if ((data.startTime > TimeManager.serverTime) || (data.endTime <= TimeManager.serverTime)) continue;

                NoticeContent obj = Instantiate(m_noticeContent, m_parent);
                obj.Init(this, data);
                m_ContentList.Add(obj);

                // The unread count covers listed notices only, so expired unread notices add
                // nothing to the badge.
                count += data.isRead ? 0 : 1;
            }
        }
        SetUnReadCount(count);


        // Every present is listed with no time filter; if mPresentData is null, the present marker
        // keeps its current state.
        if (DB.mPresentData != null)
        {
            for (int i = 0; i < DB.mPresentData.Length; ++i)
            {
                NoticeContent obj = Instantiate(m_presentContent, m_parent);
                obj.Init(this, DB.mPresentData[i]);
                m_ContentList.Add(obj);
            }
            m_objNewPresent.SetActive(DB.mPresentData.Length > 0);
        }



    }


    /// <summary>
    /// Runs a coroutine handed over by an entry on this popup's MonoBehaviour.
    /// </summary>
    public void SetStartCoroutine(IEnumerator _IconLoadCoroutine)
    {
        StartCoroutine(_IconLoadCoroutine);
    }

    /// <summary>
    /// Marks the notice read directly in the DB list and recounts unread notices with the same time
    /// window as CreateList, so the badge matches the listed entries. A matching notice outside its
    /// window is skipped and stays unread.
    /// </summary>
    public void UpDateNoticeReadFlg(int _notice_id)
    {
        var noticeData = DB.GetNoticeList();
        if (noticeData == null) return;

        int count = 0;
        for (int i = 0; i < noticeData.Length; ++i)
        {
            if ((noticeData[i].startTime > TimeManager.serverTime) || (noticeData[i].endTime <= TimeManager.serverTime)) continue;

            if (noticeData[i].noticeId == _notice_id)
            {
                noticeData[i].isRead = true;
            }
            count += noticeData[i].isRead ? 0 : 1;
        }

        SetUnReadCount(count);
    }

    /// <summary>
    /// Acts only when the passed toggle is on, so a call for a toggle turning off changes nothing.
    /// </summary>
    public void ChangeTabNotice(Toggle _self)
    {
        if (!_self.isOn) return;

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

        m_eTabType = eTabType.Notice;
        UpdateTab();
    }

    public void ChangeTabPresent(Toggle _self)
    {
        if (!_self.isOn) return;

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

        m_eTabType = eTabType.Present;
        UpdateTab();

    }

    /// <summary>
    /// Needs Standby and an expired cooldown. The cooldown starts at the press, not at the reply,
    /// so a press 2 seconds after the last one finds 3 seconds left and is ignored. The GET_INFO
    /// reply is handled by UpdateList.
    /// </summary>
    public void OnPressUpdate()
    {
        if (m_eState != eState.Standby) return;
        if (m_currentTime > 0f) return;

        m_currentTime = UPDATE_COOL_TIME;

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

        m_eState = eState.RequestUpdate;
        DB.mAssetData = null;

        ConnectionRequest req = new ConnectionRequest(CONNECTION_TYPE.GET_INFO, true);
        req.postAction = POST_ACTION_TYPE.CALLBACK;
        req.postTarget = transform;
        req.isAnimFlag = true;
        NetManager.Instance.RequestConnection(req, false);
        
    }

    public void OnPressClose()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
        PopupManager.Instance.Close(this);
    }

    /// <summary>
    /// Ignored unless in Standby. A notice entry opens the detail popup and, if it is still unread,
    /// updates the entry's new icon and the unread badge. A present entry starts a receive request.
    /// </summary>
    public void OnPressContent(NoticeContent _data)
    {
        if (m_eState != eState.Standby) return;

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

        switch (_data.tabType)
        {
            case eTabType.Notice:
                PopupManager.Instance.Open<Popup_Notice_Detail>(_data.GetNoticeData);

                if ( _data.GetNoticeData != null && !_data.GetNoticeData.isRead )
                {
                    _data.UpdateNewIcon();
                    UpDateNoticeReadFlg( _data.GetNoticeData.noticeId );
                }
                break;

            case eTabType.Present:
                RequestPresentReceive(_data);
                break;

            default:
            break;
        }

    }

    /// <summary>
    /// This method is public and has no Standby check, so the caller gates it. A user present id of
    /// zero or less sends nothing and leaves the state unchanged.
    /// </summary>
    public void RequestPresentReceive(NoticeContent _data)
    {
        if (_data.GetUserPresentId <= 0) return;

        m_eState = eState.PresntRequest;
        DB.mAssetData = null;

        ConnectionRequest req = new ConnectionRequest(CONNECTION_TYPE.PRESENT_RECEIVE, true);
        req.postAction = POST_ACTION_TYPE.CALLBACK;
        req.postTarget = transform;
        // OnNetworkCallback reads the id back from input[0] to find the entry to drop.
        req.input.Add(_data.GetUserPresentId);
        req.isAnimFlag = true;
        NetManager.Instance.RequestConnection(req, false);        
    }

    /// <summary>
    /// Sends every held present id in one request as a JSON array string; for example, ids 12 and
    /// 15 become "[12,15]". m_receiveIndex is reset so the reward popups for the reply start at the
    /// first asset.
    /// </summary>
    public void OnPressPresentAllReceive()
    {
        if (m_eState != eState.Standby) return;
        if (m_eTabType != eTabType.Present) return;
        if ((DB.mPresentData == null) || (DB.mPresentData.Length <= 0)) return;
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

        m_eState = eState.PresntRequest;
        List<int> list = new List<int>();
        for ( int i = 0; i < DB.mPresentData.Length; ++i )
        {
            list.Add(DB.mPresentData[i].userPresentId);
        }
        string str_list = Json.Serialize(list.ToArray());
        m_receiveIndex = 0;

        DB.mAssetData = null;

        ConnectionRequest req = new ConnectionRequest(CONNECTION_TYPE.PRESENT_RECEIVE_ALL, true);
        req.postAction = POST_ACTION_TYPE.CALLBACK;
        req.postTarget = transform;
        req.input.Add(str_list);
        req.isAnimFlag = true;
        NetManager.Instance.RequestConnection(req, false);
    }


    /// <summary>
    /// Dispatches a finished request by its type; other types are ignored.
    /// </summary>
    void OnNetworkCallback(ConnectionRequest _request)
    {
        CONNECTION_TYPE type = _request.type;

        switch (type)
        {
            case global::CONNECTION_TYPE.PRESENT_RECEIVE:
                // Casts input[0], the user present id added by RequestPresentReceive, back to int.
                OnFinishPresentReceiveRequest((int)_request.input[0] );
                break;

            case global::CONNECTION_TYPE.PRESENT_RECEIVE_ALL:
                OnFinishPresentReceiveAllRequest();
                break;

            case global::CONNECTION_TYPE.GET_INFO:
                UpdateList();
                break;

            default:
            break;
        }
    }

    /// <summary>
    /// With no rewards in DB.mAssetData the state returns to Standby at once. Otherwise it stays
    /// busy until the reward popup runs its finish action. The received entry is passed
    /// eTabType.None, and the tab and present marker are refreshed.
    /// </summary>
    public void OnFinishPresentReceiveRequest(int _userPresentId)
    {
        if (DB.mAssetData == null || DB.mAssetData.Length <= 0)
        {
            m_eState = eState.Standby;
            return;
        }

        m_eState = eState.PresntRequest;
        System.Action OpenFinishAction = () =>
        {
            m_eState = eState.Standby;
        };
        GetPopupOpenner.Open(DB.mAssetData, OpenFinishAction);

        for (int i = 0; i < m_ContentList.Count; ++i)
        {
            if (m_ContentList[i].tabType != eTabType.Present) continue;
            if (m_ContentList[i].GetUserPresentId != _userPresentId) continue;
            m_ContentList[i].SetTabUpdate(eTabType.None);
            break;
        }

        UpdateTab();
        m_objNewPresent.SetActive((DB.mPresentData != null) && (DB.mPresentData.Length > 0));
    }

    /// <summary>
    /// Shows the rewards one popup at a time: each popup's finish action advances m_receiveIndex
    /// and calls this method again until the index reaches the end. With three assets, for example,
    /// the calls show indices 0, 1 and 2, and the fourth call refreshes the tab and marker and
    /// returns to Standby. Each step also rebuilds the list from DB.
    /// </summary>
    public void OnFinishPresentReceiveAllRequest()
    {
        if (NullCheckUtil.IsNullOrEmpty_Collection(DB.mAssetData) || DB.mAssetData.Length <= m_receiveIndex)
        {
            UpdateTab();
            m_objNewPresent.SetActive((DB.mPresentData != null) && (DB.mPresentData.Length > 0));
            m_eState = eState.Standby;
            return;
        }

        m_eState = eState.PresntRequest;
        GetPopupOpenner.Open(
            DB.mAssetData[m_receiveIndex],
            () => {
                m_receiveIndex++;
                OnFinishPresentReceiveAllRequest();
            }
        );
        // DestroyImmediate removes the old entries at once, before CreateList adds their
        // replacements under the same parent.
        for (int i = 0; i < m_ContentList.Count; ++i)
        {
            if (m_ContentList[i] == null) continue;
            if (m_ContentList[i].gameObject == null) continue;

            m_ContentList[i].gameObject.SetActive(false);            

            DestroyImmediate(m_ContentList[i].gameObject);
        }

        CreateList();


    }

    /// <summary>
    /// Runs after a refresh reply: drops every entry, rebuilds the list from DB, reapplies the tab
    /// and re-enables input.
    /// </summary>
    public void UpdateList()
    {
        for (int i = 0; i < m_ContentList.Count; ++i)
        {
            // Destroy takes effect only at the end of the frame, so each entry is hidden first to
            // keep old and new entries from showing together.
            m_ContentList[i].gameObject.SetActive(false);

            Destroy(m_ContentList[i].gameObject);
        }

        CreateList();

        UpdateTab();

        m_eState = eState.Standby;

    }

    /// <summary>
    /// Runs the caller's close action after the base close handling.
    /// </summary>
    public override void OnPopupCloseEnd()
    {
        base.OnPopupCloseEnd();

        if (m_onCloseAction != null)
        {
            NullCheckUtil.Execute_Action(m_onCloseAction);
        }
    }

}
