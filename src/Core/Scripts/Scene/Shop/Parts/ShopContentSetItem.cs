/*
 * Shows one set item in the shop. Init stores the ShopData, requests its sprite, writes the price
 * and activates the entry. A tap opens either a detail popup or a purchase popup chosen by payment
 * type, and the entry can hide itself when that popup closes.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using static SystemData;

public class ShopContentSetItem : MonoBehaviour
{
    [SerializeField] private Image mImgSetItem;
    [SerializeField] private TextMeshProUGUI mTxtPrice;

    private ShopData m_shopData;

    public void Init(ShopData _shopData)
    {
        m_shopData = _shopData;

        // The sprite arrives in a callback, so the image is enabled only once the sprite is set.
        StaticResourcePool.GetAsync_ShopSprite(m_shopData.setItemId, (_spr) =>
        {
            if (mImgSetItem != null)
            {
                mImgSetItem.sprite = _spr;
                mImgSetItem.enabled = true;
            }
        });

        if (mTxtPrice != null)
        {
            mTxtPrice.text = string.Format(StaticTextLoader.GetCommonText("CommonNumText"), m_shopData.price);
        }

        this.gameObject.SetActive(true);
    }


    public void OnPressContentDetail()
    {
        PopupManager.Instance.Open<Popup_Shop_Goldegg_SetItemDetail>(m_shopData);
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
    }

    public void OnPressPurchase()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        switch (m_shopData.paymentType)
        {
            case GameClass.eAssetType.GoldEgg:

                // Both purchase popups get ClosePopupRequestRefresh to run on close; only the gold
                // egg variant also gets true.
                PopupManager.Instance.Open<Popup_Shop_LimititemDetail_Goldegg>(m_shopData, (Action)ClosePopupRequestRefresh, true);
                break;

            case GameClass.eAssetType.Money:
                PopupManager.Instance.Open<Popup_Shop_LimititemDetail_GP>(m_shopData, (Action)ClosePopupRequestRefresh);
                break;
            default:
                Debug.LogError("決済タイプの違うアイテムが指定されました");
                break;
        }
    }

    /// <summary>
    /// ポプアップを閉じた時にコンテンツの掃除を依頼
    /// </summary>
    private void ClosePopupRequestRefresh()
    {
        // && binds tighter than ||, so the entry hides when the purchase limit check fails, or
        // when it has an event (eventId > 0) that is not enabled.
        if (!DB.IsShopPurchaseLimit(m_shopData.id, m_shopData.limit)
               || m_shopData.eventId > 0 && !EventCalendar.IsEnableEvent(m_shopData.eventId))
        {
            this.gameObject.SetActive(false);
        }
    }
}
