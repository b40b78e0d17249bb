/*
 * Offers to share a screenshot with no bonus attached. Load reads, in order, the share type, the
 * file path for the capture, an action for after closing, and the captured texture. Sharing first
 * saves the texture to the path when one is given; if saving fails, a "ScreenShotCapacityOver"
 * message appears and the popup stays open. Otherwise the text for the share type and the path go
 * to Sns.Share and the popup closes. The texture is released when closing begins, and the finish
 * action runs after closing ends.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class Popup_SNSShare_NoBonus : PopupBase
{
    [SerializeField] GameObject m_instaObj = null;

    System.Action onFinishAction = null;
    UnityEngine.Texture2D m_ssTexture = null;
    Popup_SNSShare.eSharetype m_eSharetype;
    string m_ScreenCapturePath = string.Empty;

    public override IEnumerator Load(params System.Object[] _param)
    {
        m_eSharetype = NullCheckUtil.GetDataFromObjectArray<Popup_SNSShare.eSharetype>(_param, 0);
        m_ScreenCapturePath = NullCheckUtil.GetDataFromObjectArray<string>(_param, 1);
        onFinishAction = NullCheckUtil.GetDataFromObjectArray<System.Action>(_param, 2);
        m_ssTexture = NullCheckUtil.GetDataFromObjectArray<UnityEngine.Texture2D>(_param, 3);


        GameObjectUtil.SetActiveWhenNeeded(m_instaObj, true);

        return base.Load(_param);
    }

    public override void OnPopupCloseEnd()
    {
        base.OnPopupCloseEnd();

        if (onFinishAction != null)
        {
            NullCheckUtil.Execute_Action(onFinishAction);
        }        
    }

    public void OnPressShare()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

        if (m_ssTexture != null)
        {
            if (!CaptureFullScreen.TextureSaveToFile(m_ScreenCapturePath, m_ssTexture))
            {
                s_window_text.Record text = StaticTextLoader.GetWindowText("ScreenShotCapacityOver");
                PopupManager.Instance.CreateCommonPopup(text);
                return;
            }
        }

        string sharetext = string.Empty;

        // Share types other than Job and Unit send an empty text.
        switch (m_eSharetype)
        {
            case Popup_SNSShare.eSharetype.Job:
                sharetext = StaticTextLoader.GetCommonText("SnsShare_JobGet");
                break;

            case Popup_SNSShare.eSharetype.Unit:
                sharetext = StaticTextLoader.GetCommonText("SnsShare_UnitGet");
                break;
        }
        string path = m_ScreenCapturePath;

        Sns.Share(sharetext, null, path);

        PopupManager.Instance.Close(this);
    }

    public void OnPressClose()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
        PopupManager.Instance.Close(this);
    }

    public override void OnPopupCloseBegin()
    {
        DestroyTexture();
    }

    /// <summary>
    /// Clears the field so OnPressShare no longer sees a texture once closing has begun.
    /// </summary>
    private void DestroyTexture()
    {
        CaptureFullScreen.DestroyTexture(m_ssTexture);
        m_ssTexture = null;
    }
}
