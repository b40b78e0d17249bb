/*
 * Announces an acquired asset such as money, gold or silver eggs, or an item. The asset is
 * described by an `AssetData` in `_param[0]`, with an optional `Action` in `_param[1]` that runs
 * after the popup has fully closed. `Load` normalises the asset id, fills the name and description
 * by asset type, fetches the icon, and checks whether a `PonTicketSpare` item has reached its
 * exchange count. `OnPressOk` either closes the popup or sends an `EXCHANGE_ITEM` request.
 * `mExchanging` ignores further presses until `OnNetworkCallback` runs. The callback reads
 * `DB.mAssetData` and opens a trade popup, which closes this one when it finishes.
 */
using System;
using System.Collections;
using System.Linq;

using UnityEngine;
using TMPro;

using GameClass;
using static UserData;

/// <summary>
/// アイテム/経験値等のゲット通知クラス
/// </summary>
public class Popup_ItemGet : PopupBase
{
	// インスペクターフィールド.
	[SerializeField] private UnityEngine.UI.Image mImgItem;
	[SerializeField] private TextMeshProUGUI mTxtName;
	[SerializeField] private TextMeshProUGUI mTxtDesc;

	// ローカルフィールド.
	private AssetData mAssetData;
	private Action m_Action;

	// 銀の卵ぽん交換関連
	private bool mIsPonTicketSpareMax = false;	// ぽん＋交換券持ち整数が上限か

	// 通信中.
	private bool mExchanging = false;

	public override IEnumerator Load( params object[] _param )
	{
		mAssetData = NullCheckUtil.GetDataFromObjectArray<AssetData>( _param, 0 );
		m_Action   = NullCheckUtil.GetDataFromObjectArray<Action>( _param, 1 );

		// The id is overwritten in place on the `AssetData` object the caller passed in. Every
		// later lookup, and the exchange request, uses the converted id.
		mAssetData.id = Constants.GetSystemItemId(mAssetData.type, mAssetData.id);

		var data = StaticTextLoader.GetItemText(mAssetData.id);
		if (data != null)
		{
			switch (mAssetData.type)
			{
				case eAssetType.Money:
				case eAssetType.GoldEgg:
				case eAssetType.SilverEgg:
					if (mTxtName != null)
					{
						// For money and eggs, the item name itself is a format string, and the
						// amount fills `{0}`.
						mTxtName.text = string.Format(data.name, mAssetData.num);
					}
					break;
				case eAssetType.Item:
					if (mTxtName != null)
					{
						// For items, the common `ItemGetName` template receives the item name as
						// `{0}` and the amount as `{1}`.
						mTxtName.text = string.Format(StaticTextLoader.GetCommonText("ItemGetName"), data.name, mAssetData.num);
					}
					break;
				default:
					if (mTxtName != null)
					{
						mTxtName.text = string.Empty;
					}
					break;
			}

			if (mTxtDesc != null)
			{
				mTxtDesc.text = string.Format(data.description, mAssetData.num);
			}

			// The icon is enabled only if the popup, its `GameObject` and the image all still
			// exist when the sprite arrives.
			StaticResourcePool.GetAsync_ItemSprite(
				data.image_id, 
				(sprite) =>
				{
					if ( !this ) return;
					if ( !this.gameObject ) return;
					if ( !mImgItem ) return;
					mImgItem.sprite = sprite;
					mImgItem.enabled = true;
				});
		}

		if (mAssetData.type == eAssetType.Item)
		{
			// 銀の卵ぽん交換のために使用したアイテムの取得
			GameData.ItemData itemData = DB.GetItemData(mAssetData.id);
			if (itemData.useCategory == eItemUseCategory.PonTicketSpare)
			{
				UserData.UserItem pon = DB.mUserItem.FirstOrDefault(x => x.itemId == mAssetData.id);
				// An owned amount at or above `ponTicketSpareExchangeNum` marks the popup for
				// exchange on OK. For example, with an amount of 10 and a threshold of 10 the flag
				// is true, and with 9 it is false.
				mIsPonTicketSpareMax = (pon.amount >= DB.mConstantParam.ponTicketSpareExchangeNum);
			}
		}

		// SE再生
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_GET_JG);

		return base.Load( _param );
	}

	/// <summary>
	/// OKボタン.
	/// </summary>
	public void OnPressOk()
	{
		// While an exchange request is outstanding, OK presses are ignored.
		if ( this.mExchanging )
		{
			return;
		}

		// SE再生
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		// The comparison is strictly greater than. For example, with an exchange count of 100,
		// holding 100 silver eggs closes the popup, while holding 101 triggers the exchange.
		if (mAssetData.type == eAssetType.SilverEgg && DB.mUser.silverEgg > DB.mConstantParam.silverEggExchangeNum)
		{	// 銀の卵交換
			this.OnRequestExchangeItem();
		}	// ぽん交換のために使用したアイテム（特殊な交換券）の取得
		else if (this.mIsPonTicketSpareMax)
		{
			this.OnRequestExchangeItem();
		}
		else
		{
			PopupManager.Instance.Close( this );
		}
	}

	/// <summary>
	/// ポップアップが完全に閉じた時の処理.
	/// </summary>
	public override void OnPopupCloseEnd()
	{
		// This also runs when a trade popup's callback closes this popup after an exchange.
		if ( m_Action != null ) NullCheckUtil.Execute_Action( m_Action );

		base.OnPopupCloseEnd();
	}

	/// <summary>
	/// アイテム変更通信
	/// </summary>
	public void OnRequestExchangeItem()
	{
		this.mExchanging = true;
		// `DB.mAssetData` is cleared before sending, so `OnNetworkCallback` can tell whether the
		// response filled it. If it stays null or empty, the popup simply closes.
		DB.mAssetData = null;

		ConnectionRequest request = new ConnectionRequest( CONNECTION_TYPE.EXCHANGE_ITEM, true );
		request.postAction = POST_ACTION_TYPE.CALLBACK;
		request.postTarget = this.transform;
		request.isAnimFlag = true;
		// The input order is type, id, then amount. `OnNetworkCallback` reads `input[0]` as the
		// asset type and `input[1]` as the item id.
		request.input.Add( (int)mAssetData.type );
		request.input.Add( mAssetData.id );
		request.input.Add( mAssetData.num );

		Singleton<NetManager>.Instance.RequestConnection( request, false );
	}

	/// <summary>
	/// アイテム交換通信の結果.
	/// </summary>
	private void OnNetworkCallback( ConnectionRequest _request )
	{
		this.mExchanging = false;

		if ( NullCheckUtil.IsNullOrEmpty_Collection( DB.mAssetData ) )
		{
			PopupManager.Instance.Close( this );
			return;
		}

		// The branch is chosen by the type stored in the request, not by `mAssetData.type`.
		switch ( (int)_request.input[ 0 ] )
		{
			// アイテム⇔金の卵
			case (int)eAssetType.SilverEgg:
			{
				var dispAssetData = DB.mAssetData[ 0 ];
				PopupManager.Instance.Open<Popup_EggTrade>( dispAssetData, new Action(() => {

					// アイテムの変換ポップアップを閉じる
					PopupManager.Instance.Close( this );
				}));
				return;
			}
			// チケット⇔アミダ挑戦券
			case (int)eAssetType.Item:
			{
				var dispAssetData = DB.mAssetData[ 0 ];
				// The trade popup receives the item id from the request, the first returned asset,
				// and a callback that closes this popup.
				PopupManager.Instance.Open<Popup_TicketTrade>( (int)_request.input[1], dispAssetData, new Action(() => {

					// アイテムの変換ポップアップを閉じる
					PopupManager.Instance.Close( this );
				}));
				return;
			}
			default:
			{
				// For any other type the error is logged and this popup stays open, with
				// `mExchanging` already reset so OK works again.
				Debug.LogError( "想定していない、場所での通信要求があります => " + _request.type );
				return;
			}
		}
	}
}
