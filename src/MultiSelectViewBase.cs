/*
 * Base class for views that let the user pick one key of type T from buttons the subclass supplies
 * through ButtonData. Init wires each button to OnPress with its key, and StartSelect clears
 * Result and enables the buttons. The first accepted press disables them, records the key and
 * calls onPress.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class MultiSelectViewBase<T> : BackButtonBaseComponent
{
	[Serializable]
	public class MultiSelectData
	{
		public T key;
		public CustomUButton button;
	}

	public Action<T> onPress;

	protected abstract List<MultiSelectData> ButtonData { get; }

	private bool m_isEnable;

	public bool IsEnable
	{
		get
		{
			return this.m_isEnable;
		}

		set
		{
			this.m_isEnable = value;
			ApplyButtonEnable();
		}
	}

	protected virtual void OnEnable()
	{
		// Re-applies the interactable state so the buttons match m_isEnable whenever the object
		// becomes active.
		this.ApplyButtonEnable();
	}
	
	private T m_result = default(T);

	public T Result
	{
		get
		{
			return this.m_result;
		}
	}

	public virtual void Init()
	{
		this.InitButton();
	}

	public void StartSelect()
	{
		this.m_result = default(T);
		this.IsEnable = true;
	}

	public void StopSelect()
	{
		this.IsEnable = false;
	}

	protected virtual void OnPress(T _select)
	{
		// After one accepted press, further presses are ignored until StartSelect runs again.
		if (!this.IsEnable)
		{
			return;
		}
		this.IsEnable = false;
		this.m_result = _select;
		NullCheckUtil.Execute_Action(this.onPress, _select);
	}

	private void InitButton()
	{
		foreach (MultiSelectData data in this.ButtonData)
		{
			if (!data.button)
			{ continue; }
			// Removing listeners first keeps repeated Init calls from stacking handlers.
			data.button.onClick.RemoveAllListeners();
			// Copied for each button, so each listener reports its own key.
			T key = data.key;
			data.button.onClick.AddListener(() => { this.OnPress(key); });
		}
	}

	/// <summary>
	/// ボタンが有効であるかを反映する
	/// </summary>
	private void ApplyButtonEnable()
	{
		foreach (MultiSelectData data in this.ButtonData)
		{
			if(null == data)
			{ continue; }
			if (!data.button)
			{ continue; }
			if (data.button.interactable != this.m_isEnable)
			{
				data.button.interactable = this.m_isEnable;
			}
		}
	}

	protected virtual void OnDestroy()
	{
		this.onPress = null;
	}
}
