/*
 * Has no content logic of its own. It keeps the callback given as load parameter 0, closes itself
 * with a cancel sound when the close button is pressed, and runs that callback after the close
 * finishes.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using System;

public class Popup_BossEventsRanking : PopupBase
{
    private Action onFinishAction = null;

    public override IEnumerator Load(params object[] _param)
    {
        onFinishAction = _param.GetDataFromObjectArray<Action>(0);

        return base.Load(_param);
    }

    public override void OnPopupCloseEnd()
    {
        base.OnPopupCloseEnd();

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
