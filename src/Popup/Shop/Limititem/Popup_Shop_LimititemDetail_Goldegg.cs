/*
 * Shows the detail of one limited shop item paid in gold eggs, and handles buying it, buying more
 * gold eggs, or earning them through a Tapjoy offer wall. Load picks the balance to compare
 * against (only goldEgg for purchaseOnly items, otherwise gold_egg_sum) and uses it for the shown
 * amount, the shortage marker and the purchase check. When the third Load argument is true, the
 * purchase button is hidden. A purchase posts a request and then chains result popups, and after
 * the last result the popup closes itself. Closing after any purchase attempt runs the refresh
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Popup_Shop_LimititemDetail_Goldegg : PopupBase
{
	private enum eState
	{
		None,
		Standby,
		Close,
		Result,
		Purchase,
		OfferWall
	}

	private static readonly string POPUP_NOT_IMPLEMENTED_KEY = "NotImplemented";

	[SerializeField]
	private GameObject m_objShortage;

	[SerializeField]
	private GameObject m_objOfferWall;

	[SerializeField]
	private GameObject m_objPurchaseBtn;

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

	private int m_resultIndex;

	private bool m_IsRefresh;

	/// <summary>
	/// Balance read once in Load; the gold egg shop and offer wall callbacks compute their own
	/// local balance for the marker and leave this field unchanged.
	/// </summary>
	private int m_needGoldEgg;

	private eState m_eState;

	public override IEnumerator Load(params object[] _param)
	{
		m_shopData = NullCheckUtil.GetDataFromObjectArray<SystemData.ShopData>(_param, 0);
		onPopupRefresh = NullCheckUtil.GetDataFromObjectArray<Action>(_param, 1);
		bool inputdata = NullCheckUtil.GetDataFromObjectArray<bool>(_param, 2);

		int item_id = m_shopData.setItemId;
		int amount = 1;
		if (m_shopData.setItemId <= 0 && m_shopData.content.Length > 0)
		{
			item_id = Constants.GetSystemItemId(m_shopData.content[0].contentType, m_shopData.content[0].contentId);
			amount = m_shopData.content[0].contentNum;
		}
		StaticResourcePool.GetAsync_UiIconObject(StaticResourcePool.eIconResourceType.IconItem, delegate(GameObject asset)
		{
			UIIcon.IconItem iconItem = UnityEngine.Object.Instantiate(asset, m_iconParent).GetComponent<UIIcon.IconItem>();
			iconItem.SetActiveMask(false);
			iconItem.SetActiveCount(false);
			iconItem.SetEnableButton(false);
			iconItem.gameObject.SetActive(true);
			StartCoroutine(iconItem.InitIcon(new UIIcon.IconItem.IconItemData { itemId = item_id, itemCount = amount }));
		});

		// With goldEgg 10 and gold_egg_sum 25, a purchaseOnly item costing 20 shows a shortage,
		// while a normal item at the same price does not.
		m_needGoldEgg = m_shopData.purchaseOnly ? DB.mUser.goldEgg : DB.mUser.gold_egg_sum;
		if (m_txtPrice != null)
		{
			// purchaseOnly prices go through the ShopPurchaseOnlyPrice format text with the price
			// as its argument; others show the bare number.
			m_txtPrice.text = (!m_shopData.purchaseOnly) ? m_shopData.price.ToString() : string.Format(StaticTextLoader.GetCommonText("ShopPurchaseOnlyPrice"), m_shopData.price);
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
			m_txtHaveAmount.text = m_needGoldEgg.ToString();
		}
		GameObjectUtil.SetActiveWhenNeeded(m_objShortage, m_shopData.price > m_needGoldEgg);
		GameObjectUtil.SetActiveWhenNeeded(m_objPurchaseBtn, !inputdata);
		// The offer wall button shows only when the Tapjoy offer wall is enabled in the ad
		// settings, is ready, and the item is not purchaseOnly.
		GameObjectUtil.SetActiveWhenNeeded(m_objOfferWall, DB.mAdSetting.isOfferWallTapjoy && TapJoyHelper.IsOfferWallReady(0) && !m_shopData.purchaseOnly);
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
		if (m_eState == eState.Standby && m_shopData.price <= m_needGoldEgg)
		{
			SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
			m_eState = eState.Purchase;
			m_IsRefresh = true;
			DB.mAssetData = null;
			m_resultIndex = 0;
			ConnectionRequest connectionRequest = new ConnectionRequest(CONNECTION_TYPE.PURCHASE_SHOP, true);
			connectionRequest.postAction = POST_ACTION_TYPE.CALLBACK;
			connectionRequest.postTarget = base.transform;
			connectionRequest.input.Add(m_shopData.id);
			connectionRequest.input.Add(m_needGoldEgg);
			Singleton<NetManager>.Instance.RequestConnection(connectionRequest, false);
		}
	}

	public void OnPressGoldEggPurchase()
	{
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
		// Without payment shop data the gold egg shop does not open, and an OK-only common popup
		// built from the NotImplemented window text appears instead. Unlike the other buttons,
		// this one does not check m_eState.
		if (DB.mPaymentShopData != null && DB.mPaymentShopData.Length > 0)
		{
			PopupManager.Instance.Open<Popup_Shop_Goldegg>(new Action(delegate
			{
				if (m_objShortage != null)
				{
					int num = m_shopData.purchaseOnly ? DB.mUser.goldEgg : DB.mUser.gold_egg_sum;
					GameObjectUtil.SetActiveWhenNeeded(m_objShortage, m_shopData.price > num);
				}
			}));
		}
		else
		{
			s_window_text.Record windowText = StaticTextLoader.GetWindowText(POPUP_NOT_IMPLEMENTED_KEY);
			PopupManager.Instance.CreateCommonPopup(windowText, Popup_Common.eButtonType.OkOnly);
		}
	}

	public void OnPressOfferWall()
	{
		// Short-circuit evaluation calls OfferWallPlay only after the other checks pass, and the
		// state becomes OfferWall only when it returns true. Both delegates put the popup back
		// into Standby, and the first one also updates the shortage marker.
		if (m_eState == eState.Standby && DB.mAdSetting != null && DB.mAdSetting.isOfferWallTapjoy && TapJoyHelper.IsOfferWallReady(0) && TapJoyHelper.OfferWallPlay(0, delegate
		{
			m_eState = eState.Standby;
			if (m_objShortage != null)
			{
				int num = m_shopData.purchaseOnly ? DB.mUser.goldEgg : DB.mUser.gold_egg_sum;
				GameObjectUtil.SetActiveWhenNeeded(m_objShortage, m_shopData.price > num);
			}
		}, delegate(bool isPaused)
		{
			m_eState = eState.Standby;
		}))
		{
			m_eState = eState.OfferWall;
		}
	}

	private void OnNetworkCallback(ConnectionRequest req)
	{
		GameObjectUtil.SetActiveWhenNeeded(m_objShortage, m_shopData.price > DB.mUser.gp);
		// Result handling works as in the gp detail popup: assets in the reply start the result
		// chain, and none returns the popup to Standby.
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
		// When the chain ends, this popup closes itself, and OnPopupCloseEnd then runs the refresh
		// callback because m_IsRefresh is set.
		if (DB.mAssetData.Length > m_resultIndex)
		{
			GetPopupOpenner.Open(DB.mAssetData[m_resultIndex], OpenResultPopup);
			m_resultIndex++;
		}
		else
		{
			m_eState = eState.Close;
			PopupManager.Instance.Close(this);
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
