/*
 * Picks the popup class from the asset type and opens it through PopupManager; for an array it
 * chains the openings, so each popup opens only after the previous one closes.
 */
using System;
using UnityEngine;
using static UserData;

/// <summary>
/// 獲得したアセットの種類に合った獲得ポップアップを開く
/// ジョブ → Popup_JobGet, ユニット → Popup_UnitGet, それ以外 → Popup_ItemGet
/// </summary>
public static class GetPopupOpenner
{
	/// <summary>
	/// 獲得ポップアップを開く。閉じたら _onClosed を呼ぶ
	/// </summary>
	public static void Open( AssetData _assetData, Action _onClosed = null )
	{
		// This wrapper becomes every popup's close callback and forwards to _onClosed through
		// NullCheckUtil.
		Action closed = () => NullCheckUtil.Execute_Action( _onClosed );
		switch( _assetData.type )
		{
		case GameClass.eAssetType.Job:
			PopupManager.Instance.Open<Popup_JobGet>( _assetData, closed );
			break;
		case GameClass.eAssetType.Unit:
			PopupManager.Instance.Open<Popup_UnitGet>( _assetData, closed );
			break;
		default:
			PopupManager.Instance.Open<Popup_ItemGet>( _assetData, closed );
			break;
		}
	}

	/// <summary>
	/// 獲得ポップアップを順番に開く。最後が閉じたら _onClosed を呼ぶ
	/// </summary>
	public static void Open( AssetData[] _assetDatas, Action _onClosed = null )
	{
		OpenFrom( _assetDatas, 0, _onClosed );
	}

	static void OpenFrom( AssetData[] _assetDatas, int _index, Action _onClosed )
	{
		// A null or empty array opens nothing and calls _onClosed at once.
		if( _assetDatas == null || _index >= _assetDatas.Length )
		{
			NullCheckUtil.Execute_Action( _onClosed );
			return;
		}
		// The next index opens from the close callback: with three items, popups 0, 1 and 2 open
		// in turn, and _onClosed runs after the third closes.
		Open( _assetDatas[_index], () => OpenFrom( _assetDatas, _index + 1, _onClosed ) );
	}
}
