using UnityEngine;

/// <summary>
/// GameObject Util
/// </summary>
public static class GameObjectUtil
{
	/// <summary>
	/// 状態が変わる時だけ SetActive を呼ぶ (null なら何もしない)
	/// </summary>
	public static void SetActiveWhenNeeded( this GameObject _obj, bool _active )
	{
		if( _obj == null )
		{
			return;
		}

		if( _obj.activeSelf == _active )
		{
			return;
		}

		_obj.SetActive( _active );
	}

	/// <summary>
	/// 自身と子孫すべてのレイヤーを設定する
	/// </summary>
	public static void SetLayerRecursively( this GameObject _obj, int _layer )
	{
		if( _obj == null )
		{
			return;
		}

		_obj.layer = _layer;
		foreach( Transform child in _obj.transform )
		{
			if( child == null )
			{
				continue;
			}
			SetLayerRecursively( child.gameObject, _layer );
		}
	}
}
