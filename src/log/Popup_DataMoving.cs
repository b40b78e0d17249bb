/*
 * Data-transfer menu: shows two loaded explanation texts and opens either the password-setting or
 * the certification popup on top of itself, or closes itself. Neither open button closes this
 * popup, so it stays beneath the one it opens.
 */
using System.Collections;
using TMPro;
using UnityEngine;

// ポップアップ：データ引き継ぎ
public class Popup_DataMoving : PopupBase {
    [SerializeField] TextMeshProUGUI    m_TxtMain01;        // 内容
    [SerializeField] TextMeshProUGUI    m_TxtMain02;        // 内容


    // Public methods ----------------------------------------------
    public override IEnumerator Load(params object[] _param) {
        // 引き継ぎテキスト読み込み
        m_TxtMain01.text = StaticTextLoader.GetCommonText("DataMove_Main01");
        m_TxtMain02.text = StaticTextLoader.GetCommonText("DataMove_Main02");

        return base.Load(_param);
    }


    public void OnPressPasswordSetting () {

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        // This popup is not closed, so the new one opens over it.
        PopupManager.Instance.Open<Popup_DataMoving_PasswordSetting>();
    }


    public void OnPressCertification () {

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        PopupManager.Instance.Open<Popup_DataMoving_Certification>();
    }


    public void OnPressClose() {

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
        PopupManager.Instance.Close(this);
    }
}
