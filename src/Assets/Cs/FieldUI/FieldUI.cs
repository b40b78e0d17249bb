/*
 * Runs the field screen's overlay: a stage label, a loading slider, an animated movement indicator
 * and an idle warning. Button and back-button presses go to delegates set by the owner.
 * EnableInput and DisableInput gate all input: while disabled, the handlers return early and the
 * idle timer stays at zero. Each frame Update asks RequestIsMoving whether the player is moving,
 * drives the animator from that answer, and adds up idle time until the warning appears.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
/// <summary>
/// フィールド画面用UI
/// </summary>
public class FieldUI : BackButtonBaseComponent
{
	// スライダー
	[SerializeField] private Slider slider = null;
	/// <summary>
	/// Animator whose IsMove bool is set every frame from the movement query.
	/// </summary>
	[SerializeField] private Animator slider_tomb = null;
    /// <summary>
    /// Shown only while the idle time has reached WARNING_IDLE_SEC.
    /// </summary>
    [SerializeField] private GameObject idle_warning = null;
    // ステージ名
    [SerializeField] private TextMeshProUGUI stageText = null;
    // 読み込みアイコン出力先
    [SerializeField] private Transform m_attachEffectParent = null;

    #region アクションイベント
    public System.Action RequestOpenMenu;
    /// <summary>
    /// Read every frame through IsMoving.
    /// </summary>
    public System.Func<bool> RequestIsMoving;
    public System.Action OnRequestGoWorldMap;
    public System.Action OnRequestGoBook;
    #endregion

    /// <summary>
    /// At 60 fps, 5 seconds is about 300 frames with no movement, UI press or disabled input.
    /// </summary>
    const float WARNING_IDLE_SEC = 5.0f;
    float m_idle_time = 0.0f;
    bool m_is_enable_idle = false;
    // uiに触れたかどうか
    bool m_is_pressed_ui = false;
    // 入力できるかどうか
    bool m_is_enable_input = false;
    bool IsMoveInput { get { return IsMoving(); } }

    Canvas m_canvas = null;
    public Canvas getCanvas
    {
        get
        {
            // Unity's overloaded null test also re-fetches the Canvas if the cached one was
            // destroyed.
            if (!m_canvas) { m_canvas = GetComponent<Canvas>(); }
            return m_canvas;
        }
    }

    public void SetCamera(Camera _camera)
    {
        var canvas = getCanvas;
        if (canvas)
        {
            canvas.worldCamera = _camera;
            // Skipped when there is no Canvas, so the camera is never assigned.
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
        }
    }


    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
        m_is_pressed_ui = false;
    }

    /// <summary>
    /// ステージ名を設定する
    /// </summary>
    /// <param name="_areaName">エリア名</param>
    /// <param name="_chapterNum">章数</param>
    /// <param name="_stageNum">節数</param>
    public void SetStage(string _areaName = null, string _chapterNum = "0", string _stageNum = "0")
    {
        // テキスト指定なしの時はなにもしない
        if(!(bool)stageText) { return; }
        // 指定なしはテキストを空にする
        if (StringUtil.IsNullOrEmptyOrWhiteSpace(_areaName))
        {
            stageText.text = string.Empty;
            return;
        }
		// ステージテキスト
		string text = _areaName;
		// Separators are always added, so ("Forest", "2", "") gives "Forest - 2 - ".
		text += " - ";
		// 章数
		if(!StringUtil.IsNullOrEmptyOrWhiteSpace(_chapterNum)) { text += _chapterNum; }
		text += " - ";
		// 節数
		if (!StringUtil.IsNullOrEmptyOrWhiteSpace(_stageNum)) { text += _stageNum; }
		
		// 書き込む
		stageText.text = text;
    }

    /// <summary>
    /// メニューボタンを押す
    /// </summary>
    public void OnPressMenu()
    {
        if (!m_is_enable_input) { return; }
        NullCheckUtil.Execute_Action(RequestOpenMenu);
        // The flag makes the next Update reset the idle timer; the map and book handlers do not
        // set it.
        m_is_pressed_ui = true;
    }
    public void OnPressReturnMap()
    {
        if (!m_is_enable_input) { return; }
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
        NullCheckUtil.Execute_Action(OnRequestGoWorldMap);
    }
    public void OnPressBook()
    {
        if (!m_is_enable_input) { return; }
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        NullCheckUtil.Execute_Action(OnRequestGoBook);
    }

    /// <summary>
    /// スライダーの値を設定する
    /// </summary>
    /// <param name="_load_value">読み込み率(0～1)</param>
    public void UpdateLoadPercent(float _load_value)
    {
        // Out-of-range values are pinned, so 1.3 shows as full and -0.2 as empty.
        if (slider) { slider.value = Mathf.Clamp01(_load_value); }
    }

    /// <summary>
    /// 読み込み演出をアタッチするTransformの取得
    /// </summary>
    public Transform GetEffectAttachParent()
    {
        return m_attachEffectParent;
    }

    /// <summary>
    /// 入力できるようにする
    /// </summary>
    public void EnableInput()
    {
        // Idle tracking is switched together with input, so the warning never counts up while
        // input is disabled.
        m_is_enable_idle = true;
        m_is_enable_input = true;
    }

    /// <summary>
    /// 入力できないようにする
    /// </summary>
    public void DisableInput()
    {
		m_is_enable_idle = false;
		m_is_enable_input = false;
    }

    #region unity event

    private void Start()
    {
    }

    private void Update()
    {
        // モデルを動かす
        slider_tomb.SetBool("IsMove", IsMoveInput);

        // 操作している場合
        if (IsMoveInput || m_is_pressed_ui || !m_is_enable_idle)
        {
            // The pressed flag lasts one frame: it resets the timer once and is then cleared.
            m_idle_time = 0.0f;
            m_is_pressed_ui = false;
        }
        else
        {
            // Clamping stops the timer at exactly 5, which keeps the >= test below true while the
            // player stays idle.
            m_idle_time = Mathf.Clamp(m_idle_time + Time.deltaTime, 0.0f, WARNING_IDLE_SEC);
        }
        // 放置警告を表示させる
        if (idle_warning) { idle_warning.SetActive(m_idle_time >= WARNING_IDLE_SEC); }
	}

    private void OnDestroy()
    {
    }
    
    #endregion

    bool IsMoving()
    {
        bool loca_is = false;
        // Starts as false so the result has a defined default.
        NullCheckUtil.Execute_Func<bool>(RequestIsMoving, out loca_is);
        return loca_is;
    }

	private void OnEnable()
	{
        AddBackButton(false);
	}

	private void OnDisable()
	{
        RemoveBackButton();
	}

    protected override bool OnPushBackButton()
    {
        // When input is enabled, the back button acts like the menu button; both paths return
        // false.
        if (!m_is_enable_input) { return false; }
        OnPressMenu();
        return false;
    }
}
