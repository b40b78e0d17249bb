/*
 * Pools damage-number effects, with one pool for normal hits and one for critical hits, each
 * cloned from a template set in the inspector. Start hides both templates. CauseEff reuses the
 * first inactive instance in the matching pool, or clones the template under m_effParent. It then
 * places the effect near the hit and starts it with the damage value.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 攻撃ヒットエフェクト管理.
/// </summary>
public class PartyAttackHitEffManager
	: MonoBehaviour {
	[SerializeField]
	private Transform			m_effParent;

	[SerializeField]
	private PartyAttackDamageEff	m_originalDamageValueEff;

	[SerializeField]
	private PartyAttackDamageEff	m_originalCriticalDamageValueEff;

	private List<PartyAttackDamageEff>	mDamageValueEffects	= new List<PartyAttackDamageEff>();
	private List<PartyAttackDamageEff>	mDamageCriticalValueEffects	= new List<PartyAttackDamageEff>();

	//--------------------------------------------
	
	private void Start() {
		// Hides the templates, which serve as sources for the clones.
		if ( m_originalDamageValueEff ) {
			m_originalDamageValueEff.gameObject.SetActive( false );
		}
		if ( m_originalCriticalDamageValueEff ) {
			m_originalCriticalDamageValueEff.gameObject.SetActive( false );
		}
	}

	//--------------------------------------------

	/// <summary>
	/// 再生.
	/// </summary>
	/// <param name="_data">ダメージデータ</param>
	public void CauseEff( DamageData _data, Vector3 _pos ) {
		int		damage		= _data.point;

		//----------------------------------

		if ( _data.isCritical ) {
			/** クリティカル用. */
			PartyAttackDamageEff	valueEff	= mDamageCriticalValueEffects.FirstOrDefault( _eff => !_eff.gameObject.activeSelf );
			// With no free instance the pool grows by one clone; if no template is assigned, the
			// hit shows no number.
			if ( valueEff == null ) {
				if ( !m_originalCriticalDamageValueEff ) {
					return;
				}
				valueEff = Instantiate<PartyAttackDamageEff>( m_originalCriticalDamageValueEff, m_effParent );
				mDamageCriticalValueEffects.Add( valueEff );
			}

			/** 座標. */
			valueEff.transform.position
				= new Vector3(
					_pos.x + Random.Range( -0.5f, 0.5f ),
					_pos.y + 0.2f,
					this.transform.position.z );

			/** 再生. */
			valueEff.StartEff( damage );
		} else {
			/** 通常用. */
			PartyAttackDamageEff	valueEff	= mDamageValueEffects.FirstOrDefault( _eff => !_eff.gameObject.activeSelf );
			if ( valueEff == null ) {
				if ( !m_originalDamageValueEff ) {
					return;
				}
				valueEff = Instantiate<PartyAttackDamageEff>( m_originalDamageValueEff, m_effParent );
				mDamageValueEffects.Add( valueEff );
			}

			/** 座標. */
			valueEff.transform.position
				= new Vector3(
					_pos.x + Random.Range( -0.5f, 0.5f ),
					_pos.y + 0.2f,
					this.transform.position.z );

			/** 再生. */
			valueEff.StartEff( damage );
		}
	}
}
