/*
 * Lists the map items the user owns and reports the chosen map's id. Load creates an icon,
 * asynchronously, for each Map-category item with a positive amount, and shows the TreasureMapNone
 * text only when none qualify. Choosing an icon opens Popup_UseTresureMap; its callback closes
 * that popup, calls m_onUseMap with the item id and closes this list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Popup_TreasureHunt : PopupBase
{
	[SerializeField]
	private Transform parent;

	[SerializeField]
	private TextMeshProUGUI m_TreasureMapNone;

	private Action<int> m_onUseMap;

	public override IEnumerator Load(params object[] _param)
	{
		m_onUseMap = NullCheckUtil.GetDataFromObjectArray<Action<int>>(_param, 0);
		int num = 0;
		for (int index = 0; index < DB.mItemData.Length; index++)
		{
			if (DB.mItemData[index].category != GameClass.eItemCategory.Map)
			{
				continue;
			}
			UserData.UserItem user_item = DB.GetUserItemData(DB.mItemData[index].itemId);
			// Map items the user has no record of, or holds zero of, get no icon.
			if (user_item != null && user_item.amount > 0)
			{
				StaticResourcePool.GetAsync_UiIconObject(StaticResourcePool.eIconResourceType.IconItem, delegate(GameObject asset)
				{
					UIIcon.IconItem iconItem = UnityEngine.Object.Instantiate(asset, parent).GetComponent<UIIcon.IconItem>();
					StartCoroutine(iconItem.InitIcon(new UIIcon.IconItem.IconItemData { itemId = user_item.itemId, itemCount = user_item.amount }));
					iconItem.SetActiveMask(false);
					iconItem.gameObject.SetActive(true);
					iconItem.onPressIcon = OnPressItem;
				});
				// Counted when the icon is requested, not when it appears, so the empty text is
				// right even before the icons load.
				num++;
			}
		}
		if (m_TreasureMapNone != null)
		{
			m_TreasureMapNone.text = StaticTextLoader.GetCommonText("TreasureMapNone");
			m_TreasureMapNone.gameObject.SetActive(num <= 0);
		}
		return base.Load(_param);
	}

	public void OnPressItem(UIIcon.IconItem.IconItemData _icon_data)
	{
		// The handler exists before Open returns, so the callback can close the use popup through
		// it.
		PopupQueHander retObj = new PopupQueHander();
		retObj.OverrideQue(PopupManager.Instance.Open<Popup_UseTresureMap>(_icon_data.itemId, new Action(delegate
		{
			PopupManager.Instance.Close(retObj);
			NullCheckUtil.Execute_Action(m_onUseMap, _icon_data.itemId);
			PopupManager.Instance.Close(this);
		})));
	}

	public void OnPressClose()
	{
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
		PopupManager.Instance.Close(this);
	}
}
