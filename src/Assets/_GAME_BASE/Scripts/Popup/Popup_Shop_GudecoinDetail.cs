/*
 * Shows one shop entry paid with an in-game item: a preview icon, the price, the user's current
 * holding, and a warning when the holding is short. A purchase sends PURCHASE_SHOP to the server.
 * The granted assets then arrive in DB.mAssetData and are shown one after another through
 * OpenResultPopup. m_eState blocks input while a request or a result sequence is running. If any
 * purchase was attempted, the refresh callback from the list popup runs after this popup closes.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Popup_Shop_GudecoinDetail : PopupBase
{
    private enum eState
    {
        None,
        Standby,
        Close,
        Purchase,
        Result,
    }

    //!==========================================================================
    //
    // Inspector
    //
    //!==========================================================================
    [SerializeField] private GameObject m_objShortage;

    [SerializeField] private TextMeshProUGUI m_txtPrice;
    [SerializeField] private TextMeshProUGUI m_txtTitle;
    [SerializeField] private TextMeshProUGUI m_txtHaveAmount;
    [SerializeField] private TextMeshProUGUI m_txtDescription;
    [SerializeField] private Image m_imgPriceItem;

    [SerializeField] private Transform m_iconParent;
    //!==========================================================================

    private System.Action onPopupRefresh;
    /// <summary>
    /// The entry being shown. It is read again after the server response to refresh the shortage
    /// state and the limit check.
    /// </summary>
    private SystemData.ShopData m_shopData;
    /// <summary>
    /// Index of the next granted asset to show. It is reset to 0 for each purchase.
    /// </summary>
    private int m_resultIndex;
    /// <summary>
    /// Set once a purchase is sent. It makes OnPopupCloseEnd call the list's refresh callback.
    /// </summary>
    private bool m_IsRefresh;
    /// <summary>
    /// The user's holding of the payment item, or null if they hold none. It is reloaded after each
    /// server response.
    /// </summary>
    private UserData.UserItem m_userItem;

    private eState m_eState;

    // ================================================================================
    // Load & Init & Open/Close
    // ================================================================================

    /// <summary>
    /// _param[0] ShopData
    /// </summary>
    public override System.Collections.IEnumerator Load(params object[] _param)
    {
        m_shopData = NullCheckUtil.GetDataFromObjectArray<SystemData.ShopData>(_param, 0);
        
        onPopupRefresh = NullCheckUtil.GetDataFromObjectArray<System.Action>(_param, 1);

        // The preview is the set item by default. If there is no set item and the entry has
        // contents, the first content and its count are used instead, for example 5 of that item
        // instead of a count of 1.
        int itemId = m_shopData.setItemId;
        int amount = 1;
        //! 表示アイテムが設定されていない場合は中身から表示アイテムを決める
        if (m_shopData.setItemId <= 0 && m_shopData.content.Length > 0)
        {
            itemId = Constants.GetSystemItemId(m_shopData.content[0].contentType, m_shopData.content[0].contentId);
            amount = m_shopData.content[0].contentNum;
        }
        
        // The icon prefab is chosen from the first content's type. Unit and other types get no
        // icon, and an entry with no contents gets no icon either.
        if (m_shopData.content.Length > 0)
        switch (m_shopData.content[0].contentType)
        {
	        case GameClass.eAssetType.Money:
	        case GameClass.eAssetType.GoldEgg:
	        case GameClass.eAssetType.Item:
	        case GameClass.eAssetType.SilverEgg:
		        StaticResourcePool.GetAsync_UiIconObject(StaticResourcePool.eIconResourceType.IconItem , (asset) =>
			        {
				        GameObject obj = Instantiate(asset, m_iconParent);
				        UIIcon.IconItem item = obj.GetComponent<UIIcon.IconItem>();
				        item.SetActiveMask(false);
				        item.SetActiveCount(false);
				        item.SetEnableButton(false);
				        item.gameObject.SetActive(true);

				        StartCoroutine(item.InitIcon(new UIIcon.IconItem.IconItemData
				        {
					        itemId = itemId,
					        itemCount = amount
				        }));
			        }
		        );
		        break;
	        case GameClass.eAssetType.Job:
	        {
		        // Starts loading the job sprite with no callback, then builds the job icon from
		        // the DB job data once the icon prefab arrives.
		        StaticResourcePool.GetAsync_JobSprite(itemId, null);
		        StaticResourcePool.GetAsync_UiIconObject(StaticResourcePool.eIconResourceType.IconJob, (asset) =>
			        {
				        GameData.JobUnitData job_unit_master =
					        DB.GetJobUnitData(itemId);
				        GameObject obj = Instantiate(asset, m_iconParent);
				        UIIcon.IconJob iconJob = obj.GetComponent<UIIcon.IconJob>();

				        StartCoroutine(iconJob.InitIcon(new UIIcon.IconJob.IconJobData
				        {
					        jobId = itemId,
					        job_data = job_unit_master
				        }));

				        iconJob.SetEnableButton(false);
				        iconJob.gameObject.SetActive(true);
			        }
		        );
		        break;
	        }
        }

        // The price icon is loaded only when the payment is an item. Otherwise the image keeps its
        // prefab setup.
        if (m_shopData.paymentType == GameClass.eAssetType.Item)
        {
	        StaticResourcePool.GetAsync_ItemIconSprite(m_shopData.paymentId, (_spr) =>
	        {
		        if (m_imgPriceItem != null)
		        {
			        m_imgPriceItem.sprite = _spr;
			        m_imgPriceItem.enabled = true;
		        }
	        });
        }

        m_userItem = DB.GetUserItemData(m_shopData.paymentId);

        if (m_txtPrice != null)
        {
	        m_txtPrice.text = m_shopData.price.ToString();
        }

        if (m_txtTitle != null)
        {
	        m_txtTitle.text = m_shopData.title.ToString();
        }
		
        if (m_txtHaveAmount != null)
        {
	        m_txtHaveAmount.text = m_userItem != null ? m_userItem.amount.ToString() : "0";
        }

        if (m_txtDescription != null)
        {
	        m_txtDescription.text = m_shopData.desc.ToString();
        }

        // The warning is shown when the user holds none of the payment item or fewer than the
        // price. For example, with a price of 100 and a holding of 80, the warning appears and
        // OnPressPurchase refuses the purchase.
        GameObjectUtil.SetActiveWhenNeeded(m_objShortage, m_userItem == null || m_userItem.amount < m_shopData.price);

        m_eState = eState.Standby;

        return base.Load(_param);
    }

    // ================================================================================
    // Button Event
    // ================================================================================

    /// <summary> 閉じる </summary>
    public void OnPressClose()
    {
        if (m_eState != eState.Standby) return;
        //! サウンド
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);

        m_eState = eState.Close;

        // ポップアップを閉じる
        PopupManager.Instance.Close(this);
    }

    //! 購入
    public void OnPressPurchase()
    {
        //! 購入できない場合は処理しない
        if (m_eState != eState.Standby || m_userItem == null || m_userItem.amount < m_shopData.price) return;

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

        // From here until a callback returns the state to Standby or Result, both close and
        // purchase are refused.
        m_eState = eState.Purchase;

        m_IsRefresh = true;

        // The shared buffer is cleared so the callback can tell whether this request returned any
        // assets.
        DB.mAssetData = null;
        m_resultIndex = 0;
        //! サーバーに送る
        ConnectionRequest req = new ConnectionRequest(CONNECTION_TYPE.PURCHASE_SHOP, true);
        req.postAction = POST_ACTION_TYPE.CALLBACK;
        req.postTarget = transform;
        req.input.Add(m_shopData.id);
        // The request carries the shop id and the client's current holding of the payment item.
        req.input.Add(m_userItem.amount);
        Singleton<NetManager>.Instance.RequestConnection(req);
        
        // The footer banner is hidden during the purchase. It is shown again when the request is
        // cancelled or after the last result popup if the entry is still for sale.
        BannerManager.Instance.SetFooterBannerActive(false, BannerManager.eAD_TYPE.UNKNOWN);
    }

    /// <summary> 通信のコールバック </summary>
    private void OnNetworkCallback(ConnectionRequest req)
    {
        // The holding is reloaded because the server response changes it. The shortage warning is
        // recomputed from the new amount.
        m_userItem = DB.GetUserItemData(m_shopData.paymentId);

        GameObjectUtil.SetActiveWhenNeeded(m_objShortage, m_shopData.price > m_userItem.amount);

        if (DB.mAssetData == null || DB.mAssetData.Length <= 0)
        {
            m_eState = eState.Standby;
            return;
        }

        m_eState = eState.Result;

        if (m_txtHaveAmount != null)
        {
            m_txtHaveAmount.text = m_userItem != null ? m_userItem.amount.ToString() : "0";
        }

        // Result state blocks the buttons while the granted assets are shown one by one.
        OpenResultPopup();
    }

    private void OnCancelNetworkCallback(ConnectionRequest req)
    {
        BannerManager.Instance.SetFooterBannerActive(true, BannerManager.eAD_TYPE.UNKNOWN);
        m_eState = eState.Standby;
    }

    /// <summary>
    /// ショップ購入時の内容物を順番に表示させる
    /// </summary>
    public void OpenResultPopup()
    {
        // The sequence ends once every asset has been shown. If the entry is now sold out the
        // popup closes itself. Otherwise the banner comes back and the popup returns to Standby
        // for another purchase.
        if (DB.mAssetData.Length <= m_resultIndex)
        {
            if (!DB.IsShopPurchaseLimit(m_shopData.id, m_shopData.limit))
            {
                m_eState = eState.Close;
                // ポップアップを閉じる
                PopupManager.Instance.Close(this);
            }
            else
            {
                BannerManager.Instance.SetFooterBannerActive(true, BannerManager.eAD_TYPE.UNKNOWN);
                m_eState = eState.Standby;
            }
            return;
        }

        // Each result popup receives this method as its close callback. The index moves forward
        // after the call, so with 2 assets the chain shows asset 0, then asset 1, and then finds 2
        // <= 2 and finishes.
        GetPopupOpenner.Open(DB.mAssetData[m_resultIndex], new System.Action(OpenResultPopup));
        m_resultIndex++;
    }

    public override void OnPopupCloseEnd()
    {
	    // The base close runs first, and then the list refresh, only if a purchase was sent while
	    // this popup was open.
	    base.OnPopupCloseEnd();
	    
	    //! 一画面更新処理が必要な場合は呼ぶ
	    if (m_IsRefresh && onPopupRefresh != null) NullCheckUtil.Execute_Action(onPopupRefresh);
    }
}
