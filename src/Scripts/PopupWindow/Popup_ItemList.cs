/*
 * A two-tab item list, with a Use tab and a Material tab, that lets the player use an item or view
 * its details. `Load` unpacks six arguments: a use callback, a closed callback, an optional shared
 * sprite pool, use-item data, material-item data, and a use checker. It copies the active tab's
 * data into `m_iconDatas`, shows the empty-list text when needed, creates its own sprite pool if
 * none was passed, then waits until the icon prefab has arrived and the icons are laid out. Icons
 * are reused on every rebuild, and any surplus is hidden. While `m_iconChanging` is set, tab
 * switches are undone. Tapping a usable item opens `Popup_UseBattleItem`, whose OK runs the use
 * callback and closes both popups; any other item opens `Popup_ItemDetail`.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using UIIcon;

/// <summary>
/// アイテムリストのポップアップ.
/// </summary>
public class Popup_ItemList : PopupBase
{
	//! タブの種類
	public enum eTabType
	{
		/// <summary>
		/// `Use` is zero. `ChangeActiveData` and `ChangeNoneTextWithActive` treat every value other
		/// than `Use` as the Material tab.
		/// </summary>
		Use = 0,		//!< 使用アイテム
		Material,		//!< 素材アイテム
	}

	//! インスペクターフィールド
	[SerializeField] private Transform	  m_iconParent;					//!< アイテム一覧の親
	/// <summary>
	/// `TabChange` maps this toggle being on to the Use tab and off to the Material tab.
	/// </summary>
	[SerializeField] private Toggle 	  m_toggle1;					//!< 左側タブのトグル
	[SerializeField] private TextMeshProUGUI m_itemNoneText;			//!< アイテムが一つもないときに表示するテキスト

	/////////////////////////////////////////////////
	/// ローカルフィールド.
	/////////////////////////////////////////////////
	private System.Action<int, int> m_cb_useItem;								//!< アイテムを使用するときに呼ぶ
	private System.Action 	 m_cb_onClosed;								//!< 閉じた後の処理

	/// <summary>
	/// This holds a copy of the active tab's list and is refilled by `ChangeActiveData`.
	/// `CreateItemIcons` reads this list, not the per-tab lists.
	/// </summary>
	private List<IconItem.IconItemData> m_iconDatas = new List<IconItem.IconItemData>();	//!< アイテム一覧のデータ
	private List<IconItem.IconItemData> m_iconDatas_Use = new List<IconItem.IconItemData>();		//!< 使用アイテム一覧のデータ
	private List<IconItem.IconItemData> m_iconDatas_Material = new List<IconItem.IconItemData>();	

	/// <summary>
	/// Icons are created once and kept, and later rebuilds reuse them by index.
	/// </summary>
	private List<IconItem> m_icons = new List<IconItem>();						//!< 画面上に存在するアイコン達

	private ResourcePool<int, Sprite> m_itemSpritePool = null;					//!< ローカルで保持しているスプライトプール
	/// <summary>
	/// This is true only when `Load` created the pool itself. That way `Dispose` unloads only a
	/// pool it owns and leaves a pool passed in by the caller loaded.
	/// </summary>
	private bool m_isSelfPool = false;											//!< ローカルで保持したフラグ

	private bool m_current_toggle1_flg = false;	//!< 左側のタブが選ばれているか
	private eTabType m_eTabType = eTabType.Use;	//!< 現在のタブの状態
	/// <summary>
	/// This stays true from `StartChangeIcon` until the prefab callback has laid out the icons.
	/// `Load` waits on it, and `TabChange` refuses switches while it is set.
	/// </summary>
	private bool m_iconChanging = false;		//!< アイコン達がオブジェクトプール上で変更中か

	private IUseBattleItemCheck m_useChacker;

	/// <summary>
	/// ロード時に呼ばれる
	/// </summary>
	public override IEnumerator Load( params object[] _param )
	{
		// 外部から引数として渡された値を展開
		{
			// The argument order is use callback, closed callback, sprite pool, use-item data,
			// material-item data, then use checker. A null data argument leaves that tab empty.
			m_cb_useItem = NullCheckUtil.GetDataFromObjectArray<System.Action<int, int>>( _param, 0 );
			m_cb_onClosed = NullCheckUtil.GetDataFromObjectArray<System.Action>( _param, 1 );

			m_itemSpritePool = NullCheckUtil.GetDataFromObjectArray<ResourcePool<int, Sprite>> (_param, 2 );

			IEnumerable<IconItem.IconItemData> inputUseIconDatas = NullCheckUtil.GetDataFromObjectArray<IEnumerable<IconItem.IconItemData>> (_param, 3 );
			if ( inputUseIconDatas != null )
				m_iconDatas_Use.AddRange( inputUseIconDatas );
			
			IEnumerable<IconItem.IconItemData> inputMaterialIconDatas = NullCheckUtil.GetDataFromObjectArray<IEnumerable<IconItem.IconItemData>> (_param, 4 );
			if ( inputMaterialIconDatas != null )
				m_iconDatas_Material.AddRange( inputMaterialIconDatas );

			m_useChacker = NullCheckUtil.GetDataFromObjectArray<IUseBattleItemCheck>( _param, 5 );
		}

		// The toggle's state is recorded so that `TabChange` can tell a real change from a
		// repeated notification.
		m_current_toggle1_flg = m_toggle1.isOn;

		// 表示する際の値にアクティブなときのデータを変更する
		ChangeActiveData();

		// アイテムが一つもないときに表示するテキストのアクティブを変更する
		ChangeNoneTextWithActive();

		// ローカルで保持するスプライトプールを作成
		if ( m_itemSpritePool == null ) 
		{ 
			// A pool is made only when the caller gave none, and the ownership flag is set so
			// `Dispose` unloads it.
			m_itemSpritePool = new ResourcePool<int, Sprite>(); 
			m_isSelfPool = true; 
		}

		// アイコンの変更を要請
		StartChangeIcon();

		// アイコンが変更されるまで待つ
		yield return new WaitWhile(() => m_iconChanging);

		// 親の処理
		yield return base.Load(_param);
	}

	/// <summary>
	/// アイコンの変更を要請する
	/// </summary>
	private void StartChangeIcon()
	{
		// アイコンが変更中になることを知らせる
		m_iconChanging = true;

		// オブジェクトプールからアイテムを持つアイコンを取ってくる
		StaticResourcePool.GetAsync_UiIconObject( StaticResourcePool.eIconResourceType.IconItem, 
				(GameObject _asset) => 
				{
					// The prefab can arrive after the popup is destroyed. In that case nothing is
					// built and `m_iconChanging` stays true.
					if ( !this )             return;
					if ( !this.gameObject )  return;

					// 画面上に並べる
					CreateItemIcons( _asset );

					// アイコンが変更完了したことを知らせる
					m_iconChanging = false;
				} );
	}

	/// <summary>
	/// アクティブなタブに応じて表示する際の値にアクティブなときのデータを変更する
	/// </summary>
	private void ChangeActiveData()
	{
		// The list is cleared and refilled from the per-tab list, so edits to `m_iconDatas` never
		// touch the per-tab lists.
		m_iconDatas.Clear();

		switch ( m_eTabType )
		{
			case eTabType.Use: 		m_iconDatas.AddRange( m_iconDatas_Use );		break;
			default: 				m_iconDatas.AddRange( m_iconDatas_Material );	break;
		}

	}

	/// <summary>
	/// アイテムが一つもないときに表示するテキストのアクティブを変更する
	/// </summary>
	private void ChangeNoneTextWithActive()
	{
		if ( !m_itemNoneText ) return;

		// アイテムが一つでも持っていればテキストを非アクティブにしておく
		if ( NullCheckUtil.IsNullOrEmpty_Collection( m_iconDatas ) == false )
		{
			GameObjectUtil.SetActiveWhenNeeded( m_itemNoneText.gameObject, false );
		}

		// アイテムを一つも持っていなければテキストをアクティブにし、アクティブなタブによって文章を変更する
		else
		{
			GameObjectUtil.SetActiveWhenNeeded( m_itemNoneText.gameObject, true );

			switch ( m_eTabType )
			{
				case eTabType.Use: 		m_itemNoneText.text = StaticTextLoader.GetCommonText( "UseItemListNone" );	break;
				default: 				m_itemNoneText.text = StaticTextLoader.GetCommonText( "ItemListNone" ); 	break;
			}
		}

	}

	/// <summary>
	/// アイテムアイコンを作成する
	/// </summary>
	/// <param name="_icon">アイテムの情報を持つアイコンのオブジェクトプール</param>
	private void CreateItemIcons( GameObject _icon )
	{
		if ( !this )             return;
		if ( !this.gameObject )  return;
		if ( !_icon )			 return;

		var iconItem = _icon.GetComponent<IconItem>();
		if ( !iconItem ) return;
		if ( !m_iconParent ) return;

		// For example, with 3 existing icons and 5 data entries, 2 icons are created and all 5 are
		// shown. With 5 icons and 2 entries, the last 3 are hidden.
		var diffCount	= m_icons.Count;

		for ( int i = 0, imax = Mathf.Max( m_iconDatas.Count , diffCount ); i < imax ; i++ )
		{
			IconItem icon = null;

			// 余っているアイテム以上数があれば生成する
			if ( i >= diffCount )
			{
				icon = CreateIcon( iconItem );
				m_icons.Add( icon );
			}

			// 持っているものを入れる
			else
			{
				icon = m_icons[ i ];
			}

			// データの数がこれ以上なければ非アクティブにする
			if ( i >= m_iconDatas.Count )
			{
				icon.SetActive( false );
			}

			// アイコンを初期化する
			else
			{
				icon.SetActive( true );

				var iconData = m_iconDatas[ i ];
				// An entry with a count of zero or below is shown with its mask on.
				icon.SetActiveMask( iconData.itemCount <= 0 );
				// `InitIcon` runs as a coroutine on this popup, so an icon can still be
				// initialising after `m_iconChanging` is cleared.
				StartCoroutine( icon.InitIcon( iconData ) );
			}
		}
	}

	/// <summary>
	/// アイテムアイコンを生成する
	/// </summary>
	/// <param name="_originalIcon">オリジナルのアイテムアイコン。これを生成する</param>
	/// <returns>生成した新しいアイテムアイコン</returns>
	private IconItem CreateIcon(IconItem _originalIcon)
	{
		// The copy is parented under `m_iconParent` and shares this popup's sprite pool, so the
		// icons reuse each other's loaded sprites.
		IconItem newIcon = Instantiate( _originalIcon, m_iconParent );

		// 画像データも共有したいのでリソースプールを設定しておく
		newIcon.resourcePool = m_itemSpritePool;

		// イベントを設定
		newIcon.onPressIcon 	  = OnClickItem;
		newIcon.onLongPressIcon   = null;

		return newIcon;
	}

	/// <summary>
	/// ×ボタン.
	/// </summary>
	public void OnClickClose()
	{
		SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_CANCEL );

		PopupManager.Instance.Close( this );
	}

	/// <summary>
	/// アイテムが押されたときの処理.
	/// </summary>
	/// <param name="_data">押されたアイテムの情報</param>
	public void OnClickItem( IconItem.IconItemData _data )
	{
		// A null entry gives id 0 for the usability checks.
		int itemId = _data == null ? 0 : _data.itemId;
		
		var iconItemData = _data;

		// 使用できるアイテムか
		if ( DB.CanUseBattleItem(itemId) || DB.CanUseFieldItem(itemId) )
		{
			OpenUseConfirm( iconItemData );
		}
		else
		{
			OpenDetail( iconItemData );
		}
	}

	/// <summary>
	/// 使用確認画面を開く
	/// </summary>
	/// <param name="_itemData">操作の対象になるアイテム</param>
	private void OpenUseConfirm( IconItem.IconItemData _itemData )
	{
		var itemId  = _itemData.itemId;
		// The handler is created before the confirmation popup opens so both closures can capture
		// it. `OverrideQue` fills it in once `Open` returns.
		var popup   = new PopupQueHander();

		System.Action<int>	okCallback		= _useCount	  => OnClickUseConfirmOk( popup, itemId, _useCount );
		var param = new Popup_UseBattleItem.UseItemDataParam( _itemData, okCallback, 
			OnClickUseConfirmCancel( popup ), m_useChacker );

		// アイテム使用前に確認メッセージを表示する
		popup.OverrideQue( PopupManager.Instance.Open<Popup_UseBattleItem>( param ) );
	}

	/// <summary>
	/// アイテムの詳細画面を開く
	/// </summary>
	/// <param name="_itemData">操作の対象になるアイテム</param>
	private void OpenDetail( IconItem.IconItemData _itemData )
	{
		var itemId  = _itemData.itemId;

		PopupManager.Instance.Open<Popup_ItemDetail>( itemId );
	}
	   	 
	/// <summary>
	/// アイテムの使用確認画面での確定ボタンが押されたとき
	/// </summary>
	/// <param name="_popup">使用確認画面</param>
	/// <param name="_itemId">操作の対象になるアイテムのID</param>
	/// <param name="_useCount">使用した個数</param>
	private void OnClickUseConfirmOk( PopupQueHander _popup, int _itemId, int _useCount )
	{
		Debug.Log( "アイテム使用 id=" + _itemId );
		
		// The caller receives the item id and the count chosen in the confirmation popup.
		NullCheckUtil.Execute_Action( m_cb_useItem, _itemId, _useCount );

		// Both the confirmation popup and this list close after an item is used.
		PopupManager.Instance.Close( _popup );
		PopupManager.Instance.Close( this );
	}


	/// <summary>
	/// アイテムの使用確認画面でのキャンセルボタンが押されたとき
	/// </summary>
	/// <param name="_popup">使用確認画面</param>
	private System.Action OnClickUseConfirmCancel( PopupQueHander _popup )
	{
		// Cancel returns a closure that closes only the confirmation popup, leaving the list open.
		return () =>  PopupManager.Instance.Close( _popup );
	}

	/// <summary>
	/// ポップアップが完了に閉じ終わった時の処理.
	/// </summary>
	public override void OnPopupCloseEnd()
	{
		// The callbacks are cleared after running so the closed callback cannot fire twice and the
		// use callback cannot fire after closing.
		NullCheckUtil.Execute_Action( m_cb_onClosed );
		m_cb_onClosed = null;
		m_cb_useItem = null;

		base.OnPopupCloseEnd();
	}

	/// <summary>
	/// 破棄.
	/// </summary>
	public override IEnumerator Dispose()
	{
		if ( m_isSelfPool )
		{
			// The pool is unloaded only when it was created in `Load`.
			m_itemSpritePool.UnLoad();
		}

		m_cb_onClosed = null;
		m_cb_useItem = null;
		m_itemSpritePool = null;
		return base.Dispose();
	}

	/// <summary>
	/// タブ変更
	/// </summary>
	public void TabChange()
	{
		// 左側のトグルの変更がなければ返す
		if (m_current_toggle1_flg == m_toggle1.isOn) return;

		// アイコンを変更中であれば無効とし、以前の状態を戻す
		if ( m_iconChanging ) { m_toggle1.isOn = m_current_toggle1_flg; return;  }

		// トグルの状態を保持し、SE再生とタブの状態の代入をする
		m_current_toggle1_flg = m_toggle1.isOn;
		// This point is reached only when the toggle has actually changed and no rebuild is
		// running. During a rebuild the toggle is put back instead.
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
		// A toggle that is on selects the Use tab and one that is off selects the Material tab.
		// The data, the empty text and the icons are then rebuilt in that order.
		m_eTabType = m_current_toggle1_flg ? eTabType.Use : eTabType.Material;

		// 表示する際の値にアクティブなときのデータを変更する
		ChangeActiveData();

		// アイテムが一つもないときに表示するテキストのアクティブを変更する
		ChangeNoneTextWithActive();

		// アイコンの変更を要請
		StartChangeIcon();
	}
}
