/*
 * Shows an item's icon, name and a common warning text, and runs a callback when the player
 * confirms and their level meets the stage tied to the item. Load reads the item id and the
 * callback, requests the icon sprite asynchronously and sets both texts. OnPressUse validates the
 * id, looks up the stage, and either opens a level-shortage popup or runs the callback.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static s_item_text;

/// <summary>
/// 宝の地図の場所を決定する
/// </summary>
public class Popup_UseTresureMap : PopupBase
{
	#region Serialize
	[SerializeField] private Image m_itemImage = null;
	[SerializeField] private TextMeshProUGUI m_itemName = null;
	[SerializeField] private TextMeshProUGUI m_useDescription = null;
	#endregion

	#region Callback

	private System.Action m_onUseMap;

	#endregion

	#region Variables
	private int m_itemId;
	#endregion

	#region UnityFunction

	/// <summary>
	/// データをロードしつつオープンする
	/// </summary>
	public override IEnumerator Load(params object[] _param)
	{
		m_itemId = _param.GetDataFromObjectArray<int>(0);
		m_onUseMap = _param.GetDataFromObjectArray<System.Action>(1);
		var itemText = StaticTextLoader.GetItemText(m_itemId);
		StaticResourcePool.GetAsync_ItemIconSprite(
			itemText.image_id,
			(_spr) =>
			{
				// The sprite arrives later through this callback, so the image is checked again
				// and only shown once a sprite is set.
				if (m_itemImage != null)
				{
					m_itemImage.sprite = _spr;
					m_itemImage.gameObject.SetActive(true);
				}
			});
		m_itemName.text = itemText.name;
		m_useDescription.text = StaticTextLoader.GetCommonText("MapItemUseWarning");
		return base.Load(_param);
	}

    /// <summary>
    /// 使用するボタンを押したときの処理
    /// </summary>
    public void OnPressUse()
    {
        // An id of 0 or below returns before any sound plays.
        if (m_itemId <= 0)
			return;
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        var playerLevel = DB.GetPlayerLevel();
        var stage = DB.FindUseItemStage(m_itemId);
        if (stage == null)
			return;
		// E.g. needLevel 10 with player level 9 opens the shortage popup and skips the callback;
		// equal levels pass.
		if (stage.needLevel > playerLevel)
        {
        	OpenNotEnoughLevelPopup();
			return;
		}
        Debug.LogWarning("Call - OnPressUse");
        m_onUseMap.Execute_Action();
    }

	/// <summary>
	/// 閉じるを押されたときの処理
	/// </summary>
	public void OnPressClose()
	{
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
		PopupManager.Instance.Close(this);
	}

	/// <summary>
	/// レベル不足ポップを開く
	/// </summary>
	private void OpenNotEnoughLevelPopup()
    {
        var windowText = StaticTextLoader.GetWindowText("NotEnoughLevel");
        // The handler exists before Open so the OK lambda can capture it; OverrideQue then binds
        // it to the opened popup, which is what Close receives.
        var handler = new PopupQueHander();
        var param = new Popup_Common.PopupCommonParam()
        {
            title = windowText.title == null ? string.Empty : windowText.title,
            content = windowText.content == null ? string.Empty : windowText.content,
            buttonType = Popup_Common.eButtonType.OkOnly,
            onPressOk = () =>
            {
                SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
                PopupManager.Instance.Close(handler);
            }
        };
        handler.OverrideQue(PopupManager.Instance.Open<Popup_Common>(param));
    }

	#endregion
}
