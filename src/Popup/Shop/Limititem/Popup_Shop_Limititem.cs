/*
 * Lists the purchase-limited shop items and sends a tapped item to the detail popup for its
 * payment type. Load builds one row per shop entry that still passes DB.IsShopPurchaseLimit and
 * whose event, if it has one, is enabled. It wires each row's purchase action to OnPressPurchase.
 * Each detail popup receives ClosePopupRequestRefresh, which re-runs the same test on the built
 * rows and hides any row that no longer passes. The close callback given to Load runs once the
 * closing animation ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class Popup_Shop_Limititem : PopupBase
{
	private enum eState
	{
		None,
		Standby,
		Close,
		Purchase
	}

	[SerializeField]
	private Transform m_parent;

	[SerializeField]
	private LimititemShopContent m_content;

	[SerializeField]
	private ScrollRect m_scrollRect;

	/// <summary>
	/// Rows built in Load, kept so the refresh can re-check them; rows are only hidden afterwards,
	/// never removed or rebuilt.
	/// </summary>
	private List<LimititemShopContent> m_LimititemShopContent;

	private Action m_onClosed;

	private eState m_eState;

	private List<SystemData.ShopData> m_shopDatas;

	public override IEnumerator Load(params object[] _param)
	{
		m_shopDatas = NullCheckUtil.GetDataFromObjectArray<List<SystemData.ShopData>>(_param, 0);
		m_onClosed = NullCheckUtil.GetDataFromObjectArray<Action>(_param, 1);
		m_LimititemShopContent = new List<LimititemShopContent>();
		for (int i = 0; i < m_shopDatas.Count; i++)
		{
			// An entry with eventId 0 or below skips the calendar check; one with eventId 5 gets a
			// row only while EventCalendar.IsEnableEvent(5) is true.
			if (DB.IsShopPurchaseLimit(m_shopDatas[i].id, m_shopDatas[i].limit) && ((m_shopDatas[i].eventId <= 0) || EventCalendar.IsEnableEvent(m_shopDatas[i].eventId)))
			{
				LimititemShopContent content = UnityEngine.Object.Instantiate(m_content, m_parent);
				content.InitData(m_shopDatas[i]);
				content.onPurcaseAction = OnPressPurchase;
				GameObjectUtil.SetActiveWhenNeeded(content.gameObject, true);
				m_LimititemShopContent.Add(content);
			}
		}
		m_eState = eState.Standby;
		return base.Load(_param);
	}

	public override void OnPopupCloseEnd()
	{
		if (m_onClosed != null)
		{
			NullCheckUtil.Execute_Action(m_onClosed);
		}
		// Cleared after running so the callback cannot fire a second time.
		m_onClosed = null;
		base.OnPopupCloseEnd();
	}

	public override void PopupUpdate()
	{
		base.PopupUpdate();
		// While the popup is opening, the list is pinned to its top each frame (1 is the top for a
		// vertical ScrollRect).
		if (GetState() == PopupQue.eState.PopupOpening && m_scrollRect != null)
		{
			m_scrollRect.verticalNormalizedPosition = 1f;
		}
	}

	public void OnPressClose()
	{
		// Only Standby accepts the close, so a second tap during closing does nothing.
		if (m_eState == eState.Standby)
		{
			SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
			m_eState = eState.Close;
			PopupManager.Instance.Close(this);
		}
	}

	public void OnPressPurchase(SystemData.ShopData _shopData)
	{
		switch (_shopData.paymentType)
		{
		case GameClass.eAssetType.GoldEgg:
			// The trailing false becomes the gold egg popup's third Load argument; false keeps its
			// purchase button visible.
			PopupManager.Instance.Open<Popup_Shop_LimititemDetail_Goldegg>(_shopData, new Action(ClosePopupRequestRefresh), false);
			break;
		case GameClass.eAssetType.Money:
			PopupManager.Instance.Open< Popup_Shop_LimititemDetail_GP>(_shopData, new Action(ClosePopupRequestRefresh));
			break;
		default:
			// Any other payment type opens nothing and only logs an error.
			Debug.LogError("決済タイプの違うアイテムが指定されました");
			break;
		}
	}

	private void ClosePopupRequestRefresh()
	{
		for (int i = 0; i < m_LimititemShopContent.Count; i++)
		{
			SystemData.ShopData getShopData = m_LimititemShopContent[i].GetShopData;
			// The negation of the Load condition, so a row disappears once its limit is used up or
			// its event ends.
			if (!DB.IsShopPurchaseLimit(getShopData.id, getShopData.limit) || ((getShopData.eventId > 0) && !EventCalendar.IsEnableEvent(getShopData.eventId)))
			{
				m_LimititemShopContent[i].gameObject.SetActive(false);
			}
		}
	}
}
