/*
 * Defeat tip panel. Open fills in a title and a tip chosen at random from static text, shows the
 * panel and registers the back button. A close request, from the button or the back key, is
 * accepted only after 0.3 seconds have passed since Open and only once per Open; onEnd is then
 * called.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;

public class LoseTips : BackButtonBaseComponent
{
	static string[] TIPS_DATA_KEY = new string[]
	{
			"LoseTip"
	};

	static string[] TIPS_TITLE_DATA_KEY = new string[]
	{
			"LoseTipTitle"
	};

	public Action onEnd;

	[SerializeField] private TextMeshProUGUI m_titleText;

	[SerializeField] private TextMeshProUGUI m_contentText;

	private float m_wait_time;

	/// <summary>
	/// Minimum time in seconds the panel must be open before OnPressClose accepts a close.
	/// </summary>
	private float m_max_wait_time = 0.3f;

	private bool is_finished;

	public void Open()
	{
		this.is_finished = false;
		this.m_wait_time = 0f;
		this.SetText();
		this.SetTitle();
		base.gameObject.SetActive(true);
		base.AddBackButton(false);
	}

	public void Close()
	{
		base.gameObject.SetActive(false);
		base.RemoveBackButton();
	}

	public void OnPressClose()
	{
		if (this.m_wait_time < this.m_max_wait_time)
		{
			return;
		}
		if (this.is_finished)
		{
			return;
		}
		this.is_finished = true;
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
		NullCheckUtil.Execute_Action(this.onEnd);
	}

	private void Update()
	{
		// Clamping stops the timer at m_max_wait_time, so the value never grows past 0.3.
		this.m_wait_time = Mathf.Clamp(this.m_wait_time + Time.deltaTime, 0f, this.m_max_wait_time);
	}

	private void SetText()
	{
		if (!this.m_contentText)
		{
			return;
		}
		var branch = StaticTextLoader.GetBranch(TIPS_DATA_KEY);
		// A node with its own value is a single tip and is used directly; otherwise one of its
		// children is chosen.
		if (branch.value != null)
		{
			this.m_contentText.text = ((branch.value.content == null) ? string.Empty : branch.value.content);
			return;
		}
		if (NullCheckUtil.IsNullOrEmpty_Collection(branch.branches))
		{
			this.m_contentText.text = string.Empty;
			return;
		}
		int branchCount = branch.branches.Count;
		// The integer overload of Random.Range excludes the upper bound, so with 3 children the
		// index is 0, 1 or 2.
		int index = UnityEngine.Random.Range(0, branchCount);
		string key = branch.branches.Keys.ElementAt(index);
		var record = branch.branches[key].value;
		// A child with no value leaves the text as it was.
		if (record != null)
		{
			this.m_contentText.text = ((record.content == null) ? string.Empty : record.content);
		}
	}

	private void SetTitle()
	{
		if (!this.m_titleText)
		{
			return;
		}
		this.m_titleText.text = StaticTextLoader.GetBranchText(TIPS_TITLE_DATA_KEY);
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
		this.OnPressClose();
		return false;
	}
}
