/*
 * Stores a display mode (parameter 0) and an optional completion callback (parameter 1) from its
 * load parameters. Pressing close plays the cancel sound and asks PopupManager to close the popup.
 * The stored callback runs once the close has finished.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using System;

public class Popup_BossEvent : PopupBase
{
    public enum ePopType
    {
        Story = 0,
        HowToPlay,
    }

    [SerializeField]
    private TextMeshProUGUI m_txtDescription;

    private ePopType m_ePopType = ePopType.Story;
    private Action onFinishAction = null;

    public override IEnumerator Load(params object[] _param)
    {
        m_ePopType = _param.GetDataFromObjectArray<ePopType>(0);
        onFinishAction = _param.GetDataFromObjectArray<Action>(1);

        switch (m_ePopType)
        {
            case ePopType.Story:
                {
                    break;
                }
            case ePopType.HowToPlay:
                {
                    break;
                }
        }

        return base.Load(_param);
    }

    public override void OnPopupCloseEnd()
    {
        base.OnPopupCloseEnd();

        // Runs only after the base close handling; a missing callback is skipped.
        if (onFinishAction != null)
        {
            onFinishAction.Execute_Action();
        }
    }

    public void OnPressClose()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
        PopupManager.Instance.Close(this);
    }
}
