/*
 * Shows one selection entry for each boss event stage held in DB, together with the player's event
 * ranking and points. Load walks the stage array and activates and initializes the serialized slot
 * that matches each stage's boss type. It then fills the ranking labels from DB and falls back to
 * zero when there is no ranking data. Closing plays a cancel sound, and the callback passed as
 * parameter 0 runs after the close completes.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using System;

public class Popup_BossEventsLevelSelect : PopupBase
{
    [SerializeField]
    private TextMeshProUGUI m_myRanking;

    [SerializeField]
    private TextMeshProUGUI m_myRankingPoint;

    [SerializeField]
    private BossEventSelectLevel mbossLevel1;

    [SerializeField]
    private BossEventSelectLevel mbossLevel2;

    [SerializeField]
    private BossEventSelectLevel mbossLevel3;

    [SerializeField]
    private BossEventSelectLevel mbossLevel4;

    private Action onFinishAction = null;

    public override IEnumerator Load(params object[] _param)
    {
        onFinishAction = _param.GetDataFromObjectArray<Action>(0);

        // With no stage data the popup asks to close, but Load still runs to the end, so the
        // labels are filled and base.Load is returned anyway.
        if (DB.mBossEventStage == null || DB.mBossEventStage.Length <= 0)
        {
            PopupManager.Instance.Close(this);
        }

        // The null check is repeated in the loop condition, so a missing array skips the loop
        // instead of throwing after the close request.
        for (int i = 0; DB.mBossEventStage != null && i < DB.mBossEventStage.Length; ++i)
        {
            // Each stage goes by boss type to one of four slots. A null slot reference or an
            // unlisted type leaves that stage undisplayed. Two stages of the same type would Init
            // the same slot twice, in array order.
            switch (DB.mBossEventStage[i].bossType)
            {
                case GameClass.eBossEventType.Level_1:
                    {
                        if (mbossLevel1 != null)
                        {
                            mbossLevel1.gameObject.SetActive(true);
                            mbossLevel1.Init(DB.mBossEventStage[i]);
                        }
                        break;
                    }
                case GameClass.eBossEventType.Level_2:
                    {
                        if (mbossLevel2 != null)
                        {
                            mbossLevel2.gameObject.SetActive(true);
                            mbossLevel2.Init(DB.mBossEventStage[i]);
                        }
                        break;
                    }
                case GameClass.eBossEventType.Level_3:
                    {
                        if (mbossLevel3 != null)
                        {
                            mbossLevel3.gameObject.SetActive(true);
                            mbossLevel3.Init(DB.mBossEventStage[i]);
                        }
                        break;
                    }
                case GameClass.eBossEventType.Level_4:
                    {
                        if (mbossLevel4 != null)
                        {
                            mbossLevel4.gameObject.SetActive(true);
                            mbossLevel4.Init(DB.mBossEventStage[i]);
                        }
                        break;
                    }
            }
        }

        if (DB.mMyPointRanking != null)
        {
            this.m_myRanking.text = string.Format(StaticTextLoader.GetCommonText("PointEventRanking"), DB.mMyPointRanking.ranking);
            this.m_myRankingPoint.text = string.Format(StaticTextLoader.GetCommonText("EventPoint"), DB.mMyPointRanking.point);
        }
        else
        {
            // Without ranking data, both labels format 0 into the same localized templates.
            this.m_myRanking.text = string.Format(StaticTextLoader.GetCommonText("PointEventRanking"), 0);
            this.m_myRankingPoint.text = string.Format(StaticTextLoader.GetCommonText("EventPoint"), 0);
        }

        return base.Load(_param);
    }

    public override void OnPopupCloseEnd()
    {
        base.OnPopupCloseEnd();

        if (onFinishAction != null)
        {
            onFinishAction.Execute_Action();
        }
    }

    public void OnPressClose()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
        PopupManager.Instance.Close(this);
    }
}
