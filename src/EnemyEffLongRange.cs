/*
 * Plays one Animator state from its start via PlayAnimation; Update then polls layer 0 and, once
 * that state's normalized time reaches 1, fires onAttack with an empty child name and then
 * onEndAnimation with the state name, a single time per play.
 */
using System;
using UnityEngine;

/// <summary>
/// 敵の遠距離攻撃の演出1つ(EnemyEffLongRangeManager がプールして再生する)
/// 再生したステートが一巡すると攻撃が当たり(onAttack)、終わる(onEndAnimation)
/// </summary>
public class EnemyEffLongRange : MonoBehaviour
{
	[SerializeField]
	private Animator m_animator;

	/// <summary>攻撃が当たるタイミング(演出のオブジェクト, 当たり判定の子の名前。空ならオブジェクト自身)</summary>
	public Action<GameObject, string> onAttack;
	/// <summary>攻撃円を出すタイミング(演出のオブジェクト, 攻撃円の設定文字列)</summary>
	public Action<GameObject, string> onCircle;
	/// <summary>再生が終わった(ステート名)</summary>
	public Action<string> onEndAnimation;

	private string m_playing_state;

	/// <summary>
	/// Falls back to the first Animator in the children, inactive ones included, and then to adding
	/// one, so callers never get null.
	/// </summary>
	public Animator GetAnimator()
	{
		if (m_animator == null)
		{
			m_animator = GetComponentInChildren<Animator>(true);
		}
		if (m_animator == null)
		{
			m_animator = gameObject.AddComponent<Animator>();
		}
		return m_animator;
	}

	/// <summary>
	/// 指定ステートを最初から再生する
	/// </summary>
	public void PlayAnimation(string _state_name)
	{
		m_playing_state = _state_name;
		GetAnimator().Play(_state_name, 0, 0f);
	}

	void Update()
	{
		if (string.IsNullOrEmpty(m_playing_state))
		{
			return;
		}

		var animator = GetAnimator();
		AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
		if (!info.IsName(m_playing_state))
		{
			// 表示し直しなどで最初の状態に戻っていたらかけ直す
			animator.Play(m_playing_state, 0, 0f);
			return;
		}
		if (info.normalizedTime < 1f)
		{
			return;
		}

		// Cleared before the callbacks run, so a PlayAnimation call made inside one of them is
		// kept and the finished state does not fire again.
		string state_name = m_playing_state;
		m_playing_state = null;

		if (onAttack != null)
		{
			onAttack(gameObject, string.Empty);
		}
		if (onEndAnimation != null)
		{
			onEndAnimation(state_name);
		}
	}
}
