/*
 * Lists boss event rewards in two switchable tabs, point rewards and ranking rewards, inside one
 * scroll view. Load fetches reward data from the server only when DB holds none and waits for the
 * network callback to flag completion. It then fills the ranking labels and builds one row per
 * reward group. The toggle handlers switch tabs and point the scroll view at the matching parent.
 * During the open animation, Update keeps the list at the top, and the callback from parameter 1
 * runs after close.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using TMPro;
using System;

public class Popup_BossEventsRemuneration : PopupBase
{

    [SerializeField]
    private TextMeshProUGUI m_myRanking;

    [SerializeField]
    private TextMeshProUGUI m_myRankingPoint;

    [SerializeField]
    private RectTransform m_PointRewardParent;

    [SerializeField]
    private RectTransform m_RankingRewardParent;

    [SerializeField]
    private PointRewardContent m_originPointContent;

    [SerializeField]
    private RankingRewardContent m_originRankingContent;

    [SerializeField]
    private ScrollRect m_scrollRect = null;

    /// <summary>
    /// Hold the rows created by CreateRewardList, one per reward group.
    /// </summary>
    private List<PointRewardContent> m_pointRewardList;
    private List<RankingRewardContent> m_rankingRewardList;
    private enum eRewardType : int
    {
        None,
        Point,
        Ranking,
    }
    //仮置き、サーバAPIからどこかに格納される前提
    private eRewardType m_eRewardType = eRewardType.Point;

    //AllNetWorkFinish
    private bool mIsReqFinish = false;

    /// <summary>
    /// True between OnPopupOpenBegin and OnPopupOpenEnd; Update uses it to decide whether to reset
    /// the scroll position.
    /// </summary>
    private bool m_isOpening = false;
    private Action onFinishAction = null;

    public override IEnumerator Load(params object[] _param)
    {
        int event_id = _param.GetDataFromObjectArray<int>(0);
        onFinishAction = _param.GetDataFromObjectArray<Action>(1);
        // Starts true so that the wait below passes at once when rewards are already cached; only
        // the branch that sends a request clears it.
        mIsReqFinish = true;

        if(DB.mBossEventReward == null || DB.mBossEventReward.Length <= 0)
        {
            mIsReqFinish = false;
            // The request carries the event id from parameter 0 and posts its result as a callback
            // to this popup's transform.
            ConnectionRequest connectionRequest = new ConnectionRequest( CONNECTION_TYPE.EVENT_POINT_REWARD, true );
            connectionRequest.postAction = POST_ACTION_TYPE.CALLBACK;
            connectionRequest.postTarget = this.transform;
            connectionRequest.input.Add(event_id);
            Singleton<NetManager>.Instance.RequestConnection(connectionRequest, false);
        }

        // Suspends Load until mIsReqFinish is true; if the callback never arrives, the popup stays
        // in loading.
        yield return new WaitUntil(() =>
        {
            return mIsReqFinish;
        });

        if (DB.mMyPointRanking != null)
        {
            this.m_myRanking.text = string.Format(StaticTextLoader.GetCommonText("PointEventRanking"), DB.mMyPointRanking.ranking);
            this.m_myRankingPoint.text = string.Format(StaticTextLoader.GetCommonText("EventPoint"), DB.mMyPointRanking.point);
        }
        else
        {
            this.m_myRanking.text = string.Format(StaticTextLoader.GetCommonText("PointEventRanking"), 0);
            this.m_myRankingPoint.text = string.Format(StaticTextLoader.GetCommonText("EventPoint"), 0);
        }
        
        // Resets to the point tab before the rows are built.
        m_eRewardType = eRewardType.Point;
        CreateRewardList();

        yield return base.Load(_param);
    }

    /// <summary>
    /// Network completion handler; setting the flag releases the WaitUntil in Load.
    /// </summary>
    private void OnNetworkCallback()
    {
        mIsReqFinish = true;
    }

    //スクロール位置調整用、開始後に少々待っておかないと横・縦の長さがずれる
    public override void OnPopupOpenBegin()
    {
        this.m_isOpening = true;

        base.OnPopupOpenBegin();
    }
    
    public override void OnPopupOpenEnd()
    {
        m_isOpening = false;

        base.OnPopupOpenEnd();
    }

    public override void OnPopupCloseEnd()
    {
        base.OnPopupCloseEnd();

        if (onFinishAction != null)
        {
            onFinishAction.Execute_Action();
        }
    }

    protected override void Update()
    {
        base.Update();

        if (!m_isOpening)
        {
            return;
        }
        
        if (this.m_scrollRect != null)
        {
            // Vector2.up is the normalized position (0, 1), the top-left, so the list stays at the
            // top while layout settles during opening.
            this.m_scrollRect.normalizedPosition = Vector2.up;
        }
    }

    /// <summary>
    /// Shows only the parent for the current tab, makes it the scroll content and scrolls back to
    /// the top.
    /// </summary>
    public void SetUpdateRewardList()
    {
        if (m_eRewardType == eRewardType.Point)
        {
            if (m_PointRewardParent != null)
            {
                m_PointRewardParent.gameObject.SetActive(true);
            }

            if (m_RankingRewardParent != null)
            {
                m_RankingRewardParent.gameObject.SetActive(false);
            }

            m_scrollRect.content = m_PointRewardParent;
        }
        else
        {
            if (m_PointRewardParent != null)
            {
                m_PointRewardParent.gameObject.SetActive(false);
            }

            if (m_RankingRewardParent != null)
            {
                m_RankingRewardParent.gameObject.SetActive(true);
            }

            m_scrollRect.content = m_RankingRewardParent;
        }

        if (this.m_scrollRect != null)
        {
            this.m_scrollRect.normalizedPosition = Vector2.up;
        }
    }

    public void CreateRewardList()
    {
        if (DB.mBossEventReward == null || DB.mBossEventReward.Length <= 0)
        {
            return;
        }

        List<EventData.PointEventReward> rewardList = null;
        // Rewards that share a type and the same min/max requirement range form one group. For
        // example, three items with Point, 1, 100 become a single row that receives all three.
        var groupList = DB.mBossEventReward.GroupBy(x => new { x.rewardTtype, x.needParamMin, x.needParamMax });
        
        m_pointRewardList = new List<PointRewardContent>();
        m_rankingRewardList = new List<RankingRewardContent>();

        foreach (var group in groupList)
        {
            rewardList = new List<EventData.PointEventReward>();

            // All members of a group share rewardTtype, so the last one seen names the group's
            // type; None or any other type creates no row.
            GameClass.eBossEventRewardType reawardType = GameClass.eBossEventRewardType.None;
            foreach (var reward in group)
            {
                reawardType = reward.rewardTtype;
                rewardList.Add(reward);
            }

            switch (reawardType)
            {
                case GameClass.eBossEventRewardType.Point:
                    {
                        // Each row is cloned from a template under the tab's parent and is given
                        // the group's rewards as an array.
                        var pointReward = GameObject.Instantiate<PointRewardContent>(m_originPointContent, m_PointRewardParent);
                        pointReward.Init(rewardList.ToArray());
                        m_pointRewardList.Add(pointReward);
                        break;
                    }
                case GameClass.eBossEventRewardType.Ranking:
                    {
                        var rankReward = GameObject.Instantiate<RankingRewardContent>(m_originRankingContent, m_RankingRewardParent);
                        rankReward.Init(rewardList.ToArray());
                        m_rankingRewardList.Add(rankReward);
                        break;
                    }
            }
        }
    }

    public void ChangePointReward(Toggle _self)
    {
        // Toggle callbacks also fire when a toggle turns off, so only the toggle that turns on
        // acts, and reselecting the current tab is ignored without a sound.
        if (!_self.isOn)
        {
            return;
        }

        if (m_eRewardType == eRewardType.Point)
        {
            return;
        }

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        m_eRewardType = eRewardType.Point;
        this.SetUpdateRewardList();
    }

    public void ChangeRankingReward(Toggle _self)
    {
        // Mirrors ChangePointReward for the ranking tab.
        if (!_self.isOn)
        {
            return;
        }

        if (m_eRewardType == eRewardType.Ranking)
        {
            return;
        }

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        m_eRewardType = eRewardType.Ranking;
        this.SetUpdateRewardList();
    }

    public void OnPressClose()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
        PopupManager.Instance.Close(this);
    }
}
