/*
 * Collects a nickname, validates it locally and sends a SET_USER_NAME request; on response it
 * refreshes the header's user info and closes. The caller's action from Load runs at close end
 * only if a request was sent, so leaving without submitting skips it. The state field blocks
 * further submits once a request is in flight.
 */
using System.Collections;
using TMPro;
using UnityEngine;

// ポップアップ：名前入力欄
public class Popup_Input_Name : PopupBase {
    public enum eState : int {
        StandBy               = 0,
        Request               = 1,
        Close                 = 2,
    }

    /// <summary>
    /// Load sets StandBy; after a submission it stays Request for the rest of the popup's life.
    /// </summary>
    private eState          m_eState;                    // ポップアップのステートを管理
    [SerializeField] TMP_InputField m_Input;        // 入力フィールド
    private System.Action   m_Action;               // コールバック
    /// <summary>
    /// Set only after a request has been sent; decides whether m_Action runs on close.
    /// </summary>
    private bool            m_isConsentOk;           // true = 決定ボタンを押した


    //----------------------------------------------------------------------
    // public methods
    //----------------------------------------------------------------------
    // ポップアップを読み込む
    public override IEnumerator Load(params object[] _param) {

        // 引数取得
        m_Action = NullCheckUtil.GetDataFromObjectArray<System.Action>(_param, 0);                     // コールバック

        m_isConsentOk = false;

        // ステートをスタンバイに
        m_eState = eState.StandBy;

        return base.Load(_param);
    }


    public void OnPressNameRequest()
    {
        if (m_eState != eState.StandBy) { return; }

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

        // エラー表示用テキスト
        s_window_text.Record cErrorText = null;
        // 未入力の場合
        if (string.IsNullOrEmpty(m_Input.text)) {
            // エラーテキスト取得
            cErrorText = StaticTextLoader.GetWindowText("NickName_Null");
        }
        // 文字コードチェック
        for (int ii = 0; ii < m_Input.text.Length; ++ii) {
            // A character fails if Constants.IsChar2Byte returns false for it or if it is half of
            // a surrogate pair, so characters needing a surrogate pair are always rejected.
            if (Constants.IsChar2Byte(m_Input.text[ii]) == false || char.IsSurrogate(m_Input.text[ii]))
            {
                // エラーテキスト取得
                cErrorText = StaticTextLoader.GetWindowText("NickName_ErrorCode");
                break;
            }
        }

        // 文字数オーバー
        if (m_Input.text.Length > 6) {
            // エラーテキスト取得
            cErrorText = StaticTextLoader.GetWindowText("NickName_ErrorLength");
        }

        // NGワード
        if (StaticTextLoader.IsNgWordCheck(m_Input.text))
        {
            // エラーテキスト取得
            cErrorText = StaticTextLoader.GetWindowText("NgWord_Error");
        }

        // Each later check overwrites the earlier message, giving the priority NG word, then
        // length, then character, then empty. For example, a seven-character name that contains an
        // NG word shows only the NG-word message. Length counts UTF-16 chars against a limit of
        // six.
        if (cErrorText != null) {
            // ポップアップ云々
            PopupManager.Instance.CreateCommonPopup(cErrorText, Popup_Common.eButtonType.OkOnly);
            return;
        }

        m_eState = eState.Request;

        //リクエスト作成
        var req = new ConnectionRequest(CONNECTION_TYPE.SET_USER_NAME, true);
        req.postAction = POST_ACTION_TYPE.CALLBACK;
        req.postTarget = transform;
        req.input.Add(m_Input.text);
        //リクエスト開始
        Singleton<NetManager>.Instance.RequestConnection(req, false);
        
        // Marked after the request call, so the close callback fires when the response closes this
        // popup.
        m_isConsentOk = true;
    }

    //ヘッダーのユーザ情報を更新
    private void OnNetworkCallback(ConnectionRequest req) {
        Singleton<GameManager>.Instance.GetHeader().SetHeaderUserParam();
        // The state stays Request, so no second submit can happen before the close completes.
        PopupManager.Instance.Close(this);
    }

    // ポップアップが閉じるとき
    public override void OnPopupCloseEnd() {

        if (m_Action != null) {
            // Only a submitted name triggers the caller's action.
            if (m_isConsentOk)
            {
                NullCheckUtil.Execute_Action(m_Action);
            }
        }

        base.OnPopupCloseEnd();
    }
}
