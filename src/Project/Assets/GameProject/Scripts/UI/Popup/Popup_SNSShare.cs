/*
 * Runs a share popup that saves a screenshot texture to a file, asks the server for a reward, then
 * hands the text and file path to the SNS share call. Load stores the caller's arguments,
 * OnPressShare saves the image and sends the request, and OnNetworkCallback handles the reply and
 * shares. The eState field keeps the Share and Close buttons from acting while a request is
 * pending. The texture is freed when closing begins, and the caller's finish action runs when
 * closing ends.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class Popup_SNSShare : PopupBase
{
    public enum eSharetype
    {
		Job = 0,
        Unit,
        Scout,
	};

    enum eState
    {
        Standby,
        Request,
        Close,
    };

    eState m_eState = eState.Standby;

    [SerializeField] GameObject m_instaObj = null;

    System.Action onFinishAction = null;
    UnityEngine.Texture2D m_ssTexture = null;
    Popup_SNSShare.eSharetype m_eSharetype;
    string m_ScreenCapturePath = string.Empty;

    /// <summary>
    /// Arguments are read by position: share type, capture path, finish action, texture. State is
    /// reset to Standby so the buttons work again when the popup is reused.
    /// </summary>
    public override IEnumerator Load(params System.Object[] _param)
    {
        m_eSharetype = NullCheckUtil.GetDataFromObjectArray<Popup_SNSShare.eSharetype>(_param, 0);
        m_ScreenCapturePath = NullCheckUtil.GetDataFromObjectArray<string>(_param, 1);
        onFinishAction = NullCheckUtil.GetDataFromObjectArray<System.Action>(_param, 2);
        m_ssTexture = NullCheckUtil.GetDataFromObjectArray<UnityEngine.Texture2D>(_param, 3);

        m_eState = eState.Standby;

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
        // Ignores presses while a request is pending or after closing, so no duplicate requests
        // are sent.
        if (m_eState != eState.Standby) return;

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

        if (m_ssTexture != null)
        {
            // If the save fails, the state stays Standby, so the user can retry or close.
            if (!CaptureFullScreen.TextureSaveToFile(m_ScreenCapturePath, m_ssTexture))
            {
                s_window_text.Record text = StaticTextLoader.GetWindowText("ScreenShotCapacityOver");
                PopupManager.Instance.CreateCommonPopup(text);
                return;
            }
        }

        m_eState = eState.Request;
        // Cleared so the reply handler only sees data from this request.
        DB.mAssetData = null;

        ConnectionRequest req = new ConnectionRequest(CONNECTION_TYPE.PRESENT_SNS_SHARE, true);
        req.postAction = POST_ACTION_TYPE.CALLBACK;
        req.postTarget = transform;
        req.input.Add(2);	//	Instagram共有の為
        NetManager.Instance.RequestConnection(req, false);

    }

    void OnNetworkCallback()
    {
        if ((DB.mAssetData != null) && (DB.mAssetData.Length > 0))
        {
            // The state stays Request here, so Share and Close stay locked until the opened
            // popup's callback closes this one.
            GetPopupOpenner.Open(DB.mAssetData[0],
                () => {
                    DB.mAssetData = null;
                    PopupManager.Instance.Close(this);
                });
        }
        else
        {
            m_eState = eState.Standby;
        }

        // Scout has no case, so its share text stays empty.
        string sharetext = string.Empty;

        switch (m_eSharetype)
        {
            case eSharetype.Job:
                sharetext = StaticTextLoader.GetCommonText("SnsShare_JobGet");
                break;

            case eSharetype.Unit:
                sharetext = StaticTextLoader.GetCommonText("SnsShare_UnitGet");
                break;
        }
        string path = m_ScreenCapturePath;

        // Runs whether or not any asset data came back.
        Sns.Share(sharetext, null, path);
    }

    public void OnPressClose()
    {
        if (m_eState != eState.Standby) return;

        m_eState = eState.Close;
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
        PopupManager.Instance.Close(this);
    }

    public override void OnPopupCloseBegin()
    {
        // The texture is freed as closing begins, before the finish action runs in
        // OnPopupCloseEnd.
        DestroyTexture();
    }

    private void DestroyTexture()
    {
        CaptureFullScreen.DestroyTexture(m_ssTexture);
        m_ssTexture = null;
    }
}
