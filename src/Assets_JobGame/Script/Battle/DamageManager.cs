/*
 * Computes battle damage for one AttackData at a time. Damage returns early on a null attack, when
 * CB_ShouldNotCauseDamage says so, or when either side's data is missing. It then sends enemy
 * attacks to DamageToParty and all others to DamageToEnemy. Each path does nothing when the
 * target's HP request returns 0 or less, and otherwise fills a DamageData for OnPartyDamaged or
 * OnEnemyDamaged. All outside state comes through delegates, and an unset one falls back to a
 * default: no shield block, combo rate 1, target alive.
 */
using System;
using UnityEngine;

/// <summary>
/// 味方と敵の間のダメージ計算
/// 攻撃(AttackData)を受け取り、必要な情報は Request* で問い合わせ、結果を On*Damaged で通知する
///
/// 通常攻撃 : (攻撃力 - 防御力 x 0.5)
/// 魔法攻撃 : (攻撃力 - 防御力 x 0.5) x コンボ倍率
/// 仲間スキル : スキルのダメージ値そのまま(防御・クリティカルなし)
/// クリティカルは x1.5(10%で発生、ジャストガードの反撃は必ず)。四捨五入して最低1
/// 敵の攻撃を盾で防いだときはダメージ0
/// </summary>
public class DamageManager
{
	/// <summary>防御力がダメージを減らす割合</summary>
	const float DEFENCE_RATE = 0.5f;
	/// <summary>クリティカルの発生率(0～1)</summary>
	const float CRITICAL_RATE = 0.1f;
	/// <summary>クリティカルの倍率</summary>
	const float CRITICAL_MAGNIFICATION = 1.5f;
	/// <summary>通常・魔法攻撃の最低ダメージ</summary>
	const int MIN_DAMAGE = 1;

	/// <summary>敵がダメージを受けた</summary>
	public Action<DamageData> OnEnemyDamaged;
	/// <summary>味方がダメージを受けた(盾で防いだときも呼ばれる)</summary>
	public Action<DamageData> OnPartyDamaged;

	/// <summary>trueを返す間はダメージを発生させない(逃走中や決着後など)</summary>
	public Func<bool> CB_ShouldNotCauseDamage;
	/// <summary>敵の攻撃の当たり判定を盾で防げたか</summary>
	public Func<Collider2D, bool> RequestIsShieldBlock;
	/// <summary>魔法攻撃にかけるコンボ倍率</summary>
	public Func<float> RequestComboPowerRate;
	public Func<BattlePartyData> RequestBattlePartyData;
	public Func<BattleEnemyData> RequestBattleEnemyData;
	public Func<int> RequestBattlePartyHp;
	public Func<int> RequestBattleEnemyHp;

	/// <summary>
	/// 攻撃のダメージを計算して通知する
	/// </summary>
	public void Damage(AttackData _attack)
	{
		if (_attack == null)
		{
			Debug.LogError("空の攻撃データが送られてきました。");
			return;
		}

		if (CB_ShouldNotCauseDamage != null && CB_ShouldNotCauseDamage())
		{
			return;
		}

		BattlePartyData party = RequestBattlePartyData == null ? null : RequestBattlePartyData();
		BattleEnemyData enemy = RequestBattleEnemyData == null ? null : RequestBattleEnemyData();
		// Nothing can be computed without both sides, so the attack is dropped with no
		// notification.
		if (party == null || enemy == null)
		{
			return;
		}

		if (_attack.isEnemy)
		{
			DamageToParty(_attack, party, enemy);
		}
		else
		{
			DamageToEnemy(_attack, party, enemy);
		}
	}

	/// <summary>
	/// 味方→敵
	/// </summary>
	void DamageToEnemy(AttackData _attack, BattlePartyData _party, BattleEnemyData _enemy)
	{
		if (!IsAlive(RequestBattleEnemyHp))
		{
			return;
		}

		DamageData data = new DamageData { isDamageToPlayer = false };

		switch (_attack.AttackFormulaID)
		{
			case eAttackFormulaID.ConstantCompanionSkill:
				{
					var skills = _party.companionActiveStaticSkillDatas;
					// A missing skill list or an out-of-range CompanionNum gives null. That, or a
					// skill with 0 or less damage, ends the call without raising OnEnemyDamaged.
					GameData.UnitSkill skill = (skills == null || _attack.CompanionNum < 0 || _attack.CompanionNum >= skills.Length) ? null : skills[_attack.CompanionNum];
					if (skill == null || skill.damage <= 0)
					{
						return;
					}
					// Fixed skill damage skips defence, the critical roll and the MIN_DAMAGE
					// floor.
					data.point = skill.damage;
				}
				break;
			case eAttackFormulaID.Magic:
				data.isCritical = IsCritical(_attack);
				data.point = CalcPoint(_party.attack, _enemy.defence, GetComboPowerRate(), data.isCritical);
				break;
			default:
				data.isCritical = IsCritical(_attack);
				data.point = CalcPoint(_party.attack, _enemy.defence, 1f, data.isCritical);
				break;
		}

		if (OnEnemyDamaged != null)
		{
			OnEnemyDamaged(data);
		}
	}

	/// <summary>
	/// 敵→味方
	/// </summary>
	void DamageToParty(AttackData _attack, BattlePartyData _party, BattleEnemyData _enemy)
	{
		if (!IsAlive(RequestBattlePartyHp))
		{
			return;
		}

		DamageData data = new DamageData { isDamageToPlayer = true };
		data.isCritical = IsCritical(_attack);
		// The critical is rolled even when the hit is blocked. A blocked hit still raises
		// OnPartyDamaged, with point 0 and isBlocked true.
		data.isBlocked = RequestIsShieldBlock != null && RequestIsShieldBlock(GetCollider(_attack));
		data.point = data.isBlocked ? 0 : CalcPoint(_enemy.attack, _party.defence, 1f, data.isCritical);

		if (OnPartyDamaged != null)
		{
			OnPartyDamaged(data);
		}
	}

	static int CalcPoint(int _attack, int _defence, float _rate, bool _is_critical)
	{
		// Example: attack 100, defence 40, rate 1.2, critical gives (100 - 20) * 1.2 = 96, then *
		// 1.5 = 144. Defence above twice the attack gives a negative value, which the floor raises
		// to 1. RoundToInt rounds halves to the even number, so 2.5 becomes 2.
		float point = (_attack - _defence * DEFENCE_RATE) * _rate;
		if (_is_critical)
		{
			point *= CRITICAL_MAGNIFICATION;
		}
		return Mathf.Max(MIN_DAMAGE, Mathf.RoundToInt(point));
	}

	static bool IsCritical(AttackData _attack)
	{
		// A player's just-guard counter always crits. Every other attack, enemy ones included,
		// rolls CRITICAL_RATE.
		if (!_attack.isEnemy && _attack.isPlayerJustCountAttack)
		{
			return true;
		}
		return UnityEngine.Random.value < CRITICAL_RATE;
	}

	float GetComboPowerRate()
	{
		return RequestComboPowerRate == null ? 1f : RequestComboPowerRate();
	}

	/// <summary>
	/// HPを聞けないときは生きているものとする
	/// </summary>
	static bool IsAlive(Func<int> _request_hp)
	{
		return _request_hp == null || _request_hp() > 0;
	}

	static Collider2D GetCollider(AttackData _attack)
	{
		if (_attack.rigidbody2d == null)
		{
			return null;
		}
		// Looks for the collider on the rigidbody's own object first, then in its children. If
		// none is found, null goes to RequestIsShieldBlock.
		Collider2D collider = _attack.rigidbody2d.GetComponent<Collider2D>();
		if (collider == null)
		{
			collider = _attack.rigidbody2d.GetComponentInChildren<Collider2D>();
		}
		return collider;
	}
}
