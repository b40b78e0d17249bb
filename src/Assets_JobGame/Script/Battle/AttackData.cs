using UnityEngine;

/// <summary>
/// 攻撃1回分のデータ
/// DamageManager.Damage に渡すとダメージが計算される
/// </summary>
public class AttackData
{
	/// <summary>
	/// ダメージ計算式の種類
	/// </summary>
	public eAttackFormulaID AttackFormulaID = eAttackFormulaID.Normal;

	/// <summary>
	/// 敵の攻撃か(true:敵→味方 false:味方→敵)
	/// </summary>
	public bool isEnemy;

	/// <summary>
	/// 仲間スキルの攻撃のとき、どの仲間か(パーティ内の番号)
	/// </summary>
	public int CompanionNum;

	/// <summary>
	/// ジャストガードからの反撃か(必ずクリティカルになる)
	/// </summary>
	public bool isPlayerJustCountAttack;

	/// <summary>
	/// 攻撃の当たり判定を持つRigidbody2D(盾で防げたかの判定に使う)
	/// </summary>
	public Rigidbody2D rigidbody2d;
}
