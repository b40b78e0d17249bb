using System;
using UnityEngine;

/// <summary>
/// ルーレット結果の確認画面
/// </summary>
public interface IRouletteConfirm
{
	/// <summary>
	/// 開く時に再生するステート名
	/// </summary>
	string openStateName { get; }
	Animator getAnimator { get; }
	GameObject getGameObject { get; }

	/// <summary>
	/// 戻るが押された時
	/// </summary>
	Action onPressReturn { get; set; }

	/// <summary>
	/// 編成変更が押された時
	/// </summary>
	Action onPressChangeDeck { get; set; }

	/// <summary>
	/// SNS シェアが押された時
	/// </summary>
	Action onPressSns { get; set; }
}
