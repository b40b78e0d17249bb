/*
 * Uses a slider as an on/off switch: a button click calls OnClick to flip the state, the slider
 * holds 0 or 1, and each set of value reports the new bool through the event.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class SliderToggleButton : MonoBehaviour
{
    [SerializeField]
    private CustomUButton m_button;

    [SerializeField]
    private Slider m_slider;

    [Serializable]
    public class OnChangeValueEvent : UnityEngine.Events.UnityEvent<bool> { }

    [FormerlySerializedAs("onChangeValue")]
    [SerializeField]
    private OnChangeValueEvent m_onChangeValue = new OnChangeValueEvent();

    #region accessor
    public bool value {
        get {
            if (!m_slider) {
                return false;
            }

            // Values above 0.5 read as on, so exactly 0.5 reads as off.
            return (m_slider.value > 0.5f);
        }
        set {
            if (!m_slider) {
                return;
            }

            // The event fires on every set, even when the state is unchanged.
            m_slider.value = value ? 1f : 0f;
            if (m_onChangeValue != null) {
                m_onChangeValue.Invoke(value);
            }
        }
    }

    public OnChangeValueEvent OnChangeValue {
        get {
            return m_onChangeValue;
        }
        set {
            m_onChangeValue = value;
        }
    }
    #endregion //accessor

    #region public method
    public void OnClick()
    {
        this.value = !this.value;
    }
    #endregion //public method

    #region unity event
    void Awake()
    {
        if (m_button) {
            // Clearing first leaves OnClick as the button's only listener, so earlier handlers are
            // dropped.
            m_button.onClick.RemoveAllListeners();
            m_button.onClick.AddListener(OnClick);
        }
    }
    #endregion //unity event
}
