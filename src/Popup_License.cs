/*
 * Displays the license text from the common text table and closes with the cancel sound when
 * pressed.
 */
using UnityEngine;
using System.Collections;
using TMPro;

/// <summary>
/// ライセンスポップアップ.
/// </summary>
public class Popup_License : PopupBase
{
    [SerializeField]
    private TextMeshProUGUI m_TxtMain = null;

    public override IEnumerator Load(params object[] _param)
    {
        string szLicense = StaticTextLoader.GetCommonText("License");
        m_TxtMain.text = szLicense;
        return base.Load(_param);
    }

    /// <summary>
    /// 押した時.
    /// </summary>
    public void OnPressClose()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);

        // 閉じる.
        PopupManager.Instance.Close(this);
    }
}
