/*
 * Reports the result of an egg exchange and runs a caller-supplied action once the popup has fully
 * closed.
 */
using System.Collections;
using TMPro;
using UnityEngine;

// ポップアップ：卵の交換報酬
public class Popup_EggTrade : PopupBase {
    
    [SerializeField] TextMeshProUGUI    m_txtMain;              // メインテキスト

    private UserData.AssetData          mAssetData;             // 交換したゴールド卵の情報
    private System.Action               m_Action;

    public override IEnumerator Load(params object[] _param) {
        
        mAssetData = NullCheckUtil.GetDataFromObjectArray<UserData.AssetData>(_param, 0);  // 卵の情報
        m_Action   = NullCheckUtil.GetDataFromObjectArray<System.Action>(_param, 1);        // コールバック

        // メインテキストの設定
        string cText = StaticTextLoader.GetCommonText("ExchangeSilverEgg");
        // {0} gets silverEggExchangeNum times the exchanged count and {1} the count itself; for
        // example, values of 10 and 3 give 30 and 3.
        m_txtMain.text = string.Format(cText, (DB.mConstantParam.silverEggExchangeNum * mAssetData.num), mAssetData.num);
        
        return base.Load(_param);
    }


    public void OnPressOk() {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
        PopupManager.Instance.Close(this);
    }
    

    // ポップアップが閉じるとき
    public override void OnPopupCloseEnd() {
        // The action runs on every close, however it is triggered, after the close animation and
        // before the base handling.
        if (m_Action != null) {
            NullCheckUtil.Execute_Action(m_Action);
        }

        base.OnPopupCloseEnd();
    }
}
