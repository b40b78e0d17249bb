/*
 * Runs an enemy's state machine without touching its visuals. SetState records the state and fires
 * the matching on* callback, while the owner supplies HP, party and enemy data through the
 * Request* delegates. Update runs once a frame: the escape-attack delay runs even while the AI is
 * stopped, and while it runs it drains the cooldown in Idle or Move, or restarts from None or Win.
 * ChangeState first settles any pending escape attack. SelectNextState then decides in priority
 * order: stopped, enemy dead, party dead, sad-out, attack, and otherwise a random move or idle.
 */
using System;
using UnityEngine;

/// <summary>
/// 戦闘中の敵の行動
/// 状態が変わると on* を呼ぶ(見た目は BattleManager が EnemyBody に伝える)
///
/// 登場(Coming) → 待機(Idle)/移動(Move) → クールタイムが切れたら攻撃(Attack) → 待機/移動 …
/// 敵のHPが0 → 死亡(Dead)、味方のHPが0 → 勝利(Win)
/// ボス以外は一定回数攻撃すると しょんぼり(SadOut) → 逃走(Escape)
/// 戻ってくる(ComeBack)はスカウト選択の前、逃走攻撃(onForceAttack)はプレイヤーの逃走失敗時
///
/// クールタイムは Update(Time.deltaTime) で進み、敵の速度バフの分だけ速くなる
/// ChangeState は敵のアニメーションが終わるたびに呼ばれ、次の状態を選ぶ
/// </summary>
public class EnemyAI
{
	enum eState
	{
		None,
		Idle,
		Move,
		Coming,
		Attack,
		Escape,
		ComeBack,
		Dead,
		Win,
		SadOut,
	}

	/// <summary>攻撃の間隔(秒)</summary>
	const float COOL_TIME_SEC = 3.0f;
	/// <summary>逃走攻撃を始めるまでの秒数</summary>
	const float ESCAPE_ATTACK_DELAY_SEC = 0.5f;
	/// <summary>待機ではなく移動を選ぶ確率(%)</summary>
	const int MOVE_PERCENT = 30;
	/// <summary>この回数攻撃するとボス以外は逃げる</summary>
	const int ESCAPE_ATTACK_COUNT = 20;

	public Action onIdle;
	public Action onMove;
	public Action onComing;
	public Action onAttack;
	/// <summary>逃走攻撃(必ず最初の攻撃を使う)</summary>
	public Action onForceAttack;
	public Action onEscape;
	public Action onComeback;
	public Action onDead;
	public Action onWin;
	public Action onSadOut;

	public Func<BattleEnemyData> RequestGetBattleEnemyData;
	public Func<BattlePartyData> RequestGetBattlePartyData;
	public Func<int> RequestGetEnemyHP;
	public Func<int> RequestGetPartyHP;

	eState m_state = eState.None;
	bool m_is_running;
	/// <summary>
	/// The cooldown starts full, so at speed 1 the first attack can come only after 3 s of Idle or
	/// Move.
	/// </summary>
	float m_cool_time_sec = COOL_TIME_SEC;
	int m_attack_count;

	/// <summary>逃走攻撃の終わりに呼ぶ(falseの間は逃走継続で待機する)</summary>
	Func<bool> m_on_escape_attack_end;
	/// <summary>
	/// An escape attack is pending while m_on_escape_attack_end is non-null; this flag tells
	/// whether its delay has passed and onForceAttack has fired.
	/// </summary>
	bool m_escape_attack_started;
	float m_escape_attack_wait_sec;

	/// <summary>
	/// 行動を始める(クールタイムが進み、攻撃するようになる)
	/// </summary>
	public void StartAI()
	{
		m_is_running = true;
	}

	/// <summary>
	/// 行動を止める(以後アニメーションが終わると待機する)
	/// </summary>
	public void StopAI()
	{
		m_is_running = false;
	}

	/// <summary>
	/// 次の攻撃までの時間を最初に戻す
	/// </summary>
	public void ResetCoolTime()
	{
		m_cool_time_sec = COOL_TIME_SEC;
	}

	public void Update()
	{
		float delta_sec = Time.deltaTime;

		// This runs before the m_is_running check, so an escape attack fires even while the AI is
		// stopped.
		Update_EscapeAttack(delta_sec);

		if (!m_is_running)
		{
			return;
		}

		switch (m_state)
		{
			case eState.Idle:
			case eState.Move:
				// Worked example: a changeTimeScalePercent of 5000 gives a speed of 1.5, so the 3
				// s cooldown ends after 2 s. The cooldown drains only in Idle and Move, so time
				// spent in the attack animation does not count.
				m_cool_time_sec -= delta_sec * GetSpeed();
				if (m_cool_time_sec <= 0f)
				{
					ChangeState();
				}
				break;
			case eState.None:
			case eState.Win:
				// 復活などで再開したときは次の行動へ
				if (!IsPartyDead())
				{
					ChangeState();
				}
				break;
		}
	}

	/// <summary>
	/// 次の状態を選ぶ(アニメーションの終わりに呼ばれる)
	/// </summary>
	public void ChangeState()
	{
		// While an escape attack is pending, animation ends before it starts are ignored. After it
		// starts, the callback decides: false keeps the enemy idle and asks again at the next
		// animation end, and true clears it so normal selection resumes.
		if (m_on_escape_attack_end != null)
		{
			if (!m_escape_attack_started)
			{
				return;
			}
			if (!m_on_escape_attack_end())
			{
				SetState(eState.Idle);
				return;
			}
			m_on_escape_attack_end = null;
		}

		switch (m_state)
		{
			case eState.Dead:
			case eState.Escape:
				return;
			case eState.SadOut:
				// Clearing m_is_running before Escape stops Update from draining the cooldown or
				// restarting the AI.
				m_is_running = false;
				SetState(eState.Escape);
				return;
			case eState.Win:
				// Win moves on only when the AI is running and the party has HP again.
				if (!m_is_running || IsPartyDead())
				{
					return;
				}
				break;
		}

		SelectNextState();
	}

	/// <summary>
	/// 敵のHPが0になった
	/// </summary>
	public void RequestDead()
	{
		// Dead and Escape are final. Clearing the pending escape attack keeps ChangeState from
		// holding a dead enemy in Idle.
		if (m_state == eState.Dead || m_state == eState.Escape)
		{
			return;
		}
		m_on_escape_attack_end = null;
		SetState(eState.Dead);
	}

	/// <summary>
	/// 味方のHPが0になった
	/// </summary>
	public void RequestWin()
	{
		// The guard includes Win, so onWin is not fired twice in a row.
		if (m_state == eState.Dead || m_state == eState.Escape || m_state == eState.Win)
		{
			return;
		}
		SetState(eState.Win);
	}

	/// <summary>
	/// 戦闘の始めに登場する
	/// </summary>
	public void RequestComing()
	{
		// The attack count that leads to sad-out starts again from 0 with each entrance; the
		// cooldown is not reset here.
		m_attack_count = 0;
		m_on_escape_attack_end = null;
		SetState(eState.Coming);
	}

	/// <summary>
	/// (倒された敵が)戻ってくる
	/// </summary>
	public void RequestComeBack()
	{
		m_on_escape_attack_end = null;
		SetState(eState.ComeBack);
	}

	public void RequestIdle()
	{
		SetState(eState.Idle);
	}

	/// <summary>
	/// 逃げようとした味方に1回攻撃する(AIが止まっていても行う)
	/// </summary>
	/// <param name="_on_end">攻撃が終わったときに呼ぶ。falseを返す間は待機して次の終わりにまた呼ぶ</param>
	public void RequestEscapeAttack(Func<bool> _on_end)
	{
		// A second call before the first attack starts replaces the callback and restarts the 0.5
		// s delay.
		m_on_escape_attack_end = _on_end;
		m_escape_attack_started = false;
		m_escape_attack_wait_sec = ESCAPE_ATTACK_DELAY_SEC;
	}

	void Update_EscapeAttack(float _delta_sec)
	{
		if (m_on_escape_attack_end == null || m_escape_attack_started)
		{
			return;
		}

		m_escape_attack_wait_sec -= _delta_sec;
		if (m_escape_attack_wait_sec > 0f)
		{
			return;
		}

		m_escape_attack_started = true;
		// m_state is set directly instead of through SetState, so onForceAttack fires in place of
		// onAttack.
		m_state = eState.Attack;
		Invoke(onForceAttack);
	}

	void SelectNextState()
	{
		if (!m_is_running)
		{
			SetState(eState.Idle);
			return;
		}

		if (IsEnemyDead())
		{
			SetState(eState.Dead);
			return;
		}

		if (IsPartyDead())
		{
			SetState(eState.Win);
			return;
		}

		// Each attack adds 1 to the count, so after the 20th attack the next selection picks
		// SadOut instead; a boss never does.
		if (m_attack_count >= ESCAPE_ATTACK_COUNT && !IsBoss())
		{
			SetState(eState.SadOut);
			return;
		}

		// If the cooldown has time left, for example when an animation ends in the middle of it,
		// control falls through to a move or idle. Without party data, no attack is made.
		if (m_cool_time_sec <= 0f && RequestGetBattlePartyData != null && RequestGetBattlePartyData() != null)
		{
			m_attack_count++;
			ResetCoolTime();
			SetState(eState.Attack);
			return;
		}

		// Random.Range with int arguments excludes its maximum, giving 0–99, so values 0–29 (30%)
		// choose Move.
		SetState(UnityEngine.Random.Range(0, 100) < MOVE_PERCENT ? eState.Move : eState.Idle);
	}

	void SetState(eState _state)
	{
		m_state = _state;
		switch (_state)
		{
			case eState.Idle: Invoke(onIdle); break;
			case eState.Move: Invoke(onMove); break;
			case eState.Coming: Invoke(onComing); break;
			case eState.Attack: Invoke(onAttack); break;
			case eState.Escape: Invoke(onEscape); break;
			case eState.ComeBack: Invoke(onComeback); break;
			case eState.Dead: Invoke(onDead); break;
			case eState.Win: Invoke(onWin); break;
			case eState.SadOut: Invoke(onSadOut); break;
		}
	}

	static void Invoke(Action _action)
	{
		if (_action != null)
		{
			_action();
		}
	}

	/// <summary>
	/// 敵の速度バフ(タイムスケール)の倍率
	/// </summary>
	float GetSpeed()
	{
		BattleEnemyData enemy = RequestGetBattleEnemyData == null ? null : RequestGetBattleEnemyData();
		if (enemy == null || enemy.buffData == null)
		{
			return 1f;
		}
		// The percent is on a scale of 10000: for example, -2500 gives 0.75. A value of -10000 or
		// below clamps to 0 and stops the cooldown.
		return Mathf.Max(0f, (10000 + enemy.buffData.changeTimeScalePercent) / 10000f);
	}

	bool IsBoss()
	{
		BattleEnemyData enemy = RequestGetBattleEnemyData == null ? null : RequestGetBattleEnemyData();
		return enemy != null && enemy.EnemyData != null && enemy.EnemyData.isBoss;
	}

	bool IsEnemyDead()
	{
		// When no HP delegate is set, both sides count as alive.
		return RequestGetEnemyHP != null && RequestGetEnemyHP() <= 0;
	}

	bool IsPartyDead()
	{
		return RequestGetPartyHP != null && RequestGetPartyHP() <= 0;
	}
}
