/*
 * Plays the single animation state named by stateName and runs onEnd when it ends, before the base
 * end handling.
 */
using System;

/// <summary>
/// ユニットに埋め込まれているアニメーションエフェクト
/// </summary>
public class BattleSkillOnUnitAnimationEff : AnimationEff
{
	public Action	onEnd;

	// ステートの名前
	public string stateName;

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
}
