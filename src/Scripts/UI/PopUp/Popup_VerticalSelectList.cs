/*
 * Builds one button per label passed in and reports the chosen index through a callback. Load
 * takes the labels (null becomes empty), the selection callback and a close-start callback, then
 * clones the hidden template button under the parent. Selecting does not close the popup. When
 * closing begins, the selection callback is dropped, and the close-start callback runs once and is
 * cleared.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 縦方向にスクロール可能なボタンリストを表示して選択させる
/// </summary>
public class Popup_VerticalSelectList : PopupBase
{
	#region CallbackVariables

	// ポップアップがクローズした時の処理ではない。間違わないように。
	// hideの場合はOnPopupCloseEndで処理すること
	private System.Action<int> m_onSelect;
	private System.Action m_onCloseStart;

	#endregion
	
	#region Serialize
	[SerializeField] private TextButton m_original = null;
	[SerializeField] private Transform m_buttonParent = null;
	#endregion

	#region Variables
	private readonly List<TextButton> m_buttons = new List<TextButton>();
	#endregion

	#region UnityFunction

	/// <summary>
	/// データをロードしつつオープンする
	/// </summary>
	public override IEnumerator Load(params object[] _param)
	{
		var buttonSelections = _param.GetDataFromObjectArray<IEnumerable<string>>(0) ?? new string[0];
		m_onSelect = _param.GetDataFromObjectArray<System.Action<int>>(1);
		m_onCloseStart = _param.GetDataFromObjectArray<System.Action>(2);
		var buttonSelectionArray = buttonSelections.ToArray();
		CreateButtons(buttonSelectionArray);
		return base.Load(_param);
	}

	#endregion

	#region Method

	/// <summary>
	/// 選択ボタンを作る
	/// </summary>
	private void CreateButtons(string[] _buttonSelections)
	{
		// Without a template or a parent no buttons are made, but the popup still opens.
		if (!m_original)
			return;
		if (!m_buttonParent)
			return;
		m_original.gameObject.SetActive(false);
		for (int i = 0, max = _buttonSelections.Length; i < max; i++)
		{
			// Copying i gives each lambda its own index; e.g. the third button reports 2.
			int index = i;
			var tempButton = Instantiate(m_original, m_buttonParent);
			tempButton.Init(() => OnSelect(index), _buttonSelections[index]);
			tempButton.gameObject.SetActive(true);
			m_buttons.Add(tempButton);
		}
	}

	#endregion

	#region CallbackMethod

	/// <summary>
	/// 選択された時
	/// </summary>
	private void OnSelect(int _index)
	{
		m_onSelect.Execute_Action(_index);
	}

	/// <summary>
	/// 閉じ始めの時
	/// </summary>
	public override void OnPopupCloseBegin()
	{
		// Cleared first, so button presses after closing has begun report nothing.
		m_onSelect = null;
		m_onCloseStart.Execute_Action();
		m_onCloseStart = null;
		base.OnPopupCloseBegin();
	}

	/// <summary>
	/// 閉じるを押されたときの処理
	/// </summary>
	public void OnPressClose()
	{
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
		PopupManager.Instance.Close(this);
	}

	#endregion
}
