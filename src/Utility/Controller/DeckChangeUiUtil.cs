/*
 * Shows an OK/Cancel common popup whose title and text come from a window-text record. Each button
 * runs its callback and then closes the popup.
 */
using static s_window_text;

public static class DeckChangeUiUtil {
    /// <summary>
    /// ユニット自動追加のポーュプで手動でユニット配置するポップアップ
    /// </summary>
    public static void OpenUnitChangeSoonPopup(int _unitId, System.Action _onSelectOk, System.Action _onSelectCancel = null) {
        Record textRecord = StaticTextLoader.GetWindowText("AutoAddUnitToDeck");
        PopupQueHander popupQue = new PopupQueHander();
        Popup_Common.PopupCommonParam param = new Popup_Common.PopupCommonParam {
            title = textRecord.title,
            content = textRecord.content,
            buttonType = Popup_Common.eButtonType.OkCancel,
            onPressOk = () => {
                NullCheckUtil.Execute_Action(_onSelectOk);
                PopupManager.Instance.Close(popupQue);
            },
            onPressCancel = () => {
                NullCheckUtil.Execute_Action(_onSelectCancel);
                PopupManager.Instance.Close(popupQue);
            }
        };
        // The button lambdas capture popupQue, which only receives the opened popup here, so it
        // must be created before the param is built.
        popupQue.OverrideQue(PopupManager.Instance.Open<Popup_Common>(param));
    }
}
