/*
 * Shows the detail of one limited shop item paid with the user's gp and sends its purchase
 * request. Load reads the shop entry and a refresh callback, builds the item icon asynchronously,
 * fills the texts and shows the shortage marker when the price exceeds the current gp.
 * OnPressPurchase clears DB.mAssetData and posts a PURCHASE_SHOP request. OnNetworkCallback then
 * opens one result popup per returned asset, chained through OpenResultPopup. m_eState gates the
 * buttons, so only a popup in Standby can close or start a purchase, and once a purchase has been
 * attempted, closing runs the refresh callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Popup_Shop_LimititemDetail_GP : PopupBase
{
	private enum eState
	{
		None,
		Standby,
		Close,
		Result,
		Purchase
	}

	[SerializeField]
	private GameObject m_objShortage;

	[SerializeField]
	private TextMeshProUGUI m_txtPrice;

	[SerializeField]
	private TextMeshProUGUI m_txtTitle;

	[SerializeField]
	private TextMeshProUGUI m_txtDescription;

	[SerializeField]
	private TextMeshProUGUI m_txtHaveAmount;

	[SerializeField]
	private Transform m_iconParent;

	private Action onPopupRefresh;

	private SystemData.ShopData m_shopData;

	/// <summary>
	/// Index of the next entry in DB.mAssetData to show as a result popup.
	/// </summary>
	private int m_resultIndex;

	/// <summary>
	/// Set as soon as a purchase is requested, even if it returns no assets; decides whether
	/// closing runs onPopupRefresh.
	/// </summary>
	private bool m_IsRefresh;

	private eState m_eState;

	public override IEnumerator Load(params object[] _param)
	{
		m_shopData = NullCheckUtil.GetDataFromObjectArray<SystemData.ShopData>(_param, 0);
		onPopupRefresh = NullCheckUtil.GetDataFromObjectArray<Action>(_param, 1);

		// A positive setItemId is shown with count 1; otherwise the first content entry is
		// converted to a system item id and shown with its own count, e.g. setItemId 0 and
		// content[0].contentNum 3 gives a count of 3.
		int item_id = m_shopData.setItemId;
		int amount = 1;
		if (item_id <= 0 && m_shopData.content.Length > 0)
		{
			item_id = Constants.GetSystemItemId(m_shopData.content[0].contentType, m_shopData.content[0].contentId);
			amount = m_shopData.content[0].contentNum;
		}
		// The icon is built in a callback, so it may appear after Load has returned; item_id and
		// amount are already fixed when it runs.
		StaticResourcePool.GetAsync_UiIconObject(StaticResourcePool.eIconResourceType.IconItem, delegate(GameObject asset)
		{
			UIIcon.IconItem iconItem = UnityEngine.Object.Instantiate(asset, m_iconParent).GetComponent<UIIcon.IconItem>();
			iconItem.SetActiveMask(false);
			iconItem.SetActiveCount(false);
			iconItem.SetEnableButton(false);
			iconItem.gameObject.SetActive(true);
			StartCoroutine(iconItem.InitIcon(new UIIcon.IconItem.IconItemData { itemId = item_id, itemCount = amount }));
		});
		if (m_txtPrice != null)
		{
			m_txtPrice.text = m_shopData.price.ToString();
		}
		if (m_txtTitle != null)
		{
			m_txtTitle.text = m_shopData.title.ToString();
		}
		if (m_txtDescription != null)
		{
			m_txtDescription.text = m_shopData.desc.ToString();
		}
		if (m_txtHaveAmount != null)
		{
			m_txtHaveAmount.text = DB.mUser.gp.ToString();
		}
		// The marker shows for a shortage, e.g. price 500 with 300 gp shows it, and price 300 with
		// 300 gp hides it.
		GameObjectUtil.SetActiveWhenNeeded(m_objShortage, m_shopData.price > DB.mUser.gp);
		m_eState = eState.Standby;
		return base.Load(_param);
	}

	public void OnPressClose()
	{
		if (m_eState == eState.Standby)
		{
			SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
			m_eState = eState.Close;
			PopupManager.Instance.Close(this);
		}
	}

	public void OnPressPurchase()
	{
		// The same price check as the marker, so a popup showing a shortage ignores the press.
		if (m_eState == eState.Standby && m_shopData.price <= DB.mUser.gp)
		{
			SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
			m_eState = eState.Purchase;
			m_IsRefresh = true;
			// Cleared so that only assets from this request's reply decide whether result popups
			// open.
			DB.mAssetData = null;
			m_resultIndex = 0;
			ConnectionRequest connectionRequest = new ConnectionRequest(CONNECTION_TYPE.PURCHASE_SHOP, true);
			connectionRequest.postAction = POST_ACTION_TYPE.CALLBACK;
			connectionRequest.postTarget = base.transform;
			connectionRequest.input.Add(m_shopData.id);
			connectionRequest.input.Add(DB.mUser.gp);
			Singleton<NetManager>.Instance.RequestConnection(connectionRequest, false);
		}
	}

	private void OnNetworkCallback(ConnectionRequest req)
	{
		// The shortage marker is re-evaluated against gp after the reply; with no assets returned
		// the popup goes back to Standby and can be used again.
		GameObjectUtil.SetActiveWhenNeeded(m_objShortage, m_shopData.price > DB.mUser.gp);
		if (DB.mAssetData != null && DB.mAssetData.Length > 0)
		{
			m_eState = eState.Result;
			OpenResultPopup();
		}
		else
		{
			m_eState = eState.Standby;
		}
	}

	public void OpenResultPopup()
	{
		if (DB.mAssetData.Length > m_resultIndex)
		{
			// Each result popup gets this method as its close callback, so results open one after
			// another: with 2 assets, index 0 and then 1 open, and the third call finds 2 > 2
			// false and returns to Standby.
			GetPopupOpenner.Open(DB.mAssetData[m_resultIndex], OpenResultPopup);
			m_resultIndex++;
		}
		else
		{
			m_eState = eState.Standby;
		}
	}

	public override void OnPopupCloseEnd()
	{
		base.OnPopupCloseEnd();
		if (m_IsRefresh && onPopupRefresh != null)
		{
			NullCheckUtil.Execute_Action(onPopupRefresh);
		}
	}
}
