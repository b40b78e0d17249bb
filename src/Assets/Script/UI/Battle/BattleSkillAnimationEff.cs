/*
 * Plays a single named skill animation state and exposes it through the IPlayObject play and stop
 * interface. The AnimationCall methods forward the configured unit, enemy or window effect name to
 * the matching callback. onEnd fires when the animation ends, before the base end handling.
 */
using UnityEngine;
using System;

public class BattleSkillAnimationEff : AnimationEff, IPlayObject
{
	public Action	onEnd;
	public Action<string> onCallUnitEffect;
	public Action<string> onCallEnemyEffect;
	public Action<string> onCallWindowEffect;

	// ステートの名前
	public string stateName;
	public string unitEffectName;
	public string enemyEffectName;
	public string windowEffectName;

	protected override string[] getStateNames()
	{
		return new string[] { stateName };
	}
	public void Open()
	{
		base.Open( 0 );
	}

	protected override void OnAnimationEnd()
	{
		NullCheckUtil.Execute_Action( onEnd );
		base.OnAnimationEnd();
	}

	public void AnimationCall_UnitEffect()
	{
		NullCheckUtil.Execute_Action( onCallUnitEffect, unitEffectName );
	}

	public void AnimationCall_WindowEffect()
	{
		NullCheckUtil.Execute_Action( onCallWindowEffect, windowEffectName );
	}

	public void AnimationCall_EnemyEffect()
	{
		NullCheckUtil.Execute_Action( onCallEnemyEffect, enemyEffectName );
	}

	/// <summary>
	/// Aliases onEnd, so setting either one replaces the same delegate.
	/// </summary>
	public Action onEndPlayObject { get { return this.onEnd; } set { onEnd = value; } }

	public void Play()
	{
		// Unity's overloaded comparison treats a destroyed component as false here, so play and
		// stop on a destroyed effect do nothing.
		if(!this) {
			return;
		}
		if(!this.gameObject) {
			return;
		}
		Open();
	}
	public void Stop()
	{
		if(!this) {
			return;
		}
		if(!this.gameObject) {
			return;
		}
		Close();
	}

	public bool IsPlaying()
	{
		if(!this.gameObject) {
			return false;
		}
		return isEnable;
	}
	public GameObject GetGameObject()
	{
		if(!this.gameObject) {
			return null;
		}
		return this.gameObject;
	}
}
