/*
 * Shows an escape dialog. Open registers the back button, rewinds the animator, plays a sound and,
 * after half a second, plays the Open animation. Input is accepted only after that animation ends.
 * A click or the back button then plays Close, and when Close ends the back button is removed and
 * onEnd runs.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using System;

/// <summary>
/// 逃げるDialog view.
/// </summary>
public class ScoutCancelView : BackButtonBaseComponent
{
	private static readonly string CONTENT_TEMPLATE_NAME = "ScoutCancelView";
	/// <summary>
	/// 終了時コールバック
	/// </summary>
	public System.Action onEnd = null;
	[SerializeField]
	private TextMeshProUGUI m_contentText = null;

	private Animator animator
	{
		get
		{ 
			if(m_animator == null)
			{
				m_animator = GetComponentInChildren<Animator>();
			}
			return m_animator;
		}
	}


	private Animator m_animator = null;
	private bool m_wait_input = false;

	private AnimatorPlayer m_player = new AnimatorPlayer();



	public void Open()
	{
		if( animator == null ) { return; }

		AddBackButton( false );
		// Cleared here and set by OnOpend, so presses during the delay and during the open
		// animation are ignored.
		m_wait_input = false;

		animator.Rebind ();
		m_player.Clear ();

		CallSound();

		StartCoroutine( StartEff() );
	}

	private void CallSound()
	{	
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_SCOUT_ESCAPE);
	}
	private void OnOpend()
	{
		m_wait_input = true;
	}
	private void OnClosed()
	{
		RemoveBackButton();
		onEnd();
	}

	private void OnDestroy()
	{
	}


	void Update ()
	{
		m_player.Update ();

		if(!m_wait_input)
		{
			return;
		}

		if( Input.GetKeyDown( KeyCode.Mouse0 ) )
		{
			OnPress();
		}
	}
	private void OnPress()
	{
		if( !m_wait_input ) { return; }
		// Clearing the flag first means repeated clicks or back presses start Close only once.
		m_wait_input = false;

		m_player.Play( new AnimatorPlayer.PlayInfo()
		{
			animator = this.animator,
			state_name = "Close",
			normalize_call_point = 1.0f,
			call_back = this.OnClosed
		});
	}

	private IEnumerator StartEff()
	{
		yield return new WaitForSeconds( 0.5f );

		m_player.Play( new AnimatorPlayer.PlayInfo()
		{
			animator = this.animator,
			state_name = "Open",
			normalize_call_point = 1.0f,
			call_back = this.OnOpend
		});
	}

	public void SetEnemyName(string _enemyName)
	{
		if(!m_contentText){ return; }

		string template = StaticTextLoader.GetCommonText(CONTENT_TEMPLATE_NAME);
		// The common text loaded by name is used as a format string, with the enemy name as its
		// only argument.
		m_contentText.text = string.Format( template, _enemyName);
	}

	protected override bool OnPushBackButton()
	{
		OnPress();
		return false;
	}

	private void OnDisable()
	{
		RemoveBackButton();
	}
}
