/*
 * Collects a transfer password and a target user identifier, checks them locally, sends a
 * CHECK_PASSWARD request, and opens the completion popup with both inputs once the looked-up user
 * is valid. m_eState gates the buttons: close and submit act only in Standby, Request blocks them
 * while the reply is pending, and OnNetworkCallback returns to Standby either directly or through
 * the callback handed to the not-found error popup.
 */
using System.Collections;
using TMPro;
using UnityEngine;

// ポップアップ：データ引き継ぎの認証
public class Popup_DataMoving_Certification : PopupBase {
    // 引き継ぎ認証のステータス
    private enum eState : int {
        Standby     = 1,
        Request     = 2,
        Close       = 3,
    }

    [SerializeField] TextMeshProUGUI    m_TxtMain;          // 確認テキスト
    [SerializeField] TMP_InputField     m_InputPassWord;    // 引き継ぎ時に設定していたパスワード
    [SerializeField] TMP_InputField     m_InputUserPassWord;// 引き継ぎ対象のプレイヤーのUUID
    private eState                      m_eState = eState.Standby;
 

    // Public methods ----------------------------------------------
    public override IEnumerator Load(params object[] _param) {
        // 認証タイトルの設定
        m_TxtMain.text = StaticTextLoader.GetCommonText("DataMove_CertificationMain");

        // Only the main text is set here; the rest of loading is left to the base class.
        return base.Load(_param);
    }


    public void OnPressClose() {
        if (m_eState != eState.Standby) { return; }

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
        // Moving to Close makes later presses of either button return early.
        m_eState = eState.Close;
        PopupManager.Instance.Close(this);
    }


    public void OnPressInputPassword () {
        if (m_eState != eState.Standby) { return; }

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

        // エラー表示用テキスト
        s_window_text.Record cErrorText = null;
        // 文字長チェック
        if (m_InputUserPassWord.text.Length < 8 || m_InputUserPassWord.text.Length > 16 || string.IsNullOrEmpty(m_InputPassWord.text)) {
            // エラーテキスト取得
            cErrorText = StaticTextLoader.GetWindowText("DataMove_ErrorLength");
        }
        // 文字コードチェック
        for (int ii = 0; ii < m_InputPassWord.text.Length; ++ii) {
            // 全角文字のチェック
            if (Constants.IsChar2Byte(m_InputPassWord.text[ii])) {
                // エラーテキスト取得
                cErrorText = StaticTextLoader.GetWindowText("DataMove_ErrorCode");
                // Stops at the first character for which Constants.IsChar2Byte is true; this error
                // replaces a length error found above, so with a 7-character identifier and such a
                // character in the password only DataMove_ErrorCode is shown. The identifier must
                // be 8 to 16 characters inclusive.
                break;
            }
        }
        // Any error shows an OK-only popup and leaves the state at Standby so the input can be
        // corrected.
        if (cErrorText != null) {
            // ポップアップ云々
            PopupManager.Instance.CreateCommonPopup(cErrorText, Popup_Common.eButtonType.OkOnly);
            return;
        }


        // 引き継ぎ情報クリア
        m_eState = eState.Request;
        // Cleared so the reply check cannot read a user left over from an earlier request.
        DB.mDataMoveUser = null;
        // 情報取得リクエスト投げる
        var req = new ConnectionRequest(CONNECTION_TYPE.CHECK_PASSWARD, true);
        req.postAction = POST_ACTION_TYPE.CALLBACK;
        req.postTarget = transform;
        // The password is sent first, then the identifier.
        req.input.Add(m_InputPassWord.text);
        req.input.Add(m_InputUserPassWord.text);
        Singleton<NetManager>.Instance.RequestConnection(req, false);
    }


    private void OnNetworkCallback(ConnectionRequest req) {

        // A missing user or a level of zero or below counts as not found; the state stays Request
        // until the error popup's callback sets Standby, so both buttons stay blocked meanwhile.
        if (DB.mDataMoveUser == null || DB.mDataMoveUser.level <= 0) {
            // エラーテキスト取得
            s_window_text.Record cErrorText = StaticTextLoader.GetWindowText("DataMove_UserNotFound");
            // ポップアップ云々
            PopupManager.Instance.CreateCommonPopup(cErrorText, Popup_Common.eButtonType.OkOnly, ()=>{
                // 再度やり直し
                m_eState = eState.Standby;
            });
            return;
        }

        m_eState = eState.Standby;
        // Both entered values go to the completion popup; this popup itself is not closed here.
        PopupManager.Instance.Open<Popup_DataMoving_Comple>(m_InputPassWord.text, m_InputUserPassWord.text);
    }
}
