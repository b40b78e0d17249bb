using System;
using UnityEngine;

/// <summary>
/// PlayObjectPool で使い回す再生物
/// </summary>
public interface IPlayObject
{
	/// <summary>
	/// 再生が終わった時に呼ばれる
	/// </summary>
	Action onEndPlayObject { get; set; }

	void Play();
	void Stop();
	bool IsPlaying();
	/// <summary>
	/// Gives access to the instance's GameObject without knowing its concrete type.
	/// </summary>
	GameObject GetGameObject();
}
