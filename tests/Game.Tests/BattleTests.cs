/*
 * Tests the battle rules by building the battle models by hand, joining their request hooks and
 * events to one another, and driving them with direct calls or with frames of the engine's pump.
 * Each test makes its own Battle and disposes it, so its host, party, enemy body and logs are
 * fresh. Damage reaches the unit model and the ToEnemy/ToParty logs only through DamageManager's
 * events, so the tests read results from those logs and the HP. AI state changes reach the tests
 * only through the names that the on* handlers add to States.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The battle's rules: damage, shield, buffs, combo and the enemy's AI, through the game's own
/// models wired as BattleManager wires them, on the master data of a booted game.</summary>
public class BattleTests
{
	/// <summary>The models BattleManager holds, joined as its Load, InitializeDamageManager and
	/// InitializeEnemyBody join them (effects, sounds and UI left out); Frames runs its Update.</summary>
	sealed class Battle : IDisposable
	{
		/// <summary>
		/// The host starts when the field is set, before the constructor body runs, so every model
		/// below is made in an already started host.
		/// </summary>
		public readonly GameHost Host = new GameHost().Start();
		public readonly BattleUnitParamModel Units = new BattleUnitParamModel();
		public readonly BattleBuffModel Buffs = new BattleBuffModel();
		public readonly ComboModel Combo = new ComboModel();
		public readonly ShieldModel Shield = new ShieldModel();
		public readonly DamageManager Damage = new DamageManager();
		public readonly EnemyAI AI = new EnemyAI();
		public readonly EnemyBody Body;
		/// <summary>
		/// Every DamageData that DamageManager reports, in order; Hit finds its result by comparing
		/// a list's count before and after.
		/// </summary>
		public readonly List<DamageData> ToEnemy = new List<DamageData>(), ToParty = new List<DamageData>();
		/// <summary>
		/// The AI's states as named by Play, with a repeat of the last name dropped.
		/// </summary>
		public readonly List<string> States = new List<string>();
		/// <summary>
		/// Counts the blocks that the shield reports as just guards, through the
		/// RequestIsShieldBlock hook below.
		/// </summary>
		public int JustGuards;

		public Battle(int _enemyId, bool _boss = false)
		{
			// The game is run to its title scene before any unit is set, since SetPartyUnits and
			// SetEnemy read unit data through DB.
			Assert.True(Host.RunUntilScene(SceneManager.eScene.Title, 1000));
			Units.SetPartyUnits(DB.GetJobUnitData(1), new[] { 1001, 1002, 1003 }.Select(DB.GetUnitData).ToArray(), Buffs.ResultBuffChangeParam, true);
			Units.SetEnemy(new UserData.StageEnemy { enemyId = _enemyId, isBoss = _boss }, Buffs.ResultEnemyBuffChangeParam);
			Units.ResetPartyHP();
			Units.ResetEnemyHP();
			Shield.SetMaxPower(Units.GetBattlePartyData().jobType);

			// Asks the shield about each enemy hit and counts a just guard on the way; the block
			// result goes back unchanged.
			Damage.RequestIsShieldBlock = _other =>
			{
				bool just;
				bool block = Shield.IsShieldBlock(_other, out just);
				if (just) JustGuards++;
				return block;
			};
			Damage.RequestComboPowerRate = Combo.GetMagicComboPowerRate;
			Damage.RequestBattleEnemyData = Units.GetBattleEnemyData;
			Damage.RequestBattlePartyData = Units.GetBattlePartyData;
			Damage.RequestBattlePartyHp = () => Units.partyHp;
			Damage.RequestBattleEnemyHp = () => Units.enemyHP;
			// Handlers run in the order they were added, so a blocked hit reaches the shield
			// before Units.Damage changes HP and before it is logged.
			Damage.OnPartyDamaged += _data => { if (_data.isBlocked) Shield.OnDamageHit(); };
			Damage.OnPartyDamaged += Units.Damage;
			Damage.OnEnemyDamaged += Units.Damage;
			Damage.OnPartyDamaged += ToParty.Add;
			Damage.OnEnemyDamaged += ToEnemy.Add;
			// Once either side is dead or the enemy has escaped, no hit deals damage; the tests
			// rely on this for escape and for the end of a fight.
			Damage.CB_ShouldNotCauseDamage = () => Units.isEnemyDead || Units.isPartyDead || Units.isEnemyEscape;

			// The body's object carries the Animator, Rigidbody2D and BoxCollider2D; that collider
			// is what the tests hand to the shield as the entering enemy, and the body's rigidbody
			// goes into each enemy attack.
			var enemy = new GameObject("enemy");
			enemy.AddComponent<Animator>();
			enemy.AddComponent<Rigidbody2D>();
			enemy.AddComponent<BoxCollider2D>();
			Body = enemy.AddComponent<EnemyBody>();
			AI.RequestGetBattleEnemyData += Units.GetBattleEnemyData;
			AI.RequestGetBattlePartyData += Units.GetBattlePartyData;
			AI.RequestGetEnemyHP += () => Units.enemyHP;
			AI.RequestGetPartyHP += () => Units.partyHp;
			Units.OnEnemyDead += AI.RequestDead;
			Units.OnPartyDead += AI.RequestWin;
			// An enemy attack hurts the party only when the body raises OnAttack, not when the AI
			// enters its attack state.
			Body.OnAttack += () => Damage.Damage(EnemyAttack());
			// The AI moves to its next state only when the body finishes a main animation.
			Body.OnEndMainAnimation += _key => AI.ChangeState();
			AI.onComing += () => Play("Coming", EnemyBody.eAnimations.Coming);
			AI.onIdle += () => Play("Wait", EnemyBody.eAnimations.Idle);
			AI.onMove += () => Play("Wait", Body.MoveRandomKey());
			AI.onAttack += () => Play("Attack", Body.AttackRandomKey());
			AI.onDead += () => Play("Dead", EnemyBody.eAnimations.Dead);
			AI.onWin += () => Play("Win", EnemyBody.eAnimations.Win);
			AI.onSadOut += () => Play("SadOut", EnemyBody.eAnimations.SadOut);
			// The Dead animation plays under the name Escape, and the escape flag turns on the
			// rule that blocks damage.
			AI.onEscape += () =>
			{
				Play("Escape", EnemyBody.eAnimations.Dead);
				Units.isEnemyEscape = true;
			};
		}

		void Play(string _state, EnemyBody.eAnimations _key)
		{
			// For example, onIdle and then onMove both record Wait, which States holds once.
			if (States.LastOrDefault() != _state) States.Add(_state);
			Body.PlayAnimation(_key);
		}

		public AttackData EnemyAttack()
		{
			return new AttackData { AttackFormulaID = eAttackFormulaID.Normal, isEnemy = true, rigidbody2d = Body.getRigidbody2D };
		}

		public DamageData Hit(AttackData _attack)
		{
			// The enemy's attacks are logged in ToParty, the party's in ToEnemy.
			var list = _attack.isEnemy ? ToParty : ToEnemy;
			int before = list.Count;
			Damage.Damage(_attack);
			// Null means the call was refused or produced no damage; otherwise it is the entry
			// this call added.
			return list.Count == before ? null : list.Last();
		}

		public DamageData PartyHit(eAttackFormulaID _formula = eAttackFormulaID.Normal, bool _justCounter = false)
		{
			return Hit(new AttackData { AttackFormulaID = _formula, isPlayerJustCountAttack = _justCounter });
		}

		/// <summary>Frames until the condition holds (BattleManager.Update's order); the frame count.</summary>
		public int FramesUntil(Func<bool> _condition, int _max)
		{
			// The condition is checked before each frame, so 0 means it already held. After each
			// engine frame the AI, shield and buffs update in that order.
			for (int i = 0; i < _max; i++)
			{
				if (_condition()) return i;
				Engine.Frame();
				AI.Update();
				Shield.Update();
				Buffs.Update();
			}
			// A condition that first holds after the last frame gives _max; one that never holds
			// gives -1.
			return _condition() ? _max : -1;
		}

		public void Frames(int _count) { FramesUntil(() => false, _count); }

		public void Dispose() { Host.Dispose(); }
	}

	/// <summary>The damage rule: attack less half the defence, times the rate, half again when
	/// critical, rounded, at least 1.</summary>
	static int Point(int _atk, int _def, float _rate = 1f, bool _critical = false)
	{
		// Example: atk 20, def 8 gives 20 - 4 = 16, or 24 when critical; at rate 0.8 it is 12.8,
		// rounded to 13. When atk 2 and def 10, the value is -3, raised to 1.
		return Math.Max(1, Mathf.RoundToInt((_atk - _def * 0.5f) * _rate * (_critical ? 1.5f : 1f)));
	}

	[Fact]
	public void PartyHitsDealAttackLessHalfDefenceAndOneInTenIsACriticalHalfAgain()
	{
		using (var b = new Battle(3))
		{
			int atk = b.Units.GetBattlePartyData().attack, def = b.Units.GetBattleEnemyData().defence;
			var first = b.PartyHit();
			Assert.Equal(b.Units.GetBattleEnemyData().maxHP - first.point, b.Units.enemyHP);
			Assert.False(first.isDamageToPlayer);

			// A large HP keeps the enemy alive for 1000 hits; a dead enemy would make every later
			// hit null.
			b.Units.SetHP_Enemy(1000000);
			// A fixed seed makes the number of criticals the same on every run.
			UnityEngine.Random.InitState(6);
			var hits = Enumerable.Range(0, 1000).Select(_ => b.PartyHit()).ToList();
			// About one hit in ten is critical: 100 expected, with 30 of leeway either way.
			Assert.InRange(hits.Count(_hit => _hit.isCritical), 70, 130);
			Assert.All(hits, _hit => Assert.Equal(Point(atk, def, 1f, _hit.isCritical), _hit.point));

			// the counter of a just guard is always critical; a companion's skill hits for its damage
			Assert.All(Enumerable.Range(0, 20), _ => Assert.True(b.PartyHit(_justCounter: true).isCritical));
			var skill = b.Hit(new AttackData { AttackFormulaID = eAttackFormulaID.ConstantCompanionSkill, CompanionNum = 1 });
			Assert.Equal(b.Units.GetBattlePartyData().companionActiveStaticSkillDatas[1].damage, skill.point);
			Assert.False(skill.isCritical);
			// a companion whose skill deals no damage does nothing
			Assert.Null(b.Hit(new AttackData { AttackFormulaID = eAttackFormulaID.ConstantCompanionSkill, CompanionNum = 0 }));
		}
	}

	[Fact]
	public void EnemyHitsCostAtLeastOneHpUnlessTheOpenShieldTakesThemAndAnEarlyBlockIsAJustGuard()
	{
		using (var b = new Battle(3))
		{
			int atk = b.Units.GetBattleEnemyData().attack, def = b.Units.GetBattlePartyData().defence;
			var hit = b.Hit(b.EnemyAttack());
			Assert.True(hit.isDamageToPlayer);
			Assert.False(hit.isBlocked);
			Assert.Equal(Point(atk, def, 1f, hit.isCritical), hit.point);
			Assert.Equal(b.Units.GetBattlePartyData().maxHP - hit.point, b.Units.partyHp);

			// The shield has to be open and the enemy's collider inside it before a hit is
			// blocked.
			b.Shield.ShieldOpen();
			b.Shield.OnEnterShield(b.Body.GetComponent<Collider2D>());
			int hp = b.Units.partyHp;
			float power = b.Shield.GetShieldPower();
			var blocked = b.Hit(b.EnemyAttack());
			Assert.True(blocked.isBlocked);
			Assert.Equal(0, blocked.point);
			Assert.Equal(hp, b.Units.partyHp);
			// Each blocked hit costs the shield one point of power.
			Assert.Equal(power - 1, b.Shield.GetShieldPower());
			Assert.Equal(1, b.JustGuards);

			// After 15 frames a block still happens but is no longer a just guard.
			b.Frames(15);
			Assert.True(b.Hit(b.EnemyAttack()).isBlocked);
			Assert.Equal(1, b.JustGuards);

			b.Shield.ShieldClose();
			Assert.False(b.Hit(b.EnemyAttack()).isBlocked);
			// the enemy that left while the shield was closed is not blocked when it opens again
			b.Shield.OnExitShield(b.Body.GetComponent<Collider2D>());
			b.Shield.ShieldOpen();
			Assert.False(b.Hit(b.EnemyAttack()).isBlocked);
			b.Shield.ShieldClose();

			// a weak enemy still takes 1
			b.Units.SetEnemy(new UserData.StageEnemy { enemyId = 1 }, b.Buffs.ResultEnemyBuffChangeParam);
			// The weak enemy's attack is below half the defence, so the formula gives a negative
			// value and the minimum of 1 applies.
			Assert.True(b.Units.GetBattleEnemyData().attack < def / 2);
			Assert.Equal(1, b.Hit(b.EnemyAttack()).point);
		}
	}

	[Fact]
	public void NoDamageWhileTheBattleForbidsItNorFromAMissingAttack()
	{
		using (var b = new Battle(3))
		{
			// The escape flag alone is enough to refuse a hit in either direction.
			b.Units.isEnemyEscape = true;
			Assert.Null(b.PartyHit());
			Assert.Null(b.Hit(b.EnemyAttack()));

			b.Units.isEnemyEscape = false;
			// A null attack adds nothing to either log and changes neither HP.
			b.Damage.Damage(null);
			Assert.Empty(b.ToEnemy.Concat(b.ToParty));
			Assert.Equal(b.Units.GetBattleEnemyData().maxHP, b.Units.enemyHP);
			Assert.Equal(b.Units.GetBattlePartyData().maxHP, b.Units.partyHp);
		}
	}

	[Fact]
	public void MagicHitsScaleWithTheComboAndBuffsShiftAttackAndDefenceUntilTheyEnd()
	{
		using (var b = new Battle(3))
		{
			b.Units.SetHP_Enemy(1000000);
			int atk = b.Units.GetBattlePartyData().attack, def = b.Units.GetBattleEnemyData().defence;

			// the hit counts into the combo before its bullet lands (PlayerAttackView.onHitAttack)
			b.Combo.UpdateCombo(true);
			// Rate 0.8 at a combo of one, 1.35 at ten, and back to 0.8 once the combo breaks; a
			// Normal hit ignores the combo.
			var magic = b.PartyHit(eAttackFormulaID.Magic);
			Assert.Equal(Point(atk, def, 0.8f, magic.isCritical), magic.point);
			for (int i = 0; i < 9; i++) b.Combo.UpdateCombo(true);
			magic = b.PartyHit(eAttackFormulaID.Magic);
			Assert.Equal(Point(atk, def, 1.35f, magic.isCritical), magic.point);
			var normal = b.PartyHit();
			Assert.Equal(Point(atk, def, 1f, normal.isCritical), normal.point);
			b.Combo.UpdateCombo(false);
			magic = b.PartyHit(eAttackFormulaID.Magic);
			Assert.Equal(Point(atk, def, 0.8f, magic.isCritical), magic.point);

			// +50% attack for the party, -50% defence for the enemy (values as the CHANGE sheet: 1/10000)
			b.Buffs.StartBuff(new BattleBuffModel.BattleBuffData { buffTarget = BuffData.eBuffTarget.Player, changeAtkPercent = 5000, enableSec = 1f });
			b.Buffs.StartBuff(new BattleBuffModel.BattleBuffData { buffTarget = BuffData.eBuffTarget.Enemy, changeDefPercent = -5000, enableSec = 2f });
			normal = b.PartyHit();
			// Example: attack 40 and defence 20 become 60 and 10 under these buffs.
			Assert.Equal(Point(Mathf.RoundToInt(atk * 1.5f), Mathf.RoundToInt(def * 0.5f), 1f, normal.isCritical), normal.point);

			// 45 frames outlast the party's 1 second buff but not the enemy's 2 seconds; 30 more
			// frames end that one too.
			b.Frames(45);
			normal = b.PartyHit();
			Assert.Equal(Point(atk, Mathf.RoundToInt(def * 0.5f), 1f, normal.isCritical), normal.point);
			b.Frames(30);
			normal = b.PartyHit();
			Assert.Equal(Point(atk, def, 1f, normal.isCritical), normal.point);
		}
	}

	[Fact]
	public void EnemyComesWaitsOutItsCoolTimeAttacksAndStopsOnceDead()
	{
		using (var b = new Battle(3))
		{
			b.AI.RequestComing();
			b.Frames(10);
			Assert.Equal(new[] { "Coming", "Wait" }, b.States);

			// BattleManager.WaitStartUpdate
			b.AI.StartAI();
			b.AI.ChangeState();
			int frames = b.FramesUntil(() => b.States.Last() == "Attack", 200);
			// The test expects the cool time before the first attack to be about 3 seconds of
			// frames.
			Assert.InRange(frames * Engine.FrameStep, 2.9f, 3.1f);
			Assert.Empty(b.ToParty);
			// The hit comes in the frames after the Attack state begins, through the body's
			// OnAttack.
			b.Frames(2);
			var hit = Assert.Single(b.ToParty);
			Assert.Equal(b.Units.GetBattlePartyData().maxHP - hit.point, b.Units.partyHp);

			while (!b.Units.isEnemyDead) b.PartyHit();
			// A dead enemy goes through Wait to Dead and attacks no more.
			b.Frames(200);
			Assert.Equal(new[] { "Coming", "Wait", "Attack", "Wait", "Dead" }, b.States);
			Assert.Single(b.ToParty);
		}
	}

	[Fact]
	public void EnemyCoolTimeRunsFasterUnderASpeedBuffAndStopsWhileTheBattleIsPaused()
	{
		using (var b = new Battle(3))
		{
			b.AI.StartAI();
			b.AI.ChangeState();
			b.Buffs.StartBuff(new BattleBuffModel.BattleBuffData { buffTarget = BuffData.eBuffTarget.Enemy, changeTimeScale = 10000, enableSec = 30f });
			int frames = b.FramesUntil(() => b.States.Contains("Attack"), 200);
			// A change of 10000 halves the wait to about 1.5 seconds.
			Assert.InRange(frames * Engine.FrameStep, 1.4f, 1.6f);

			// BattleManager.SetPauseBattle while a popup is open
			b.Frames(2);
			b.States.Clear();
			// A timer scale of 0 on the body's object stops the cool time; set back to 1, the
			// attack comes within 60 frames.
			int key = TimerScaler.Add(1f, b.Body.gameObject);
			TimerScaler.Change(0f, key);
			b.Frames(200);
			Assert.DoesNotContain("Attack", b.States);
			TimerScaler.Change(1f, key);
			Assert.True(b.FramesUntil(() => b.States.Contains("Attack"), 60) > 0);
			TimerScaler.RemoveAt(key);
		}
	}

	[Fact]
	public void NonBossSulksAndRunsAfterTwentyAttacksWhileABossFightsOn()
	{
		// The same steps run first for a regular enemy, then for a boss.
		foreach (bool boss in new[] { false, true })
		{
			using (var b = new Battle(3, boss))
			{
				b.AI.StartAI();
				b.AI.ChangeState();
				// The large time-scale buff speeds up the attacks, so either the escape or more
				// than 25 hits comes within 3000 frames.
				b.Buffs.StartBuff(new BattleBuffModel.BattleBuffData { buffTarget = BuffData.eBuffTarget.Enemy, changeTimeScale = 90000, enableSec = 600f });
				b.FramesUntil(() => b.States.Contains("Escape") || b.ToParty.Count > 25, 3000);
				if (boss)
				{
					Assert.DoesNotContain("SadOut", b.States);
					continue;
				}
				// The regular enemy stops after exactly 20 hits, then sulks and escapes.
				Assert.Equal(20, b.ToParty.Count);
				Assert.Equal(new[] { "SadOut", "Escape" }, b.States.Skip(b.States.Count - 2));
				// once escaped it can't be hurt nor die, and it attacks no more
				Assert.Null(b.PartyHit());
				b.AI.RequestDead();
				b.Frames(100);
				Assert.Equal("Escape", b.States.Last());
				Assert.Equal(20, b.ToParty.Count);
			}
		}
	}

	[Fact]
	public void APartyBuffStartedAfterAllBuffsWereClosedStillEndsOnTime()
	{
		using (var b = new Battle(3))
		{
			int atk = b.Units.GetBattlePartyData().attack;
			// A buff on the enemy is live, so CloseAllBuff below has something to close.
			b.Buffs.StartBuff(new BattleBuffModel.BattleBuffData { buffTarget = BuffData.eBuffTarget.Enemy, changeDefPercent = -5000, enableSec = 5f });
			b.Frames(3);
			b.Buffs.CloseAllBuff();
			b.Frames(3);
			b.Buffs.StartBuff(new BattleBuffModel.BattleBuffData { buffTarget = BuffData.eBuffTarget.Player, changeAtkPercent = 5000, enableSec = 1f });
			Assert.NotEqual(atk, b.Units.GetBattlePartyData().attack);
			b.Frames(60);
			Assert.Equal(atk, b.Units.GetBattlePartyData().attack);

			// a buff started in the frame another ended, in the slot that one left, runs its full time too
			var buff = new BattleBuffModel.BattleBuffData { buffTarget = BuffData.eBuffTarget.Player, changeAtkPercent = 5000, enableSec = 1f };
			b.Buffs.StartBuff(buff);
			// The wait stops in the frame the buff runs out, so the restart below lands in the
			// slot it just left.
			Assert.True(b.FramesUntil(() => b.Units.GetBattlePartyData().attack == atk, 90) > 0);
			// Three frames later the restarted buff is still raising attack.
			b.Buffs.StartBuff(buff);
			b.Frames(3);
			Assert.NotEqual(atk, b.Units.GetBattlePartyData().attack);
		}
	}
}
