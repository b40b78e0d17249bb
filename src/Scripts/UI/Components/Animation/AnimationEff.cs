/*
 * Plays one Animator state chosen by an integer key and hides the object when it finishes. Open
 * activates the GameObject and hands the state name, taken from getStateNames at that key, to an
 * AnimatorPlayer with OnAnimationEnd as its callback. Update ticks that player only while
 * m_is_enable is set, and the callback's Close clears the flag and deactivates the object.
 */
using UnityEngine;
using String = System.String;

/// <summary>
/// アニメーションを再生するスクリプト
/// アニメが終わったら自動でdisable
/// </summary>
public class AnimationEff : MonoBehaviour
{
	[SerializeField] 
	private Animator m_animator = null;

	/// <summary>
	/// The key passed to Open selects an entry of this array through GetDataFromList, unless a
	/// subclass overrides getStateNames.
	/// </summary>
	private string[] DEFAULT_STATE_NAMES = new string[]{
		"Btl_Shield_Idle",
		"Btl_Shield_Break",
		"Btl_Shield_Guard"
	};

	private AnimatorPlayer m_animator_player = new AnimatorPlayer();

	/// <summary> 利用するアニメのステート名リストを返す </summary>
	protected virtual string[] getStateNames()
	{
		return DEFAULT_STATE_NAMES;
	}

	protected int m_current_key;

	protected bool m_is_enable;
	public bool isEnable { get { return m_is_enable; } }

	public virtual void Open(int _key)
	{
		StartAnimation(_key);
	}

	/// <summary> アニメーション開始 </summary>
	protected void StartAnimation(int _key)
	{
		// 表示する
		gameObject.SetActive(true);

		m_is_enable = true;
		m_current_key = _key;

		/// アニメの再生
		m_animator_player.Play(new AnimatorPlayer.PlayInfo()
		{
			animator = m_animator,
			normalize_call_point = 1.0f,
			state_name = getStateNames().GetDataFromList(m_current_key),
			call_back = OnAnimationEnd
		});
	}

	public virtual void Close()
	{
		m_is_enable = false;
		gameObject.SetActive(false);
	}

	protected virtual void OnAnimationEnd()
	{
		Close();
	}

	protected virtual void Update()
	{
		if (!isEnable)
			return;

		m_animator_player.Update();
	}
}
