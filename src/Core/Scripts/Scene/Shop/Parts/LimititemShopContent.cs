/*
 * Fills a limited-item shop entry from a ShopData record: title, price, which payment badge is
 * visible, and an item icon with its count. The shown item is the explicit setItemId or, failing
 * that, the first content entry's converted id and amount. Icon creation is asynchronous: its
 * setup coroutine starts at once, or waits in m_iEnumerator for OnEnable if the object is
 * inactive. Taps are forwarded through onPurcaseAction.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using static SystemData;
using UIIcon;

public class LimititemShopContent : MonoBehaviour
{
    [SerializeField] private Transform m_iconParent;
    [SerializeField] private TextMeshProUGUI m_txtTitle;
    [SerializeField] private TextMeshProUGUI m_txtPrice;
    [SerializeField] private TextMeshProUGUI m_txtPurchaseCount;
    [SerializeField] private GameObject m_imgPaymentGoldEgg;
    [SerializeField] private GameObject m_imgPaymentGP;

    IEnumerator m_iEnumerator;

    private ShopData m_shopData;
    public Action<ShopData> onPurcaseAction;

    public ShopData GetShopData { get { return m_shopData; } }

    public void InitData(ShopData _shopData)
    {
        m_shopData = _shopData;

        if (m_txtTitle != null)
        {
            m_txtTitle.text = m_shopData.title;
        }

        if (m_txtPrice != null)
        {
            m_txtPrice.text = m_shopData.price.ToString();
        }

        // At most one badge shows; any payment type other than GoldEgg or Money hides both.
        GameObjectUtil.SetActiveWhenNeeded(m_imgPaymentGoldEgg, m_shopData.paymentType == GameClass.eAssetType.GoldEgg);
        GameObjectUtil.SetActiveWhenNeeded(m_imgPaymentGP, m_shopData.paymentType == GameClass.eAssetType.Money);

        int item_id = m_shopData.setItemId;
        int amount = 1;

        if (m_shopData.setItemId <= 0 && m_shopData.content.Length > 0)
        {
            item_id = Constants.GetSystemItemId(m_shopData.content[0].contentType, m_shopData.content[0].contentId);
            amount = m_shopData.content[0].contentNum;
        }

        // An id of 0 or below means nothing to show: no icon is built and the count text keeps
        // whatever it held before.
        if (item_id > 0)
        {
            StaticResourcePool.GetAsync_UiIconObject(StaticResourcePool.eIconResourceType.IconItem, (GameObject asset) =>
            {
                IconItem icon = Instantiate(asset, m_iconParent).GetComponent<IconItem>();
                icon.SetActiveMask(false);
                icon.SetActiveCount(false);
                icon.SetEnableButton(false);
                icon.gameObject.SetActive(true);
                m_iEnumerator = icon.InitIcon(new IconItem.IconItemData() { itemId = item_id , itemCount = amount});

                if (this.gameObject.activeInHierarchy)
                {
                    StartCoroutine(m_iEnumerator);
                    m_iEnumerator = null;
                }
            });

            if (m_txtPurchaseCount != null)
            {
                m_txtPurchaseCount.text = amount.ToString();
            }
        }
    }

    /// <summary>
    /// Runs the deferred icon coroutine once and clears the field so it cannot start twice.
    /// </summary>
    public void OnEnable()
    {
        if (m_iEnumerator != null)
        {
            StartCoroutine(m_iEnumerator);
            m_iEnumerator = null;
        }
    }


    /// <summary>
    /// Plays the confirm sound, then passes the stored record to the subscriber if there is one.
    /// </summary>
    public void OnPressPurcase()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        if (onPurcaseAction != null)
        {
            NullCheckUtil.Execute_Action(onPurcaseAction, m_shopData);
        }
    }
}
