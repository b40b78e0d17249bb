using System;
using UnityEngine;

/// <summary>
/// 時間管理
/// サーバー時間 (UNIX 秒) は通信のたびにヘッダーから受け取り (NetManager → SetServerTime)、
/// 次に受け取るまではその後の経過時間 (Time.realtimeSinceStartup) を足して進める。
/// まだ一度も受け取っていない間は端末の時計を使う
/// </summary>
public class TimeManager : Singleton<TimeManager>
{
	#region Field

	/// <summary>最後に受け取ったサーバー時間 (UNIX 秒)。受け取る前は -1</summary>
	private static long mReceivedServerTime = -1;

	/// <summary>サーバー時間を受け取った時の Time.realtimeSinceStartup</summary>
	private static float mReceivedRealtime = 0f;

	#endregion

	#region Property

	/// <summary>
	/// 現在のサーバー時間 (UNIX 秒)
	/// </summary>
	public static long serverTime
	{
		get
		{
			if (mReceivedServerTime < 0)
			{
				return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			}
			float elapsed = Time.realtimeSinceStartup - mReceivedRealtime;
			if (elapsed < 0f)
			{
				elapsed = 0f;
			}
			return mReceivedServerTime + (long)elapsed;
		}
	}

	/// <summary>
	/// 前フレームからの経過秒数。通信中アイコンなどゲーム速度に左右されない処理で使うため timeScale を掛けない
	/// </summary>
	public static float deltaTime
	{
		get { return Time.unscaledDeltaTime; }
	}

	#endregion

	#region Method

	/// <summary>
	/// サーバー時間をセット (通信のヘッダーの server_time)
	/// </summary>
	public void SetServerTime(int _serverTime)
	{
		mReceivedServerTime = _serverTime;
		mReceivedRealtime = Time.realtimeSinceStartup;
	}

	#endregion
}
