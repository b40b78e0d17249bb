/*
 * Shows one item's name, description and image, looked up by the item id passed as the first
 * `Load` argument. `Load` reads the item's text record from `StaticTextLoader`, starts an
 * asynchronous sprite fetch by the record's `image_id`, fills both texts, and wires the close
 * button. The image stays transparent until its sprite arrives. `Dispose` clears the image and
 * unhooks the button, which lets a late sprite callback exit without touching anything.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.Events;
using TMPro;
using static s_item_text;

/// <summary>
/// アイテムの詳細を表示するポップアップ.
/// </summary>
public class Popup_ItemDetail : PopupBase
{
	[SerializeField] private UnityEngine.UI.Image m_itemImage;
	[SerializeField] private TextMeshProUGUI m_itemTitle;
	[SerializeField] private TextMeshProUGUI m_itemDesc;

	[SerializeField] private CustomUButton m_closeButton;

	/////////////////////////////////////////////////
	/// ポップアップクラス クラスメソッド.
	/////////////////////////////////////////////////

	public override IEnumerator Load( params object[] _param )
	{
		// The item id comes from `_param[0]`. The record fetched just below is used only for its
		// `image_id`, because `SetTexts` looks the same id up again.
		int itemId = NullCheckUtil.GetDataFromObjectArray<int>( _param, 0 );

		Record textData = StaticTextLoader.GetItemText(itemId);

		AsyncSetItemImage( textData.image_id );
		SetTexts( itemId );
		SetButtonEvent();

		return base.Load( _param );
	}


	/////////////////////////////////////////////////
	/// ポップアップクラスクラスメソッド.
	/////////////////////////////////////////////////

	public override IEnumerator Dispose()
	{
		// After `Dispose` sets `m_itemImage` to null, a sprite callback that arrives late stops at
		// the `m_itemImage` check in `_SetItemImage`.
		if ( m_itemImage )
		{
			m_itemImage.sprite = null;
			m_itemImage = null;
		}

		if ( m_closeButton )
		{
			m_closeButton.onClick.RemoveAllListeners();
		}

		return base.Dispose();
	}
	/////////////////////////////////////////////////
	/// 非同期処理.
	/////////////////////////////////////////////////

	/// <summary>
	/// 非同期で画像をセット.
	/// </summary>
	/// <param name="_id"></param>
	private void AsyncSetItemImage( int _id )
	{
		if ( !m_itemImage ) return;

		// Setting the colour to `Color.clear` hides the image until `_SetItemImage` sets it back
		// to white. An `image_id` of zero or below leaves the image hidden for good.
		m_itemImage.color = Color.clear;

		if ( _id <= 0) return;

		// アイコン画像を非同期で取得
		StaticResourcePool.GetAsync_ItemSprite(_id, _SetItemImage);
	}



	/// <summary>
	/// 画像をセット.
	/// </summary>
	/// <param name="_sprite"></param>
	private void _SetItemImage(Sprite _sprite)
	{
		// The sprite may arrive after the popup object has been destroyed. Unity's overloaded bool
		// checks catch both a destroyed component and a destroyed `GameObject`.
		if ( !this ) return;
		if ( !this.gameObject ) return;
		if ( !m_itemImage ) return;
		m_itemImage.sprite = _sprite;
		m_itemImage.color  = Color.white;
	}

	/// <summary>
	/// テキストの詳細をセット.
	/// </summary>
	/// <param name="_id"></param>
	private void SetTexts( int _id )
	{
		Record textData = StaticTextLoader.GetItemText(_id);

		if (m_itemTitle)
		{
			m_itemTitle.text = textData.name;
		}

		if (m_itemDesc)
		{
			m_itemDesc.text = textData.description;
		}
	}

	/// <summary>
	/// ボタンイベントをセット.
	/// </summary>
	private void SetButtonEvent()
	{
		if ( !m_closeButton ) return;

		// Clearing the listeners first keeps exactly one close handler, even if `Load` runs again
		// on the same instance.
		m_closeButton.onClick.RemoveAllListeners();
		m_closeButton.onClick.AddListener( OnPressClose );
	}

	/////////////////////////////////////////////////
	/// ボタンイベント.
	/////////////////////////////////////////////////

	/// <summary>
	/// ×ボタン
	/// </summary>
	private void OnPressClose()
	{
		SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_CANCEL );

		PopupManager.Instance.Close( this );
	}
}
