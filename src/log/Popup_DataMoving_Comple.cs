/*
 * Confirms a data transfer by showing the target user's nickname and level from DB.mDataMoveUser.
 * On confirmation it sends a DATA_MOVE request carrying the two strings given to Load. A state
 * field lets only the first press of either button act, and later presses are ignored. The
 * response handler closes every popup and restarts the game.
 */
using System.Collections;
using TMPro;
using UnityEngine;

// ポップアップ：データ引き継ぎの完了(ユーザー情報)
public class Popup_DataMoving_Comple : PopupBase {
    // 引き継ぎ完了のステータス
    private enum eState : int {
        Standby     = 1,
        Request     = 2,
        Close       = 3,
    }

    [SerializeField] TextMeshProUGUI    m_TxtUserName;      // 引き継ぎ対象のニックネーム
    [SerializeField] TextMeshProUGUI    m_TxtUserLevel;     // 引き継ぎ対象のレベル
    [SerializeField] TextMeshProUGUI    m_TxtMain;          // 認証テキスト
    private string                      m_inputPassword;    // 引き継ぎ時に設定していたパスワード
    /// <summary>
    /// Second Load argument, sent after m_inputPassword in the request.
    /// </summary>
    private string                      m_inputUserPassword;// 引き継ぎ対象のプレイヤーのUUID
    /// <summary>
    /// Leaves Standby at the first press and never returns to it, which blocks a second submit and
    /// a close while the request runs.
    /// </summary>
    private eState                      m_eState = eState.Standby;

    // Public methods ----------------------------------------------
    public override IEnumerator Load(params object[] _param) {
        
        {
            m_inputPassword     = NullCheckUtil.GetDataFromObjectArray<string>(_param, 0);
            m_inputUserPassword = NullCheckUtil.GetDataFromObjectArray<string>(_param, 1);
        }

        // ユーザー情報の設定
        m_TxtMain.text = StaticTextLoader.GetCommonText("DataMove_CompleMain");
        // DB.mDataMoveUser must already be set when Load runs, since it is read without a check
        // and is cleared once the transfer is requested.
        m_TxtUserName.text = DB.mDataMoveUser.nickName;
        m_TxtUserLevel.text = DB.mDataMoveUser.level.ToString();

        return base.Load(_param);
    }


    public void OnPressClose() {
        if (m_eState != eState.Standby) { return; }
        m_eState = eState.Close;
        PopupManager.Instance.Close(this);
    }


    public void OnPressDataMove() {
        if (m_eState != eState.Standby) { return; }
        
        // 引き継ぎ実行リクエスト
        m_eState = eState.Request;
        // Cleared before sending, so the target user's data is dropped as soon as the transfer
        // starts.
        DB.mDataMoveUser = null;
        // 情報取得リクエスト投げる
        var req = new ConnectionRequest(CONNECTION_TYPE.DATA_MOVE, true);
        req.postAction = POST_ACTION_TYPE.CALLBACK;
        req.postTarget = transform;
        // Order matters: the password goes first, then the user string.
        req.input.Add(m_inputPassword);
        req.input.Add(m_inputUserPassword);
        Singleton<NetManager>.Instance.RequestConnection(req, false);
    }


    /// <summary>
    /// Paired with the CALLBACK post action and this transform set on the request; req is not read,
    /// and the whole game restarts from here.
    /// </summary>
    private void OnNetworkCallback(ConnectionRequest req) {
        PopupManager.Instance.CloseAll();
        Singleton<GameManager>.Instance.ReStart(true);
    }
}
