/*
 * Plays a speech line as a one-shot animation and reports its end. Play sets the text, starts from
 * zero alpha and stores the callback, and Update advances the animator player only while fading.
 * The callback runs when the state ends, or from OnDisable if the object is disabled mid-fade.
 */
using UnityEngine;
using System;
using TMPro;

public class BattleSerif : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI m_serif;
	[SerializeField] private CanvasGroup m_alpha_pivot;
	[SerializeField] private Animator m_animator;

	private Action m_on_end;
	private bool m_is_fade;

	public bool isFading { get { return m_is_fade; } }

	private AnimatorPlayer m_animator_player = new AnimatorPlayer();

	public void Play( Action _on_end, string _serif = "だ～りぃ～" )
	{
		if( m_animator == null || m_serif == null ) {
			NullCheckUtil.Execute_Action( m_on_end );
			return;
		}
		m_serif.text = _serif;
		m_is_fade = true;

		if(m_alpha_pivot) {
			m_alpha_pivot.alpha = 0.0f;
		}

		m_on_end = _on_end;
		// Rebind resets the animator so a repeated line starts the state from the beginning.
		m_animator.Rebind();
		m_animator_player.Play(new AnimatorPlayer.PlayInfo()
		{
			animator = m_animator,
			normalize_call_point = 1.0f,
			state_name = "Serif",
			call_back = () =>
			{
				m_is_fade = false;
				NullCheckUtil.Execute_Action(m_on_end);
			}
		});
	}
	// Update is called once per frame
	void Update()
	{
		if(!m_is_fade) {
			return;
		}

		m_animator_player.Update();
	}

	void OnDisable()
	{
		if(!m_is_fade) {
			return;
		}

		m_is_fade = false;
		NullCheckUtil.Execute_Action(m_on_end);
	}
}
