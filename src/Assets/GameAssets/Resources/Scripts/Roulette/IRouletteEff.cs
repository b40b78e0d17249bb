using UnityEngine;

/// <summary>
/// ルーレット結果の演出
/// </summary>
public interface IRouletteEff
{
	/// <summary>
	/// 開く時に再生するステート名
	/// </summary>
	string openStateName { get; }
	Animator getAnimator { get; }
	GameObject getGameObject { get; }
}
