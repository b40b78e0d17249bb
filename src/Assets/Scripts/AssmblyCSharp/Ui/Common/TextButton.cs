/*
 * A button with a text label. Init stores the press action and sets the label. OnPress plays the
 * general OK sound and then invokes the stored action. Interactable goes through the wrapped
 * button and reads false when none is assigned. OnDestroy drops the stored action.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using TMPro;

public class TextButton : MonoBehaviour
{
    System.Action m_onPress;

    [SerializeField]
    TextMeshProUGUI m_text;

    [SerializeField]
    CustomUButton m_button;

    public bool Interactable
    {
        get
        {
            if (!m_button)
            {
                return false;
            }
            return m_button.interactable;
        }
        set
        {
            if (!m_button)
            {
                return;
            }
            m_button.interactable = value;
        }
    }

    /// <summary>
    /// 初期パラメータをセットする。
    /// </summary>
    public void Init(System.Action _onPress, string _text)
    {
        m_onPress = _onPress;
        m_text.text = _text;
    }

    /// <summary>
    /// 押した時に呼ぶ
    /// </summary>
    public void OnPress()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        NullCheckUtil.Execute_Action(m_onPress);
    }

	private void OnDestroy()
	{
        m_onPress = null;
	}

}
