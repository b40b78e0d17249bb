/*
 * Shows a one-button ticket exchange notice and runs a callback once the popup has closed. Load
 * takes an item id, the received asset and the callback, and builds the ExchangeItem text from
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Popup_TicketTrade : PopupBase
{
	[SerializeField]
	private TextMeshProUGUI m_TxtMain;

	[SerializeField]
	private TextMeshProUGUI m_TxtExcangeItemName;

	[SerializeField]
	private TextMeshProUGUI m_TxtReceiveItemName;

	private UserData.AssetData mAssetData;

	private Action m_Action;

	public override IEnumerator Load(params object[] _param)
	{
		int itemId = NullCheckUtil.GetDataFromObjectArray<int>(_param, 0);
		mAssetData = NullCheckUtil.GetDataFromObjectArray<UserData.AssetData>(_param, 1);
		m_Action = NullCheckUtil.GetDataFromObjectArray<Action>(_param, 2);
		var ExcangeItemData = StaticTextLoader.GetItemText(itemId);
		var ReceiveItemData = StaticTextLoader.GetItemText(mAssetData.id);
		var text = StaticTextLoader.GetCommonText("ExchangeItem");
		// The given amount is ponTicketSpareExchangeNum times the received amount, e.g. 5 and num
		// 2 state that 10 are exchanged for 2.
		m_TxtMain.text = string.Format(text, ExcangeItemData.name, DB.mConstantParam.ponTicketSpareExchangeNum * mAssetData.num, ReceiveItemData.name, mAssetData.num);
		return base.Load(_param);
	}

	public void OnPressOk()
	{
		PopupManager.Instance.Close(this);
	}

	public override void OnPopupCloseEnd()
	{
		// Runs before the base close handling.
		if (m_Action != null)
		{
			NullCheckUtil.Execute_Action(m_Action);
		}
		base.OnPopupCloseEnd();
	}
}
