using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 敵の遠距離アニメーションステートの名前を格納したクラス
/// </summary>
[CreateAssetMenu(menuName = "Gudetama/Create EnemyLongRangeEffectData", fileName = "EnemyLongRangeEffectData_")]
public class EnemyLongRangeEffectDataObject : ScriptableObject
{
	/// <summary>
	/// 敵名
	/// </summary>
	[SerializeField]
	public string Name;

	/// <summary>
	/// 敵ステートと敵エフェクトのデータ
	/// </summary>
	[SerializeField]
	public List<EnemyLongRangeEffectData> Datas;
}

/// <summary>
/// 各エフェクトの情報
/// </summary>
[System.Serializable]
public class EnemyLongRangeEffectData
{
	/// <summary>
	/// 敵のアニメーションキー
	/// </summary>
	public string AnimationKey;

	/// <summary>
	/// ステートを含んだエフェクト名
	/// </summary>
	public string EffectName;

	/// <summary>
	/// ステート
	/// </summary>
	public string StateName;
};
