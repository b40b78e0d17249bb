/*
 * Share button group. Init stores the press callback and shows the button, with a bonus notice
 * when requested; a press plays a tap sound and runs the callback. The Interactable flag is pushed
 * to every listed button each time it is set and again on each ChangeView.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShareButton : MonoBehaviour
{
    [SerializeField]
    private GameObject m_instaButtonObj;

    [SerializeField]
    private GameObject m_bonusNotice;
    [SerializeField]
    private List<CustomUButton> m_buttons;

    private Action m_onPressShare;
    private bool m_interactable = true;

    public bool Interactable {
        get {
            return m_interactable;
        }
        set {
            m_interactable = value;
            SetInteractableToButton(m_interactable);
        }
    }

    public void Init(Action _onPressShare, bool _isBonus)
    {
        ChangeCallBack(_onPressShare);
        ChangeView(_isBonus);
    }

    public void ChangeCallBack(Action _onPressShare)
    {
        m_onPressShare = _onPressShare;
    }

    public void ChangeView(bool _isBonus)
    {
        // The share button object is always shown; only the bonus notice follows _isBonus.
        GameObjectUtil.SetActiveWhenNeeded(m_instaButtonObj, true);
        GameObjectUtil.SetActiveWhenNeeded(m_bonusNotice, _isBonus);

        SetInteractableToButton(m_interactable);
    }

    public void OnPressShareButton()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_TAP);
        NullCheckUtil.Execute_Action(m_onPressShare);
    }

    void SetInteractableToButton(bool _enable)
    {
        foreach (var button in m_buttons) {
            // Null or destroyed entries in the serialized list are skipped.
            if (!button) {
                continue;
            }

            button.interactable = _enable;
        }
    }
}
