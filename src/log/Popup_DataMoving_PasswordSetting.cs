/*
 * Lets the user enter and confirm a transfer password, checks it locally, then sends a
 * REGISTER_PASSWARD request. A validation failure opens a common OK-only popup and leaves the
 * state at Standby so the user can retry. Once the request is sent the state stays Request, so
 * both buttons ignore presses. The response handler opens the ID popup over this one when DB.mUser
 * now holds a password.
 */
using System.Collections;
using TMPro;
using UnityEngine;

// ポップアップ：データ引き継ぎのパスワード設定
public class Popup_DataMoving_PasswordSetting : PopupBase {
    // パスワード設定のステータス
    private enum eState : int {
        Standby     = 1,
        Request     = 2,
        Close       = 3,
    }

    [SerializeField] TextMeshProUGUI    m_TxtMain;              // 入力促しテキスト
    [SerializeField] TMP_InputField     m_InputPassWord;        // パスワード入力欄
    [SerializeField] TMP_InputField     m_InputPassWordConfirm; // パスワード入力欄(確認用)
    private eState                      m_eState = eState.Standby;
 

    // Public methods ----------------------------------------------
    public override IEnumerator Load(params object[] _param) {
        // Load resets the state, so a reused instance accepts presses again.
        m_eState = eState.Standby;

        // パスワード設定タイトルの設定
        m_TxtMain.text = StaticTextLoader.GetCommonText("DataMove_PasswordSettingMain");
        
        return base.Load(_param);
    }


    public void OnPressClose() {
        if (m_eState != eState.Standby) { return; }

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);

        m_eState = eState.Close;
        PopupManager.Instance.Close(this);
    }


    public void OnPressCreatePassword () {
        if (m_eState != eState.Standby) { return; }

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

        // エラー表示用テキスト
        s_window_text.Record cErrorText = null;
        // 文字長チェック
        if (m_InputPassWord.text.Length < 8 || m_InputPassWord.text.Length > 16) {
            // エラーテキスト取得
            cErrorText = StaticTextLoader.GetWindowText("DataMove_ErrorLength");
        }
        // 入力内容が異なる
        if (m_InputPassWord.text != m_InputPassWordConfirm.text) {
            // エラーテキスト取得
            cErrorText = StaticTextLoader.GetWindowText("DataMove_ErrorConfirm");
        }
        // 文字コードチェック
        for (int ii = 0; ii < m_InputPassWord.text.Length; ++ii) {
            // 全角文字のチェック
            if (Constants.IsChar2Byte(m_InputPassWord.text[ii])) {
                // エラーテキスト取得
                cErrorText = StaticTextLoader.GetWindowText("DataMove_ErrorCode");
                // One offending character is enough to fail the check.
                break;
            }
        }
        // Only the last matching check's message survives, with the character check beating the
        // mismatch check and the mismatch beating length. For example, abc confirmed as abd fails
        // the 8 to 16 length rule but is reported as a mismatch.
        if (cErrorText != null) {
            // ポップアップ云々
            PopupManager.Instance.CreateCommonPopup(cErrorText, Popup_Common.eButtonType.OkOnly);
            return;
        }

        m_eState = eState.Request;

        // 情報取得リクエスト投げる
        var req = new ConnectionRequest(CONNECTION_TYPE.REGISTER_PASSWARD, true);
        req.postAction = POST_ACTION_TYPE.CALLBACK;
        req.postTarget = transform;
        // Only the first field's text is sent; the confirm field served only the match check.
        req.input.Add(m_InputPassWord.text);
        Singleton<NetManager>.Instance.RequestConnection(req, false);

    }


    private void OnNetworkCallback(ConnectionRequest req) {
        
        // If no password was stored, nothing happens and the state stays Request, leaving both
        // buttons unresponsive.
        if (string.IsNullOrEmpty(DB.mUser.password) == true) { return; }

        // This popup stays open beneath it; the ID popup's close closes all popups.
        PopupManager.Instance.Open<Popup_DataMoving_ID>();

    }
}
