/*
 * Pairs a button, whose clicks are forwarded to OnPress, with an image whose colour shows IsOn:
 * the enable colour when on, the disable colour when off. Setting IsOn recolours at once, and
 * Start applies the starting state and replaces any click listeners with this forwarder. A click
 * does not flip IsOn itself; the OnPress handler has to set it.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

/// <summary>
/// オン/オフ切り替えるボタン
/// </summary>
public class ToggleButton : MonoBehaviour
{
	[SerializeField]
	CustomUButton m_button;

	[SerializeField]
	Image m_toggleImage;

	bool m_isOn;
	public bool IsOn
	{
		get
		{
			return m_isOn;
		}
		set
		{
			m_isOn = value;
			UpdateSpriteEnable(m_isOn);
		}
	}

	[SerializeField]
	private Color m_enableColor = Color.white;
	[SerializeField]
	private Color m_disableColor = Color.clear;

	public Action OnPress { get; set; }

	public bool interactable
	{
		get
		{
			if (m_button == null)
			{
				return false;
			}
			return m_button.interactable;
		}
		set
		{
			if (m_button == null)
			{
				return;
			}
			m_button.interactable = value;
		}
	}

	// Use this for initialization
	void Start()
	{
		if (m_button)
		{
			m_button.onClick.RemoveAllListeners();
			m_button.onClick.AddListener(OnPressButton);
		}

		UpdateSpriteEnable(IsOn);
	}

	private void OnDestroy()
	{
		if (m_button)
		{
			m_button.onClick.RemoveAllListeners();
		}
	}

	#region 内部処理

	private void OnPressButton()
	{
		NullCheckUtil.Execute_Action(OnPress);
	}

	private void UpdateSpriteEnable(bool _isOn)
	{
		if (!m_toggleImage)
		{
			return;
		}
		m_toggleImage.color = _isOn ? m_enableColor : m_disableColor;
	}

	#endregion
}
