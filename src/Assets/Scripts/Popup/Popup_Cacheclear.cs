/*
 * Shows the localized cache clear description. On confirm, it plays the OK sound, stops background
 * music, closes itself, forces the scene blind visible and starts the cache clear through
 * GameManager. Cancel only closes the popup.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class Popup_Cacheclear : PopupBase
{
    [SerializeField]
    private TextMeshProUGUI m_TxtMain;

    public override IEnumerator Load(params object[] _param)
    {
        string text = StaticTextLoader.GetCommonText("CacheClear_Description");
        m_TxtMain.text = text;

        return base.Load(_param);
    }

    public void OnPressCacheClear()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        SoundManager.StopBgm(0.0f);
        PopupManager.Instance.Close(this);
        Singleton<SceneManager>.Instance.ChangeBlindVisiblityForcibly(true);
        Singleton<GameManager>.Instance.StartCacheClear();
    }

    public void OnPressClose()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
        PopupManager.Instance.Close(this);
    }
}
