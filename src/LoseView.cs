/*
 * Drives the defeat screen through an Animator, an AnimatorPlayer and a small state machine. Open
 * shows the current gold eggs and plan prices and plays "Lose". Its callback moves to
 * Open_InputWait, where a left click or the back button plays "RetrySelect" and moves to
 * SelectWait. Close plays "Retry" and, when its callback fires, returns to None and calls
 * onClosed. Update refreshes the egg count every frame and ticks the player.
 */
using System;
using UnityEngine;

public class LoseView : LoseAnimationSound
{
	public Action onClosed;

	[SerializeField] private Animator m_animator;

	[SerializeField] private TMPro.TextMeshProUGUI m_goldEggCount;

	[SerializeField] private TMPro.TextMeshProUGUI m_planAGoldEggCount;

	[SerializeField] private TMPro.TextMeshProUGUI m_planBGoldEggCount;

	[SerializeField] private TMPro.TextMeshProUGUI m_planCGoldEggCount;

	private LoseView.eState m_state;

	private int m_goldEgg;

	private AnimatorPlayer m_animator_player = new AnimatorPlayer();

	public void Open()
	{
		base.AddBackButton(false);
		this.m_goldEgg = this.GetUserGoldEggCount();
		SoundManager.StopBgm(1f);
		this.m_state = LoseView.eState.Open;
		if (this.m_goldEggCount)
		{
			this.m_goldEggCount.text = this.m_goldEgg.ToString();
		}
		this.ChangePlanPrice();
		base.gameObject.SetActive(true);
		// Rebind resets the animator, so each open starts from its default state.
		this.m_animator.Rebind();
		m_animator_player.Play(new AnimatorPlayer.PlayInfo
		{
			animator = m_animator,
			layer = 0,
			state_name = "Lose",
			normalize_call_point = 1.2f,
			call_back = () => {
				// Input is accepted only after this callback, so a click during "Lose" is ignored.
				m_state = eState.Open_InputWait;
			}
		});
	}

	private void OpenSelector()
	{
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OPEN);
		// This play has no callback, so the screen stays in SelectWait until Close is called.
		m_animator_player.Play(new AnimatorPlayer.PlayInfo
		{
			animator = m_animator,
			layer = 0,
			state_name = "RetrySelect",
			normalize_call_point = 1.2f,
			call_back = null
		});
	}

	public void Close()
	{
		base.RemoveBackButton();
		SoundManager.StopBgm(0.5f);
		// Moving out of Open_InputWait stops further clicks from reopening the selector during
		// "Retry".
		this.m_state = LoseView.eState.Close;
		m_animator_player.Play(new AnimatorPlayer.PlayInfo
		{
			animator = m_animator,
			layer = 0,
			state_name = "Retry",
			normalize_call_point = 1.2f,
			call_back = () => {
				m_state = eState.None;
				NullCheckUtil.Execute_Action(onClosed);
			}
		});
	}

	private void Update()
	{
		this.UpdateUserGoldEgg();
		m_animator_player.Update();
		if (this.m_state == LoseView.eState.Open_InputWait)
		{
			this.Update_OpenWaintInput();
		}
	}

	private void Update_OpenWaintInput()
	{
		if (!Input.GetKeyDown(KeyCode.Mouse0))
		{
			return;
		}
		// The state changes before OpenSelector runs, so only the first click opens the selector.
		this.m_state = LoseView.eState.SelectWait;
		this.OpenSelector();
	}

	private void OnInputOpenWait()
	{
		if (this.m_state != LoseView.eState.Open_InputWait)
		{
			return;
		}
		this.m_state = LoseView.eState.SelectWait;
		this.OpenSelector();
	}

	private void UpdateUserGoldEgg()
	{
		int userGoldEggCount = this.GetUserGoldEggCount();
		// The label is rewritten only when the count differs from the last value shown.
		if (userGoldEggCount != this.m_goldEgg)
		{
			this.m_goldEgg = userGoldEggCount;
			if (this.m_goldEggCount)
			{
				this.m_goldEggCount.text = this.m_goldEgg.ToString();
			}
		}
	}

	private void ChangePlanPrice()
	{
		if (this.m_planAGoldEggCount)
		{
			this.m_planAGoldEggCount.text = DB.GetReviveGoldEggCount(GameClass.eRevivalPlan.A).ToString();
		}
		if (this.m_planBGoldEggCount)
		{
			this.m_planBGoldEggCount.text = DB.GetReviveGoldEggCount(GameClass.eRevivalPlan.B).ToString();
		}
		if (this.m_planCGoldEggCount)
		{
			this.m_planCGoldEggCount.text = DB.GetReviveGoldEggCount(GameClass.eRevivalPlan.C).ToString();
		}
	}

	private int GetUserGoldEggCount()
	{
		// With no user record, the count reads as 0 eggs.
		return (DB.mUser != null) ? DB.mUser.gold_egg_sum : 0;
	}

	private void OnDisable()
	{
		base.RemoveBackButton();
	}

	protected override bool OnPushBackButton()
	{
		if (this.m_state == LoseView.eState.Open_InputWait)
		{
			// The back button acts like a click only while waiting for input; in any other state
			// it does nothing.
			this.OnInputOpenWait();
			return false;
		}
		return false;
	}
	private enum eState
	{
		None,
		Open,
		Open_InputWait,
		SelectWait,
		Close
	}
}
