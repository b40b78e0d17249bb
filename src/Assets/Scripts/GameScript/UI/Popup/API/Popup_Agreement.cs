/*
 * Shows a scrollable legal-text popup whose title and body come from common text keys picked by a
 * popup type, with either a close button or a consent button visible. Load reads the button type,
 * popup type and an optional callback by position from the parameter array. While the open
 * animation runs, Update pins the scroll view to the top. After closing, the callback runs only
 * when the popup was closed through OnPressClose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Popup_Agreement : PopupBase
{
    public enum eBtnType
    {
        Close = 0,
        Consent,
    }
    public enum ePopupType
    {
        Agreement = 0,
        Shikin_kessai_hou = 1,
        Toku_shou_hou = 2,
    }

    [SerializeField] private GameObject m_objClose;
    [SerializeField] private GameObject m_objConsent;

    [SerializeField]
    private TextMeshProUGUI m_Txttitle;
    [SerializeField] private TextMeshProUGUI m_TxtMain;

    [SerializeField] ScrollRect m_scrollRect;

    /// <summary>
    /// True only between OnPopupOpenBegin and OnPopupOpenEnd; Update uses it to limit the scroll
    /// reset to the opening phase.
    /// </summary>
    bool m_isOpening;

    System.Action m_onAction;

    eBtnType m_btn_type;

    /// <summary>
    /// Set only by OnPressClose and cleared on every Load, so OnPopupCloseEnd runs m_onAction only
    /// when that button closed the popup, not when it was closed some other way.
    /// </summary>
    bool m_isConsentOk = false;

    public override IEnumerator Load(params object[] _param)
    {
        // Parameters are positional: 0 is the button type, 1 the popup type, 2 the callback fired
        // after closing.
        m_btn_type = NullCheckUtil.GetDataFromObjectArray<eBtnType>(_param, 0);
        ePopupType tPopupType = NullCheckUtil.GetDataFromObjectArray<ePopupType>(_param, 1);
        m_onAction= NullCheckUtil.GetDataFromObjectArray<System.Action>(_param, 2);

        m_isConsentOk = false;//リセット

        string strTitle = null;
        string cStrMain = null;

        switch (tPopupType)
        {
            // The Agreement case sets no title, so the title label keeps whatever text it already
            // showed.
            case ePopupType.Agreement:
                cStrMain = StaticTextLoader.GetCommonText("Agreement_Android");
                break;
            case ePopupType.Shikin_kessai_hou:
                strTitle = StaticTextLoader.GetCommonText("Shikin_kessai_hou");
                cStrMain = StaticTextLoader.GetCommonText("Shikin_kessai_hou_main");
                break;
            case ePopupType.Toku_shou_hou:
                strTitle = StaticTextLoader.GetCommonText("Toku_shou_hou");
                cStrMain = StaticTextLoader.GetCommonText("Toku_shou_hou_main");
                break;
        }

        // Null or empty text leaves the label unchanged instead of blanking it.
        if (!string.IsNullOrEmpty(strTitle) && m_Txttitle != null)
        {
            m_Txttitle.text = strTitle;
        }

        if (!string.IsNullOrEmpty(cStrMain) && m_TxtMain != null)
        {
            m_TxtMain.text = cStrMain;
        }

        GameObjectUtil.SetActiveWhenNeeded(m_objClose, m_btn_type == eBtnType.Close);
        GameObjectUtil.SetActiveWhenNeeded(m_objConsent, m_btn_type == eBtnType.Consent);


        // Preloads the general sound effects listed in the text data before the popup is shown.
        var seList = StaticTextLoader.GetSeTypeData(SoundManager.SE_TYPE.SE_TYPE_GENERAL);
        foreach (var seData in seList)
        {
            SoundManager.LoadSe((SoundManager.SE_IDS)seData.id);
        }

        // Returns the base coroutine so the caller drives the rest of loading.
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

        if(!m_isOpening)
        {
            return;
        }

        // ポップアップが開いているなら、毎フレームScrollRectを一番上にセットする
        // これをしないと長文テキストの場合にバグる（scrollRectがめっちゃ遠くにずれる）
        if (m_scrollRect != null)
        {
            // Vector2.up is (0, 1), and a vertical normalized position of 1 is the top of the
            // content.
            m_scrollRect.normalizedPosition = Vector2.up;
        }
    }

    public void OnPressClose()
    {
        m_isConsentOk = true;
        PopupManager.Instance.Close(this);
    }

    public override void OnPopupCloseEnd()
    {
        base.OnPopupCloseEnd();

        // The OK sound plays on every close, whichever button was used.
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

        if (m_onAction != null && m_isConsentOk)
        {
            m_onAction.Execute_Action();
        }
    }
}
