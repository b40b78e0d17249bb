/*
 * Shows one notice's title, date and body, taken from the SystemData.Notice passed as the first
 * Load parameter; without that notice the texts keep their prefab values. Closing plays the cancel
 * sound and closes through PopupManager.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class Popup_Notice_Detail : PopupBase
{
    [SerializeField] TextMeshProUGUI m_TxtNoticeTitle = null;
    [SerializeField] TextMeshProUGUI m_TxtNoticeDate = null;
    [SerializeField] TextMeshProUGUI m_TxtNoticeMain = null;

    List<NoticeContent> m_ContentList = null;

    public override IEnumerator Load(params System.Object[] _param)
    {
        SystemData.Notice noticeData = NullCheckUtil.GetDataFromObjectArray<SystemData.Notice>(_param, 0);

        if (noticeData != null)
        {
            m_TxtNoticeTitle.text = noticeData.title;
            m_TxtNoticeDate.text = noticeData.viewDate;
            m_TxtNoticeMain.text = noticeData.desc;
        }

        return base.Load(_param);
    }


    public void OnPressClose()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
        PopupManager.Instance.Close(this);
    }


}
