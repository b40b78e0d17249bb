/*
 * Lists the shop entries that are sold for an in-game payment item. Only entries still under their
 * purchase limit, and inside any event they belong to, are shown. Tapping an entry opens
 * Popup_Shop_GudecoinDetail with ClosePopupRequestRefresh as its callback, so rows that become
 * sold out or expire are hidden when the detail popup closes. The optional close callback runs
 * once after the list itself has closed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Popup_Shop_GudeCoin : PopupBase
{
    private enum eState
    {
        None,
        Standby,
        Close,
        Purchase,
    }
    

    [SerializeField] private Transform m_parent;
    [SerializeField] private GudeCoinShopContent m_originContent;

    [SerializeField] private ScrollRect m_scrollRect;
    private bool m_isOpening;

    private eState m_eState;

    /// <summary>
    /// Holds only the rows that were created, in the order they were created.
    /// ClosePopupRequestRefresh walks this list.
    /// </summary>
    private List<GudeCoinShopContent> m_gudeCoinShopContentList = null;
    private List<SystemData.ShopData> m_shopDatas = null;

    private Action m_onClosed;

    
    public override System.Collections.IEnumerator Load(params object[] _param)
    {
        // _param[0] must be a non-null list, because its Count is read directly. _param[1] is the
        // optional close callback.
        m_shopDatas = NullCheckUtil.GetDataFromObjectArray<List<SystemData.ShopData>>(_param, 0);

        m_onClosed = NullCheckUtil.GetDataFromObjectArray<Action>(_param, 1);

        m_gudeCoinShopContentList = new List<GudeCoinShopContent>();
        for (int i = 0; i < m_shopDatas.Count; i++)
        {
            // A false result from IsShopPurchaseLimit means the entry is sold out, so no row is
            // created for it.
            if (!DB.IsShopPurchaseLimit(m_shopDatas[i].id, m_shopDatas[i].limit)) continue;
            if (m_shopDatas[i].eventId > 0 && !EventCalendar.IsEnableEvent(m_shopDatas[i].eventId)) continue;
            var gudeCoinShopContent = Instantiate(m_originContent, m_parent);
            
            gudeCoinShopContent.InitData(m_shopDatas[i]);
            gudeCoinShopContent.onPurcaseAction = OnPressPurchase;
            gudeCoinShopContent.gameObject.SetActive(true);

            m_gudeCoinShopContentList.Add(gudeCoinShopContent);
        }

        m_eState = eState.Standby;
        return base.Load(_param);
    }

    public override void OnPopupOpenBegin()
    {
        m_isOpening = true;

        base.OnPopupOpenBegin();
    }

    public override void OnPopupOpenEnd()
    {
        m_isOpening = false;
        base.OnPopupOpenEnd();
    }
    
    public override void OnPopupCloseEnd()
    {
        if (m_onClosed != null) NullCheckUtil.Execute_Action(m_onClosed);
        m_onClosed = null;
        base.OnPopupCloseEnd();
    }

    protected override void Update()
    {
        base.Update();
        if (m_isOpening == false) return;
        
        
        if (m_scrollRect != null)
        {
            // Keeps the list pinned to the top for the whole opening animation.
            m_scrollRect.normalizedPosition = Vector2.up;
        }
    }

    public void OnPressClose()
    {
        if (m_eState != eState.Standby) return;
        //サウンド
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
        //ステート
        m_eState = eState.Close;
        // ポップアップを閉じる
        PopupManager.Instance.Close(this);
    }

    public void OnPressPurchase(SystemData.ShopData _shopData)
    {
        // No state check here, so taps are accepted while the list is in any state.
        PopupManager.Instance.Open<Popup_Shop_GudecoinDetail>(_shopData, new Action(ClosePopupRequestRefresh));
    }

    /// <summary>
    /// Only hides rows and never re-shows or adds any. For example, a row whose limit is 1
    /// disappears after its single purchase, while rows hidden earlier stay hidden.
    /// </summary>
    void ClosePopupRequestRefresh()
    {
        for (int i = 0; i < m_gudeCoinShopContentList.Count; i++)
        {
            SystemData.ShopData shopData = m_gudeCoinShopContentList[i].GetShopData;
            if (!DB.IsShopPurchaseLimit(shopData.id, shopData.limit))
            {
                // 制限数を超えていたら表示を消す
                m_gudeCoinShopContentList[i].gameObject.SetActive(false);
                continue;
            }

            if (shopData.eventId > 0 && !EventCalendar.IsEnableEvent(shopData.eventId))
            {
                // イベント期間外の表示を消す
                m_gudeCoinShopContentList[i].gameObject.SetActive(false);
                continue;
            }
        }
    }
}
