using System.Linq;
using UnityEngine;

/// <summary>
/// デバッグ表示
/// 警告をログに出す（名前と値の組を添えて）
/// </summary>
public static class DebugCanvas
{
	/// <summary>
	/// 警告を出す
	/// _nameValues は 名前, 値, 名前, 値 ... の並び
	/// </summary>
	public static void LogWarning( string _message, params object[] _nameValues )
	{
		var pairs = Enumerable.Range( 0, _nameValues.Length / 2 )
			.Select( i => _nameValues[i * 2] + "=" + ( _nameValues[i * 2 + 1] ?? "null" ) );
		Debug.LogWarning( _message + " " + string.Join( ", ", pairs ) );
	}
}
