/*
 * Gates player attacks with a cooldown timer counted in milliseconds. ChangeParty sets the
 * cooldown from the party's job and fills the timer. Update advances the timer by frame time
 * scaled by m_timer_scale and by the summed per-type delta scales. RequestAttack succeeds only
 * when the timer is full, and then empties it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameClass;
using UnityEngine;

/// <summary>
/// プレイヤーの攻撃モデル.
/// </summary>
public class PlayerAttackModel {
	/// <summary>
	/// 遅密度の種類.
	/// </summary>
	public enum eDeltaScaleType {
		Job,
		Buff,
	}

	/// <summary>
	/// パーティデータ取得.
	/// </summary>
	public System.Func<BattlePartyData>	callback_get_party_data;

	// ----------------
	// Field
	// ----------------
	/** 最大攻撃間隔. */
	private int		m_max_cool_ms;

	/** 現在の攻撃間隔. */
	private int		m_now_ms;

	/** 遅密度適用前の基本クールタイム. */
	private int		BASE_COOL_MS					= 450;

	/** ジョブごとのクールタイム係数. */
	private float[]	COOLTIME_COEFFICIENT	= new float[] {
		1.0f,
		1.2f,
		0.9f,
		1.6f,
		1.1f,
		1.1f,
	};

	/** 遅密度をかける. */
	private float	m_timer_scale	= 1.0f;

	/** 遅密度をかけるもの. */
	private Dictionary<eDeltaScaleType, float>	m_deltaTimerScale
		= new Dictionary<eDeltaScaleType, float>();

	/// <summary>
	/// 遅密度総所.
	/// </summary>
	public float sumDeltaScale {
		get {
			// Adds the stored value for each enum type, Job and Buff.
			float sum = 0.0f;
			foreach ( eDeltaScaleType type in Enum.GetValues( typeof( eDeltaScaleType ) ) ) {
				sum += m_deltaTimerScale.GetDataFromDictionary( type );
			}

			return sum;
		}
	}

	// ----------------
	// Public Method
	// ----------------
	/// <summary>
	/// パーティが変わった時の処理.
	/// </summary>
	public void ChangeParty() {
		BattlePartyData	partyData	= null;
		callback_get_party_data.Execute_Func( out partyData );
		if ( partyData == null ) {
			m_max_cool_ms = BASE_COOL_MS;
		} else {
			// A higher coefficient gives a shorter cooldown: 1.6 gives 450 / 1.6 = 281.25,
			// truncated to 281 ms.
			m_max_cool_ms = (int)( BASE_COOL_MS / GetCoefficient( partyData.jobType ) );
		}
		// Starting full makes an attack available straight after a party change.
		m_now_ms = m_max_cool_ms;

		SetTimerScale( 1.0f );
		ClearDeltaTimerScales();
	}

	/// <summary>
	/// 攻撃要求.
	/// </summary>
	/// <returns>要求の受理</returns>
	public bool RequestAttack() {
		// A timer below the cooldown rejects the attack; an accepted attack restarts the count
		// from 0.
		if ( m_max_cool_ms > m_now_ms ) {
			return false;
		}

		m_now_ms = 0;

		return true;
	}

	/// <summary>
	/// TimeScaleを変更する.
	/// </summary>
	/// <param name="_timer_scale">Timer scale.</param>
	public void SetTimerScale( float _timer_scale ) {
		m_timer_scale = _timer_scale;
	}

	/// <summary>
	/// 遅密度加算.
	/// </summary>
	public void SetDeltaTimerScale( eDeltaScaleType _type, float _delta_scale ) {
		// Keyed by type, so each type holds a single value.
		m_deltaTimerScale.AddOrUpdateDictionary( _type, _delta_scale );
	}

	/// <summary>
	/// 加算される遅密度をクリアする.
	/// </summary>
	public void ClearDeltaTimerScales() {
		m_deltaTimerScale.Clear();
	}

	/// <summary>
	/// Update.
	/// </summary>
	public void Update() {
		// The int cast drops the fraction every frame, so a 16.7 ms step adds 16.
		m_now_ms = (int)Mathf.Clamp( m_now_ms + GetScaledDeltaTime(), 0, m_max_cool_ms );
	}

	// ----------------
	// Private Method
	// ----------------
	/// <summary>
	/// 遅密度を反映したdeltaTime時間を取得する.
	/// </summary>
	/// <returns>遅密度を反映したdeltaTime時間</returns>
	private float GetScaledDeltaTime() {
		// Gives this frame's milliseconds: 16 ms of deltaTime with scale 1 and a delta sum of 0.5
		// gives 24. Negative results are clamped to 0, so the timer never runs back.
		float sec	= Time.deltaTime * 1000.0f * m_timer_scale * ( 1.0f + sumDeltaScale );
		return Mathf.Max( sec, 0 );
	}

	/// <summary>
	/// ジョブごとの係数を取得する.
	/// </summary>
	private float GetCoefficient( eJobType _job_type ) {
		float coefficient	= 0f;

		coefficient			= COOLTIME_COEFFICIENT.GetDataFromList( (int)_job_type );
		// A non-positive coefficient falls back to 1, which keeps the division in ChangeParty from
		// dividing by zero.
		if ( coefficient <= 0 ) {
			return 1.0f;
		}

		return coefficient;
	}
}
