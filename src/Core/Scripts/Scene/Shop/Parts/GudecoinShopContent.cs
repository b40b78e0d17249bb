/*
 * Fills one shop entry's UI from a ShopData record and reports taps on its buy button. InitData
 * writes the title and price and works out which item and amount to show. It builds an icon whose
 * prefab depends on the first content's asset type, and loads the payment item's sprite when the
 * price is paid in items. Icons arrive through asynchronous callbacks, so each icon's setup
 * coroutine is kept in a field and started at once or later by OnEnable.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using static SystemData;
using UIIcon;

public class GudeCoinShopContent : MonoBehaviour
{
    [SerializeField] private Transform m_iconParent;
    [SerializeField] private TextMeshProUGUI m_txtTitle;
    [SerializeField] private TextMeshProUGUI m_txtPrice;
    [SerializeField] private TextMeshProUGUI m_txtPurchaseCount;

    [SerializeField] private Image m_imgPriceItem;

    /// <summary>
    /// Holds the icon setup coroutine until it can run, since Unity cannot start a coroutine on an
    /// inactive object. Only one is kept, so a later icon callback replaces an earlier one that has
    /// not started.
    /// </summary>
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

        int item_id = m_shopData.setItemId;
        int amount = 1;

        // A positive setItemId wins and the count stays 1; otherwise the first content entry
        // supplies both. For example, setItemId 0 with content[0].contentNum 3 shows the converted
        // id and a count of 3.
        if (m_shopData.setItemId <= 0 && m_shopData.content.Length > 0)
        {
            item_id = Constants.GetSystemItemId(m_shopData.content[0].contentType, m_shopData.content[0].contentId);
            amount = m_shopData.content[0].contentNum;
        }

        // Only the first content entry picks the icon kind; any other asset type gets no icon,
        // though the count text is still set below.
        if (m_shopData.content.Length > 0)
        switch (m_shopData.content[0].contentType)
        {
            case GameClass.eAssetType.Money:
            case GameClass.eAssetType.GoldEgg:
            case GameClass.eAssetType.Item:
            case GameClass.eAssetType.SilverEgg:

                StaticResourcePool.GetAsync_UiIconObject(StaticResourcePool.eIconResourceType.IconItem, (GameObject asset) =>
                {
                    IconItem icon = Instantiate(asset, m_iconParent).GetComponent<IconItem>();
                    icon.SetActiveMask(false);
                    icon.SetActiveCount(false);
                    icon.SetEnableButton(false);
                    icon.gameObject.SetActive(true);
                    m_iEnumerator = icon.InitIcon(new IconItem.IconItemData() { itemId = item_id, itemCount = amount });
                    if (this.gameObject.activeInHierarchy)
                    {
                        StartCoroutine(m_iEnumerator);
                        m_iEnumerator = null;
                    }

                });
                break;

            case GameClass.eAssetType.Job:

                // 加算スプライト
                StaticResourcePool.GetAsync_JobSprite(item_id, null);


                StaticResourcePool.GetAsync_UiIconObject(StaticResourcePool.eIconResourceType.IconJob, (GameObject asset) =>
                {
                    // The job data is looked up inside the callback, after the icon asset has
                    // loaded, and is passed to the icon together with the same id.
                    GameData.JobUnitData job_data = DB.GetJobUnitData(item_id);

                    IconJob icon = Instantiate(asset, m_iconParent).GetComponent<IconJob>();
                    m_iEnumerator = icon.InitIcon(new IconJob.IconJobData() { jobId = item_id , job_data = job_data});
                    icon.SetEnableButton(false);
                    icon.gameObject.SetActive(true);
                    if (this.gameObject.activeInHierarchy)
                    {
                        StartCoroutine(m_iEnumerator);
                        m_iEnumerator = null;
                    }
                });

                break;

            default:
                break;
        }

        if (m_txtPurchaseCount != null)
        {
            m_txtPurchaseCount.text = amount.ToString();
        }

        //価格用アイテム画像
        // 指定するのは非加算スプライト
        if (m_shopData.paymentType == GameClass.eAssetType.Item)
        {
            // The sprite callback checks m_imgPriceItem itself, and the image is enabled only once
            // a sprite has arrived.
            StaticResourcePool.GetAsync_ItemIconSprite(m_shopData.paymentId, (spr) =>
            {
                if (m_imgPriceItem != null)
                {
                    m_imgPriceItem.sprite = spr;
                    m_imgPriceItem.enabled = true;
                }
            });
        }
    }

    public void OnEnable()
    {
        // Starts a setup coroutine that InitData's callback could not start while the object was
        // inactive, then clears it so a later re-enable does not start it again.
        if(m_iEnumerator != null)
        {
            StartCoroutine(m_iEnumerator);
            m_iEnumerator = null;
        }
    }

    /// <summary>
    /// Plays the confirm sound even when nobody has subscribed, then passes the ShopData last given
    /// to InitData.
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
