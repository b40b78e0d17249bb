/*
 * Shows the inquiry warning text, with one button to start an inquiry mail and one to close. While
 * the open animation runs, from OnPopupOpenBegin to OnPopupOpenEnd, Update pins the scroll view to
 * its top each frame so the text starts from its first line.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// ポップアップ：問い合わせ内容
public class Popup_Contact : PopupBase {
    [SerializeField] TextMeshProUGUI m_TxtMain;             // 内容

    // スクロールポップアップの仕様復活v3.8.1--------------------------
    /// <summary>
    /// <para>スクロールの初期化の為追加</para>
    /// </summary>
    [SerializeField] private ScrollRect m_scrollRect = null;

    /// <summary>
    /// True only between open begin and open end; Update uses it to decide whether to reset the
    /// scroll.
    /// </summary>
    private bool m_isOpening = false;
    //--------------------------------------------------------------

    // Public methods ----------------------------------------------
    public override IEnumerator Load(params object[] _param) {
        string cText = StaticTextLoader.GetCommonText("InquiriesWarning");
        m_TxtMain.text = cText;

        return base.Load(_param);
    }

    ////////////////////////////////////////////////////////////////////////////////////////
    // スクロールポップアップの仕様復活v3.8.1-
    ////////////////////////////////////////////////////////////////////////////////////////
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

        if(m_isOpening == false)
        {
            return;
        }

        // スクロールバー位置を最高位置に修正
        if (m_scrollRect != null)
        {
            // Vector2.up is (0,1), the top of a ScrollRect's normalized range.
            m_scrollRect.normalizedPosition = Vector2.up;
        }
    }
    ////////////////////////////////////////////////////////////////////////////////////////


    public void OnPressInquiries() {

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        // The popup stays open after the mailer is launched.
        Mailer.Open();
    }


    public void OnPressClose() {

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
        PopupManager.Instance.Close(this);
    }
}
