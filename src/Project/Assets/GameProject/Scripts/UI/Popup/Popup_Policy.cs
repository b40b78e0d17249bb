/*
 * Shows the "Policy" common text in a scroll view. Between OnPopupOpenBegin and OnPopupOpenEnd,
 * Update pins the scroll position to the top each frame, so the text starts from its beginning
 * once opening finishes. The close button plays the cancel sound and closes.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class Popup_Policy : PopupBase
{
    [SerializeField] TextMeshProUGUI m_TxtMain = null;
    [SerializeField] ScrollRect m_scrollRect = null;

    bool m_isOpening = false;

    public override IEnumerator Load(params object[] _param)
    {        
        string text = StaticTextLoader.GetCommonText("Policy");	//	"Policy"
        m_TxtMain.text = text;

        return base.Load(_param);
    }

    public override void OnPopupOpenBegin()
    {
        m_isOpening = true;
        base.OnPopupOpenBegin();
    }

    public override void OnPopupOpenEnd()
    {
        m_isOpening = false;
        base.OnPopupOpenEnd();
    }

    protected override void Update()
    {
        base.Update();

        if (!m_isOpening) return;

        if (m_scrollRect != null)
        {
            // Vector2.up is the normalized position (0,1), the top of the content.
            m_scrollRect.normalizedPosition = Vector2.up;
        }
    }

    public void OnPressClose()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
        PopupManager.Instance.Close(this);
    }
}
