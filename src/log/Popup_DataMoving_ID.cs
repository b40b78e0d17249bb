/*
 * Shows the current user's transfer password under a loaded heading; closing it closes every open
 * popup, including those it was opened from.
 */
using System.Collections;
using TMPro;
using UnityEngine;

// ポップアップ：データ引き継ぎの認証
public class Popup_DataMoving_ID : PopupBase {
    [SerializeField] TextMeshProUGUI    m_TxtPassWord;  // 認証ID
    [SerializeField] TextMeshProUGUI    m_TxtMain;      // 自動生成テキスト

    // Public methods ----------------------------------------------
    public override IEnumerator Load(params object[] _param) {
        
        // IDカード：タイトルの設定
        m_TxtMain.text = StaticTextLoader.GetCommonText("DataMovieIdCreate");

        // Without DB.mUser the password label keeps its prefab text.
        if (DB.mUser != null) {
            m_TxtPassWord.text = DB.mUser.password;
        }

        return base.Load(_param);
    }


    public void OnPressClose() {
        PopupManager.Instance.CloseAll();
    }
}
