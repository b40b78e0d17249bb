using UnityEngine;

/// <summary>
/// Debug Util
/// </summary>
public static class DebugUtil
{
	/// <summary>
	/// 調べたい所で止める目印
	/// エディタなら一時停止するところだが、ここでは呼ばれた事をログに残して先へ進む
	/// </summary>
	public static void DebugBreak()
	{
		Debug.LogWarning( "DebugUtil.DebugBreak\n" + System.Environment.StackTrace );
	}
}
