/*
 * Shows the paid gold-egg shop. It lists one row per payment product, an optional set-item row, an
 * optional Tapjoy offer-wall button and rule buttons. m_eState gates all input. A purchase runs as
 * a chain: a PURCHASE_READY server request, then a store purchase through IAPHelper, then writing
 * the receipt to a file, then a PURCHASE server request carrying that receipt, and finally the
 * granted asset is shown. Because the receipt is saved before it is sent, an unsent receipt found
 * on the next purchase tap is resent instead of starting a new purchase. DB.mAssetData is the
 * shared result buffer between this popup and the server response.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class Popup_Shop_Goldegg : PopupBase
{
    private enum eState
    {
        None,
        Standby,
        Close,
        Purchase,
        OfferWall
    }

    [SerializeField] private GameObject m_TapjoyOfferWall;
    [SerializeField] private Transform m_parent;
    [SerializeField] private GoldEggShopContent m_Content;
    [SerializeField] private ShopContentSetItem m_ContentSetItem;
    [SerializeField] private ScrollRect m_scrollRect;
    /// <summary>
    /// True only between the start and end of the opening transition. While it is true, Update
    /// keeps the list scrolled to the top.
    /// </summary>
    private bool m_isOpening;

    private Action m_onClosed;

    [SerializeField] private GameObject m_button_rule_02;
    
    /// <summary>
    /// Starts as None and becomes Standby only in OnPopupOpenBegin, so button presses before the
    /// popup starts opening are ignored.
    /// </summary>
    private eState m_eState;
    
    /// <summary>
    /// The product chosen by the current purchase. PurchaseBefore, IAPPurchase, PurchaseSuccess and
    /// the analytics call all read it.
    /// </summary>
    private SystemData.PaymentShopData m_selectPaymentData;
    
    public override System.Collections.IEnumerator Load(params object[] _param)
    {
        // _param[0] is the optional callback that runs once after the popup has fully closed.
        m_onClosed = NullCheckUtil.GetDataFromObjectArray<Action>(_param, 0);

        // The offer-wall button appears only if the ad setting enables Tapjoy and placement 0 is
        // ready at load time.
        GameObjectUtil.SetActiveWhenNeeded(m_TapjoyOfferWall, DB.mAdSetting.isOfferWallTapjoy && TapJoyHelper.IsOfferWallReady(0));
        for (int i = 0; i < DB.mPaymentShopData.Length; i++)
        {
            // Each cloned row reports its tap back through OnPressPurchaseGoldEgg along with its
            // own PaymentShopData.
            var goldEggShopContent = Instantiate(m_Content, m_parent);
            goldEggShopContent.InitData(DB.mPaymentShopData[i]);
            goldEggShopContent.onPurcaseAction = OnPressPurchaseGoldEgg;
            GameObjectUtil.SetActiveWhenNeeded(goldEggShopContent.gameObject, true);
        }

        if (DB.mShopData != null)
        {
            // Picks the first shop entry that is purchase-only, still under its purchase limit
            // and, if it has an eventId, inside an active event. Only that entry fills
            // m_ContentSetItem. If none qualifies, the set-item row is left as it was.
            for (var i = 0; i < DB.mShopData.Length; i++)
            {
                if (DB.mShopData[i].purchaseOnly == false) continue;
                if (!DB.IsShopPurchaseLimit(DB.mShopData[i].id, DB.mShopData[i].limit)) continue;
                if (DB.mShopData[i].eventId > 0 && !EventCalendar.IsEnableEvent(DB.mShopData[i].eventId)) continue;
                m_ContentSetItem.Init(DB.mShopData[i]);
                break;
            }
        }
        GameObjectUtil.SetActiveWhenNeeded(m_button_rule_02, false);

        return base.Load(_param);
    }

    public override void OnPopupOpenBegin()
    {
        m_isOpening = true;
        
        base.OnPopupOpenBegin();
        
        m_eState = eState.Standby;
    }

    public override void OnPopupOpenEnd()
    {
        m_isOpening = false;
        base.OnPopupOpenEnd();
    }

    protected override void Update()
    {
        base.Update();
        if (m_isOpening == false) return;
        
        
        if (m_scrollRect != null)
        {
            // Vector2.up is (0,1), which means the top of the scroll content. Setting it every
            // frame during the open animation stops the list from starting mid-scroll.
            m_scrollRect.normalizedPosition = Vector2.up;
        }
    }


    public override void OnPopupCloseBegin()
    {
        // Clears the shared result buffer so later readers do not see this shop's purchase
        // results.
        DB.mAssetData = null;
        base.OnPopupCloseBegin();
    }

    public override void OnPopupCloseEnd()
    {
        if (m_onClosed != null)
        {
            // The callback is cleared right after it runs, so a repeated close notification cannot
            // fire it twice.
            NullCheckUtil.Execute_Action(m_onClosed);
        }

        m_onClosed = null;
        base.OnPopupCloseEnd();
    }

    public void OnPressClose()
    {
        // Close is refused during a purchase or an offer-wall session, because the callbacks still
        // need this popup.
        if (m_eState != eState.Standby) return;
        //サウンド
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
        //ステート
        m_eState = eState.Close;
        // ポップアップを閉じる
        PopupManager.Instance.Close(this);
    }

    //ショップ購入
    public void OnPressPurchaseGoldEgg(SystemData.PaymentShopData _paymentData)
    {
        //ステートがスタンバイでない場合は処理しない
        if (m_eState != eState.Standby) return;

        //!レシートがあるならレシート再送信
        s_window_text.Record record = null;

        // If a saved receipt can be read, it is resent through PurchaseComplete and the tapped
        // product is ignored. In this path m_eState stays Standby and m_selectPaymentData is not
        // changed.
        if (PurchaseData.IsReceiptFile())
        {
            if (PurchaseData.ReadReceiptFile())
            {
                PurchaseComplete();
                return;
            }
        }

        //!IAPの準備ができてない場合
        if (IAPHelper.IsReady() == false) record = StaticTextLoader.GetWindowText("PurchaseNotReady");

        //!エラー
        if (record != null)
        {
            // The "not ready" message is shown and the state stays Standby, so the user can try
            // again.
            PopupManager.Instance.CreateCommonPopup(record, Popup_Common.eButtonType.OkOnly);
            return;
        }
        
        //!ステートを変更
        m_eState = eState.Purchase;
        
        // The product is stored before PurchaseBefore because the later callbacks read it from
        // here.
        m_selectPaymentData = _paymentData;
        
        PurchaseBefore();
    }

    public void OnPressOfferWall()
    {
        //ステートがスタンバイでない場合は処理しない
        if (m_eState != eState.Standby) return;

        // Each check fails quietly. The state becomes OfferWall only if OfferWallPlay reports that
        // it started, and either of its callbacks returns the state to Standby.
        if (DB.mAdSetting == null || !DB.mAdSetting.isOfferWallTapjoy) return;
        
        if (!TapJoyHelper.IsOfferWallReady(0)) return;
        if (TapJoyHelper.OfferWallPlay(0, skipped => { m_eState = eState.Standby; }, isPaused =>
        {
            m_eState = eState.Standby;
        }))
        {
            m_eState = eState.OfferWall;
        }
    }

    /// <summary> ルール表示 </summary>
    public void OnPressRule01() //ポップアップを開く
    {
        //サウンド
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        PopupManager.Instance.Open<Popup_Agreement>(Popup_Agreement.eBtnType.Close, Popup_Agreement.ePopupType.Toku_shou_hou, null);
    }

    /// <summary> ルール表示 </summary>
    public void OnPressRule02() //ポップアップを開く
    {
        //サウンド
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        PopupManager.Instance.Open<Popup_Agreement>(Popup_Agreement.eBtnType.Close, Popup_Agreement.ePopupType.Shikin_kessai_hou, null);
    }

    /// <summary>
    /// ショップ購入（購入直前処理）
    /// </summary>
    //!==========================================================================
    public void PurchaseBefore()
    {
        // The PURCHASE_READY request carries only the product id. Its response comes back to
        // OnNetworkCallback, which goes on to the store purchase.
        ConnectionRequest req = new ConnectionRequest(CONNECTION_TYPE.PURCHASE_READY, true);
        req.postAction = POST_ACTION_TYPE.CALLBACK;
        req.postTarget = transform;
        req.input.Add(m_selectPaymentData.productId);
        Singleton<NetManager>.Instance.RequestConnection(req);
    }

    /// <summary>
    /// ショップ購入（購入完了後処理）
    /// </summary>
    //!==========================================================================
    public void PurchaseComplete()
    {
        // Sends the product id and receipt stored by PurchaseData, either from PurchaseSuccess or
        // from a receipt file read at tap time. DB.mAssetData is cleared first so the callback can
        // tell whether the server returned any assets.
        PurchaseData.PurchaseInfo purchase_data = PurchaseData.GetReceipt();
        
        DB.mAssetData = null;
        
        ConnectionRequest req = new ConnectionRequest(CONNECTION_TYPE.PURCHASE, true);
        req.postAction = POST_ACTION_TYPE.CALLBACK;
        req.postTarget = transform;
        req.input.Add(purchase_data.mProductId);
        req.input.Add(purchase_data.mReceipt);
        Singleton<NetManager>.Instance.RequestConnection(req);
    }

    /// <summary> 通信のコールバック </summary>
    private void OnNetworkCallback(ConnectionRequest req)
    {
        // Routes each of the two purchase request types to the next step of the chain. Any other
        // type is ignored.
        switch (req.type)
        {
            case CONNECTION_TYPE.PURCHASE_READY:
                PurchaseBeforeCallBack();
                break;
            case CONNECTION_TYPE.PURCHASE:
                PurchaseCompleteCallBack();
                break;
        }
    }

    /// <summary>
    /// 購入直前コールバック
    /// </summary>
    private void PurchaseBeforeCallBack()
    {
        IAPPurchase();
    }

    /// <summary>
    /// 購入完了後コールバック
    /// </summary>
    private void PurchaseCompleteCallBack()
    {
        // The server has accepted the receipt, so the saved file is deleted to stop it being
        // resent on the next tap.
        PurchaseData.DeleteReceiptFile(true);
        
        if (DB.mAssetData == null || DB.mAssetData.Length <= 0)
        {
            m_eState = eState.Standby;
            return;
        }

        // Only the first granted asset is shown. The state returns to Standby when that popup
        // closes, or right away if nothing was granted.
        PopupManager.Instance.Open<Popup_ItemGet>(DB.mAssetData[0], (Action)(() => { m_eState = eState.Standby; }));
    }

    //!==========================================================================

    //! IAP購入
    //!==========================================================================
    void IAPPurchase()
    {
        // A true return means the store flow started, and one of the three handlers will finish
        // it. A false return shows the failure text here and returns to Standby.
        if (IAPHelper.Purchase(m_selectPaymentData.productId,
            PurchaseSuccess, PurchaseCancel, PurchaseFailure))
        {
            return;
        }

        s_window_text.Record record = StaticTextLoader.GetWindowText("PurchaseFailure");
        PopupManager.Instance.CreateCommonPopup(record, Popup_Common.eButtonType.OkOnly);
        m_eState = eState.Standby;
    }

    public void PurchaseSuccess(Product product)
    {
        //!購入情報を作成
        var purchase_info = PurchaseData.MakeReceipt(m_selectPaymentData.productId,
            product.receipt, true,
            product.metadata.isoCurrencyCode, (double) product.metadata.localizedPrice);
        
        //!レシート情報を保存
        PurchaseData.WriteReceiptFile();
        
        
        TapJoyHelper.TrackPurchase(purchase_info.mProductId,purchase_info.mIsoCurrencySymbol,purchase_info.mPriceInLocalCurrency,null);
        // Exceptions from analytics are swallowed, so a JSON or tracking error cannot stop the
        // server call below.
        try {sendMobileInsightPurchaseInfo(purchase_info);} catch (Exception e) {}
    
        // PurchaseComplete runs after 0.2 seconds of real time. WaitForSecondsRealtime ignores
        // Time.timeScale, so the delay also runs while the game is paused.
        StartCoroutine(WaitWriteRecipetFile(0.2f));
    }

    public void PurchaseCancel(Product product, PurchaseFailureReason reason)
    {
        s_window_text.Record record = StaticTextLoader.GetWindowText("PurchaseCancel");
        PopupManager.Instance.CreateCommonPopup(record, Popup_Common.eButtonType.OkOnly);
        m_eState = eState.Standby;
    }

    public void PurchaseFailure(Product product, PurchaseFailureReason reason)
    {
        s_window_text.Record record = StaticTextLoader.GetWindowText("PurchaseFailure");
        PopupManager.Instance.CreateCommonPopup(record, Popup_Common.eButtonType.OkOnly);
        m_eState = eState.Standby;
    }
    
    System.Collections.IEnumerator WaitWriteRecipetFile(float second)
    {
        yield return new WaitForSecondsRealtime(second);
        PurchaseComplete();
    }

    void sendMobileInsightPurchaseInfo(PurchaseData.PurchaseInfo purchase_info)
    {
        string transaction_id = string.Empty;

        // The receipt is parsed as a JSON object, and its TransactionID is sent if present,
        // otherwise an empty string. If the receipt is not a JSON object the cast throws, and
        // PurchaseSuccess catches that.
        var dic = (System.Collections.IDictionary)Json.Deserialize(purchase_info.mReceipt);
        if (dic != null && dic["TransactionID"] != null) transaction_id = dic["TransactionID"].ToString();
        
        var extension_attributes = new Dictionary<string, string>();
        extension_attributes.Add("JewelNum", m_selectPaymentData.gold_egg_num.ToString());
        extension_attributes.Add("BonusJewelNum", m_selectPaymentData.bonus_gold_egg_num.ToString());
        MobileInsightHelper.SendPurchaseEvent(m_selectPaymentData.productId, transaction_id, m_selectPaymentData.price, extension_attributes);
    }
}
