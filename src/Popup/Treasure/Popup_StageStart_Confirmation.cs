/*
 * Asks the player to confirm starting a stage and reports the choice through the callbacks in
 * InputData. Load rebinds the OK, cancel and close buttons and fills the title and body from the
 * Popup_StageStart_Confirmation window text. For non-town stages, it also waits for the stage's
 * unit icons to be set up. The close and back buttons both follow the cancel path. When the
 * matching callback is missing, the popup closes itself; otherwise the callback handles what
 * follows. OnPopupCloseBegin drops the input and all button listeners, so no choice fires once
 * closing has begun.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Popup_StageStart_Confirmation : PopupBase
{
	public class InputData
	{
		public Action onSelectOk;

		public Action onSelectCancel;

		public int stageId;
	}

	[SerializeField]
	private CustomUButton m_okButton;

	[SerializeField]
	private CustomUButton m_cancelButton;

	[SerializeField]
	private CustomUButton m_closeButton;

	[SerializeField]
	private StageUnitIconList m_stageUnitIconList;

	[SerializeField]
	private TextMeshProUGUI m_title;

	[SerializeField]
	private TextMeshProUGUI m_content;

	private InputData m_data;

	/// <summary>
	/// Returns null when no input was given or once closing has begun.
	/// </summary>
	private Action onSelectOk
	{
		get
		{
			if (m_data == null)
			{
				return null;
			}
			return m_data.onSelectOk;
		}
		set
		{
			m_data.onSelectOk = value;
		}
	}

	private Action onSelectCancel
	{
		get
		{
			if (m_data == null)
			{
				return null;
			}
			return m_data.onSelectCancel;
		}
		set
		{
			if (m_data != null)
			{
				m_data.onSelectCancel = value;
			}
		}
	}

	public override IEnumerator Load(params object[] _param)
	{
		m_data = NullCheckUtil.GetDataFromObjectArray<InputData>(_param, 0);
		// Listeners are cleared before adding, so loading the same instance again does not attach
		// a handler twice.
		if ((bool)m_okButton)
		{
			m_okButton.onClick.RemoveAllListeners();
			m_okButton.onClick.AddListener(OnPressOk);
		}
		if ((bool)m_cancelButton)
		{
			m_cancelButton.onClick.RemoveAllListeners();
			m_cancelButton.onClick.AddListener(OnPressCancel);
		}
		if ((bool)m_closeButton)
		{
			m_closeButton.onClick.RemoveAllListeners();
			m_closeButton.onClick.AddListener(OnPressClose);
		}
		s_window_text.Record windowText = StaticTextLoader.GetWindowText("Popup_StageStart_Confirmation");
		if ((bool)m_title)
		{
			m_title.text = windowText.title;
		}
		if ((bool)m_content)
		{
			m_content.text = windowText.content;
		}
		// Without input data, no stage is looked up and the icon list is left as it is.
		if (m_data != null)
		{
			s_stage_text.Record stage_text_row = StaticTextLoader.GetStageText(m_data.stageId);
			bool isTown = StaticTextLoader.IsTownStage(stage_text_row);
			GameObjectUtil.SetActiveWhenNeeded(m_stageUnitIconList.iconParent.gameObject, !isTown);
			if (!isTown)
			{
				yield return m_stageUnitIconList.StartSetupIcons(m_data.stageId, this, isTown);
			}
		}
		yield return base.Load(_param);
	}

	private void OnPressOk()
	{
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
		// With no callback, nothing else would close the popup, so it closes here.
		if (onSelectOk == null)
		{
			PopupManager.Instance.Close(this);
		}
		NullCheckUtil.Execute_Action(onSelectOk);
	}

	private void OnPressCancel()
	{
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
		if (onSelectCancel == null)
		{
			PopupManager.Instance.Close(this);
		}
		NullCheckUtil.Execute_Action(onSelectCancel);
	}

	private void OnPressClose()
	{
		OnPressCancel();
	}

	public override void OnPopupCloseBegin()
	{
		m_data = null;
		if ((bool)m_okButton)
		{
			m_okButton.onClick.RemoveAllListeners();
		}
		if ((bool)m_cancelButton)
		{
			m_cancelButton.onClick.RemoveAllListeners();
		}
		if ((bool)m_closeButton)
		{
			m_closeButton.onClick.RemoveAllListeners();
		}
		base.OnPopupCloseBegin();
	}

	protected override bool OnPushBackButton()
	{
		// Returns false on both paths; when a common press is not allowed, the cancel path is
		// skipped.
		if (!ConditionForButtonPressUtil.CanCommonPress(base.transform))
		{
			return false;
		}
		OnPressCancel();
		return false;
	}
}
