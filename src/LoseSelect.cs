/*
 * Revival plan picker shown after a defeat. Ready arms it, and each plan button or cancel calls
 * Select. Select plays a confirm sound and opens the shortage dialog for a plan the user cannot
 * afford; otherwise it disarms the picker and passes the plan to onPress as an int. While the
 * picker is armed, the back button acts as cancel.
 */
using System;
using UnityEngine;

public class LoseSelect : BackButtonBaseComponent
{
	public bool isEnable
	{
		get
		{
			return false;
		}
	}

	public Action<int> onPress;

	[SerializeField] private CustomUButton m_planAButton;

	[SerializeField] private CustomUButton m_planBButton;

	[SerializeField] private CustomUButton m_planCButton;

	private bool m_is_enable;

	private GameClass.eRevivalPlan m_result;

	public GameClass.eRevivalPlan Result
	{
		get
		{
			return this.m_result;
		}
	}

	public void Ready()
	{
		this.m_result = GameClass.eRevivalPlan.None;
		this.m_is_enable = true;
	}

	public void Stop()
	{
		this.m_is_enable = false;
	}

	public void OnPressCancel()
	{
		if (!this.m_is_enable)
		{
			return;
		}
		this.Select(GameClass.eRevivalPlan.None);
	}

	public void OnPressPlan01()
	{
		if (!this.m_is_enable)
		{
			return;
		}
		this.Select(GameClass.eRevivalPlan.A);
	}

	public void OnPressPlan02()
	{
		if (!this.m_is_enable)
		{
			return;
		}
		this.Select(GameClass.eRevivalPlan.B);
	}

	public void OnPressPlan03()
	{
		if (!this.m_is_enable)
		{
			return;
		}
		this.Select(GameClass.eRevivalPlan.C);
	}

	private void Select(GameClass.eRevivalPlan _plan)
	{
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
		// Cancel goes through the same cost check, using the None plan.
		if (DB.GetReviveGoldEggCount(_plan) > DB.mUser.gold_egg_sum)
		{
			// Returning while still armed lets the user pick another plan.
			NotEnoughGoldEggOpenner.Open(null);
			return;
		}
		// Disarming before notifying means a second tap cannot report a plan twice.
		this.m_is_enable = false;
		NullCheckUtil.Execute_Action(this.onPress, (int)_plan);
	}

	private void OnEnable()
	{
		base.AddBackButton(false);
	}

	private void OnDisable()
	{
		base.RemoveBackButton();
	}

	protected override bool OnPushBackButton()
	{
		if (!this.m_is_enable)
		{
			return false;
		}
		this.OnPressCancel();
		return false;
	}
}
