/*
 * Hosts a full-screen web view inside the safe area, using the game's shared web view object. Load
 * takes a URL, an optional tag receiver and an optional close callback, and makes every tag
 * callback also close this popup. The page is drawn when opening finishes and the view is closed
 * as closing begins. The caller's callback runs when closing ends.
 */
using System.Collections;
using UnityEngine;

// ポップアップ：フルスクリーンウェブ
public class Popup_FullScreenWeb : PopupBase {
    
    [SerializeField] RectTransform m_safeArea = null;       // セーフエリア

    private WebViewService                      m_webViewService;
    private System.Action                       m_onClosed;
    private WebViewTagCallBackReceiver          m_tagReceiver;
    private string                              m_url = string.Empty;

    
    // ポップアップを読み込む
    public override IEnumerator Load(params object[] _param) {

        m_url = NullCheckUtil.GetDataFromObjectArray<string>(_param, 0);                          // URL
        m_tagReceiver = NullCheckUtil.GetDataFromObjectArray<WebViewTagCallBackReceiver>(_param, 1); // タグ受信用
        // A missing receiver is replaced with a default one so the close events can still be
        // attached.
        if (m_tagReceiver == null) { m_tagReceiver = new WebViewTagCallBackReceiver(); }
        m_onClosed = NullCheckUtil.GetDataFromObjectArray<System.Action>(_param, 2);              // コールバック
        AddCloseEvents(m_tagReceiver);

        // WebViewの初期化
        m_webViewService = new WebViewService(m_tagReceiver, Singleton<GameManager>.Instance.GetWebViewObject(), m_safeArea);

        return base.Load(_param);
    }


    // ポップアップが開き終わるとき
    public override void OnPopupOpenEnd() {
        // 初回起動時に表示したWebViewを再描画
        m_webViewService.ReDraw(m_url);

        base.OnPopupOpenEnd();
    }

    
    // ポップアップが閉じ始める時
    public override void OnPopupCloseBegin()
    {
        // 閉じる
        m_webViewService.CloseView();

        base.OnPopupCloseBegin();
    }


    // ポップアップが閉じるとき
    public override void OnPopupCloseEnd() {
        // Runs after the web view was already closed at close begin.
        NullCheckUtil.Execute_Action(m_onClosed);

        base.OnPopupCloseEnd();
    }


    // すべてのCallBackTypeに 対して PopupClose 操作を追加 (close系統）
    private void AddCloseEvents(WebViewTagCallBackReceiver _tagReceiver) {
        // Covers every eCallBackType value, so a tag of any type closes the popup.
        foreach (WebViewTagCallBackReceiver.eCallBackType eType in System.Enum.GetValues(typeof(WebViewTagCallBackReceiver.eCallBackType)))
        {
            var preCallBack = _tagReceiver.GetCallBack(eType);
            // Combining with += keeps the existing handler, which runs first, followed by the
            // close.
            preCallBack += (_s)=> 
            {
                PopupManager.Instance.Close(this);
            };
         
            // Written back because += builds a new delegate in the local variable and leaves the
            // stored one unchanged.
            _tagReceiver.SetCallBack(eType, preCallBack);
        }
    }
}
