/*
 * Shows a general message popup with OK and/or Cancel buttons plus an on/off slider toggle,
 * configured by a PopupParam passed as the first Load argument. Load copies the parameter's texts
 * into the labels and shows the buttons that the button type asks for. It wires each button to its
 * handler only when the matching callback is set. Each handler records whether OK was chosen and
 * hands the current toggle value to the caller's callback. When the close animation ends, onClosed
 * receives both that choice and the toggle value, and the back button maps onto the OK or Cancel
 * handler according to the button type.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// 何かとメッセージ表示するポップアップが欲しいので用意...
/// </summary>
//----------------------------------------------------------------------
// class Popup_CommonWithToggle
//----------------------------------------------------------------------
public class Popup_CommonWithToggle : PopupBase
{
    // Fields ------------------------------------------------
    [SerializeField] private GameObject       m_waringIcon = null;  //!< 警告アイコン
    [SerializeField] private TextMeshProUGUI  m_titleText;          //!< 見出し
    [SerializeField] private TextMeshProUGUI  m_contentText;        //!< 内容
    /// <summary>
    /// Optional, like the icon, toggle text and ON/OFF labels: Load touches it only when it is
    /// assigned, and hides it when the parameter's bottom warning text is empty.
    /// </summary>
    [SerializeField] private TextMeshProUGUI  m_bottomWarningText;  //!< 内容
    [SerializeField] private CustomUButton   m_okButton;            //!< Okボタン
    [SerializeField] private CustomUButton   m_cancelButton;        //!< Cancelボタン
    [SerializeField] private TextMeshProUGUI m_toggleContentText;   //!< トグルサンプルテキスト
    /// <summary>
    /// Its value is read again at OK, Cancel and close time, so the callbacks get the position the
    /// user left it in, not defaultToggleValue.
    /// </summary>
    [SerializeField] private SliderToggleButton m_toggleButton;     //!< スライダートグルボタン
    [SerializeField] private TextMeshProUGUI m_toggleOnText;        //!< トグルのテキスト【ON】
    [SerializeField] private TextMeshProUGUI m_toggleOffText;       //!< トグルのテキスト【OFF】

    /// <summary>
    /// Stays null when Load gets no arguments; the button, close and back handlers then skip all
    /// callbacks.
    /// </summary>
    private PopupParam mParam = null;  //!< 汎用ポップアップ用のパラメータ
    
    // 選択したのがOkボタンかどうか
    private bool m_IsSelectedOk = false;
    
    // Public methods ----------------------------------------
    //----------------------------------------------------------------------
    // Popup_CommonWithToggle.Load
    // 
    // Returns   : IEnumerator
    // Parameters:
    //   params object[] PopupParam(汎用ポップアップ用のパラメータ)
    // 
    // Description: ロード
    //----------------------------------------------------------------------
    public override IEnumerator Load( params object[] _param )
    {
        // With no arguments nothing is configured and mParam stays null, so the labels keep their
        // prefab text and no button listeners are added.
        if (NullCheckUtil.IsNullOrEmpty_Collection(_param))
        {
            yield break;
        }
        
        // A first argument of another type, or a null one, falls back to a default PopupParam: OK
        // button only, empty texts and no callbacks.
        mParam = _param[0] as PopupParam;
        if (mParam == null)
        {
            mParam = new PopupParam();
        }
        
        // OkOnly shows only OK, CancelOnly only Cancel, and OkCancel shows both.
        m_okButton.gameObject.SetActive(mParam.buttonType == eButtonType.OkOnly || mParam.buttonType == eButtonType.OkCancel);
        m_cancelButton.gameObject.SetActive(mParam.buttonType == eButtonType.CancelOnly || mParam.buttonType == eButtonType.OkCancel);

        // Listeners are added only when a callback exists, so a visible OK button without
        // onPressOk does nothing on click and leaves the OK choice false for onClosed.
        if (mParam.onPressOk != null)
        {
            System.Action se = () =>
            {
                SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
            };

            // OnPressOk is added before the sound listener, so the caller's callback runs first on
            // each click.
            m_okButton.onClick.AddListener(OnPressOk);
            m_okButton.onClick.AddListener(se.Invoke);

        }
        
        if (mParam.onPressCancel != null)
        {
            System.Action se = () =>
            {
                SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
            };

            m_cancelButton.onClick.AddListener(OnPressCancel);
            m_cancelButton.onClick.AddListener(se.Invoke);
        }
        
        // ここでタイトルとコンテンツのセットを行う
        m_titleText.text   = mParam.title;
        m_contentText.text = mParam.content;

        if (m_waringIcon)
        {

            GameObjectUtil.SetActiveWhenNeeded(m_waringIcon, mParam.enableWarningIcon);
        }
        
        if (m_bottomWarningText)
        {
            // An empty or null bottom warning hides the label and also clears its text.
            bool isActive = !string.IsNullOrEmpty(mParam.bottomWarningContent);
            GameObjectUtil.SetActiveWhenNeeded(m_bottomWarningText.gameObject, isActive);

            if (isActive)
            {
                m_bottomWarningText.text = mParam.bottomWarningContent;
            }
            else
            {
                m_bottomWarningText.text = string.Empty;
            }
        }
        
        if (m_toggleContentText)
        {
            m_toggleContentText.text = mParam.toggleText;
        }
        
        if (m_toggleButton)
        {
            m_toggleButton.value = mParam.defaultToggleValue;
        }

        if (m_toggleOnText)
        {
            m_toggleOnText.text = mParam.toggleOnText;
        }

        if (m_toggleOffText)
        {
            m_toggleOffText.text = mParam.toggleOffText;
        }
        
        yield break;
    }

    //----------------------------------------------------------------------
    // Popup_CommonWithToggle.OnPressOk
    // 
    // Returns   : void
    // Parameters:
    //   なし
    // 
    // Description: Okボタン押下処理
    //----------------------------------------------------------------------
    private void OnPressOk()
    {
        // This flag is what onClosed later receives as its first argument; it is set before the
        // caller's callback runs.
        m_IsSelectedOk = true;
        
        if(mParam == null)
            return;
        
        // Passes the toggle's current value; without onPressOk this is reached only through the
        // back button, since no click listener exists then.
        NullCheckUtil.Execute_Action(mParam.onPressOk, m_toggleButton.value);
    }
    
    //----------------------------------------------------------------------
    // Popup_CommonWithToggle.OnPressCancel
    // 
    // Returns   : void
    // Parameters:
    //   なし
    // 
    // Description: キャンセルボタン押下処理
    //----------------------------------------------------------------------
    private void OnPressCancel()
    {
        // Cancel resets the flag, so the last button pressed decides what onClosed reports.
        m_IsSelectedOk = false;
        
        // もしコールバックが存在していないなら抜ける
        if(mParam == null)
            return;

        NullCheckUtil.Execute_Action(mParam.onPressCancel, m_toggleButton.value);
    }
    
    //----------------------------------------------------------------------
    // Popup_CommonWithToggle.OnClosed
    // 
    // Returns   : void
    // Parameters:
    //   なし
    // 
    // Description: ポップアップが閉じた時の処理
    //----------------------------------------------------------------------
    private void OnClosed()
    {
        // もしコールバックが存在していないなら抜ける
        if(mParam == null)
            return;

        // First argument is whether OK was the last choice, second is the toggle value at close
        // time.
        NullCheckUtil.Execute_Action(mParam.onClosed, m_IsSelectedOk, m_toggleButton.value);
    }

    /// <summary>
    /// <para>ポップアップが閉じるとき</para>
    /// </summary>
    public override void OnPopupCloseEnd()
    {
        // The caller's onClosed runs before the base close handling.
        OnClosed();

        base.OnPopupCloseEnd();
    }
    
    
    /// <summary>
    /// <para>閉じるボタンを押したときの挙動</para>
    /// </summary>
    protected override bool OnPushBackButton()
    {
        // When the common press conditions fail, the back press is refused and nothing else
        // happens.
        if (!ConditionForButtonPressUtil.CanCommonPress(transform))
        {
            return false;
        }
        
        // 設定がない場合は戻れるボタンが無い為、ボタンを操作できないように
        if (mParam == null)
        {
            // Without a parameter there is nothing to route to, so the back button just closes the
            // popup and reports the press as handled.
            PopupManager.Instance.Close(this);
            return true;
        }

        // The back button acts as the single visible button, or as Cancel when both are shown. It
        // calls the handlers directly, so callbacks run even for a button whose listener was never
        // wired, and it plays the sound here because the listener-attached sound is bypassed. This
        // path makes no Close call and returns false.
        switch (mParam.buttonType)
        {
            case eButtonType.OkOnly:
                SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
                OnPressOk();
                break;

            case eButtonType.CancelOnly:
                SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
                OnPressCancel();
                break;

            case eButtonType.OkCancel:
                SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
                OnPressCancel();
                break;

            default:
                // Any value outside the three enum members throws.
                throw new ArgumentOutOfRangeException();
        }

        return false;
    }
    
    // Classes enums --------------------------------------------
    //----------------------------------------------------------------------
    // class PopupParam
    //----------------------------------------------------------------------
    public class PopupParam
    {
        /// <summary>
        /// The defaults give a plain OK-only popup with no warning icon, no texts and no callbacks.
        /// </summary>
        public eButtonType       buttonType         = eButtonType.OkOnly;        //!< ボタンの種類
        public bool              enableWarningIcon  = false;                     //!< 警告アイコンを表示するか
        public string            title              = string.Empty;              //!< 見出し
        public string            bottomWarningContent  = string.Empty;           //!< 警告コンテンツ
        public string            content            = string.Empty;              //!< コンテンツの内容     
        /// <summary>
        /// Both button callbacks receive the toggle value at press time.
        /// </summary>
        public System.Action<bool> onPressOk          = null;                    //!< Okボタンを押した時に走らせたい処理
        public System.Action<bool> onPressCancel      = null;                    //!< キャンセルボタンを押したときに走らせたい処理
        /// <summary>
        /// Receives (OK was the last choice, toggle value).
        /// </summary>
        public System.Action<bool,bool> onClosed      = null;                   //!< ポップアップが閉じた時に走らせたい処理
        public string            toggleText         = string.Empty;              //!< トグルサンプルテキスト
        public bool              defaultToggleValue = false;                     //!< トグルの初期値
        /// <summary>
        /// Default labels for the toggle's ON and OFF sides.
        /// </summary>
        public string            toggleOnText       = "はい";                    //!< onのテキスト
        public string            toggleOffText      = "いいえ";                   //!< offのテキスト
    }
    
    //----------------------------------------------------------------------
    // enum class eButtonType
    //----------------------------------------------------------------------
    public enum eButtonType
    {
        OkOnly,        //!< Okボタンのみ
        CancelOnly,    //!< Cancelのみ
        OkCancel,      //!< OkとCancel両方
    }
}
