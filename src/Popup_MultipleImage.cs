/*
 * Shows a horizontally paged gallery of image contents named in a Param. Load stores the page
 * count in an AutoScrollModel, adds one page lamp per name and requests each content prefab from a
 * ResourcePool, placing each content at its page offset once it arrives. Each frame, PopupUpdate
 * advances the scroll model and the touch controller and turns a horizontal drag past 80 units
 * into Prev or Next. The model calls Move with a normalized position to slide the pivot and calls
 * Moved when a scroll ends; Moved opens that page's content and blocks paging until the content
 * reports OnEnd. Param.buttonType picks the visible buttons and the back-key action, and the Param
 * callbacks run on presses and after closing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 複数新画像をスクロール形式で見せる
/// </summary>
public class Popup_MultipleImage : PopupBase
{
///パラメータ
public class Param
{
    /// <summary>
    /// CloseOnly shows the close button, OkOnly shows ok, CancelOnly shows cancel, and OkCancel
    /// shows both ok and cancel.
    /// </summary>
    public enum eButtonType
    {
        OkOnly,
        CancelOnly,
        OkCancel,
        CloseOnly,
    }
    public eButtonType buttonType;
    public string title;
    /// <summary>
    /// List order is page order; each name is both the pool key and the asset name. A null or empty
    /// list leaves the popup with zero pages.
    /// </summary>
    public readonly List<string> contentNames;

    public System.Action onClosed;
    public System.Action onPressOk;
    public System.Action onPressCancel;

    /// <summary>
    /// Every argument is optional; with none, the popup has OkOnly buttons, no title and no pages.
    /// </summary>
    public Param(
        eButtonType _buttonType = eButtonType.OkOnly
        , string _title = null
        , List<string> _contentNames = null
        , System.Action _onClosed = null
        , System.Action _onPressOk = null
        , System.Action _onPressCancel = null
    ){
        buttonType = _buttonType;
        title = _title;
        contentNames = _contentNames;
        onClosed = _onClosed;
        onPressOk = _onPressOk;
        onPressCancel = _onPressCancel;
    }
}

    [SerializeField]
    private TMPro.TextMeshProUGUI m_titleText;
    [SerializeField]
    private Transform m_contentPivot;
    [SerializeField]
    private TMPro.TextMeshProUGUI m_pageText;
    [SerializeField]
    private TMPro.TextMeshProUGUI m_maxPageText;
    [SerializeField]
    private AnimationCurve m_animationCurve;
    [SerializeField]
    private Transform m_lampParent;
    [SerializeField]
    private ToggleButton m_originalRamp;

    [SerializeField]
    private GameObject m_buttonClose;
    [SerializeField]
    private GameObject m_buttonOk;
    [SerializeField]
    private GameObject m_buttonCancel;

    /// <summary>
    /// Passed with each content name when the asset is registered in the pool.
    /// </summary>
    static readonly string CONTENT_PATH = "Prefabs/MultipleImageContent";

    Param m_param;

    /// <summary>
    /// Indexed by page; a slot stays null until its async load delivers, and m_created marks which
    /// slots have arrived.
    /// </summary>
    List<MultipleImageContent> m_contents = new List<MultipleImageContent>();
    List<bool> m_created = new List<bool>();

    List<ToggleButton> m_pageLamps = new List<ToggleButton>();

    /// <summary>
    /// True from a content's Open until its OnEnd fires; it blocks Next, Prev and lamp presses
    /// during that time.
    /// </summary>
    bool m_waitContent;

    ResourcePool<string, MultipleImageContent> m_pool = new ResourcePool<string, MultipleImageContent>();

    /// <summary>
    /// Horizontal spacing of pages: page i sits at x = 786 * i under the pivot.
    /// </summary>
    float m_cellSize = 786;
    /// <summary>
    /// Duration of one scroll, handed to the model in Load.
    /// </summary>
    float m_onceSec = 0.5f;

    AutoScrollModel m_autoScrollModel = new AutoScrollModel();
    sysTouchController m_touchController = new sysTouchController();

    /// <summary>
    /// 最大ページ数（１以上限定)
    /// </summary>
    int MaxPage
    {   
        get
        {
            // maxIndex holds the content count, so 3 names give a MaxPage of 3, and no content
            // gives 0.
            return m_autoScrollModel.maxIndex <= 0 ? 0 : m_autoScrollModel.maxIndex;
        }   
    }
    /// <summary>
    /// 現在ページ数（１以上限定)
    /// </summary>
    int CurrentPage{
        get
        {
            // One-based for display, e.g. index 0 of 3 shows page 1; it shows 0 when there is no
            // content.
            return m_autoScrollModel.maxIndex <= 0 ? 0 : m_autoScrollModel.index + 1;
        }
    }

    public override IEnumerator Load( params object[] _param )
    {
        m_autoScrollModel.animationCurve = m_animationCurve;
        m_autoScrollModel.onceSec = m_onceSec;

        m_param = NullCheckUtil.GetDataFromObjectArray<Param>( _param , 0 );
        // Pages are built only with a pivot, a Param and at least one name; otherwise the model is
        // set to zero pages.
        if( m_contentPivot != null && m_param != null && !NullCheckUtil.IsNullOrEmpty_Collection( m_param.contentNames ) )
        {
            m_autoScrollModel.maxIndex = m_param.contentNames.Count;
            m_autoScrollModel.index = 0;

            // LoadAndCreateContents only queues the loads, so contents may still be arriving after
            // Load continues.
            yield return LoadAndCreateContents();
        }
        else
        {
            m_autoScrollModel.maxIndex = 0;
            m_autoScrollModel.index = 0;
        }
        // Move slides the pivot as the scroll runs, and Moved opens the content on the page where
        // it stops.
        m_autoScrollModel.cb_onChangeNormalize = Move;
        m_autoScrollModel.cb_onEndMove = Moved;

        UpdateButtonActive();
        UpdateTitle();
        UpdatePageText();
        UpdateMaxPageText();
        UpdatePageRamp();

        SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_OPEN );

        yield return base.Load(_param);
    }

    IEnumerator LoadAndCreateContents()
    {
        // The template lamp is turned on while it is cloned, so the clones start active, and is
        // hidden again afterwards.
        if( m_originalRamp )
        {
            GameObjectUtil.SetActiveWhenNeeded( m_originalRamp.gameObject , true );
        }

        for( int i = 0; i < m_param.contentNames.Count; ++i )
        {
            // Each callback captures its own copy of the index instead of the shared loop
            // variable.
            int indexWk = i;
            // Placeholders let CreateContent assign by page index, whatever order the loads finish
            // in.
            m_contents.Add( null );
            m_created.Add( false );

            // With no template or parent the lamp is null, but it is still added so that lamp
            // indices keep matching page indices.
            var lampWk = ( m_originalRamp == null || m_lampParent == null) ? null : GameObject.Instantiate(m_originalRamp , m_lampParent );
            if( lampWk != null ){
                lampWk.OnPress = () => {
                    OnPressLamp( indexWk );
                };
            }
            m_pageLamps.Add( lampWk );

            m_pool.Load_Add( m_param.contentNames[i] , CONTENT_PATH , m_param.contentNames[i] );
            m_pool.GetAsync( m_param.contentNames[i] , ( _asset )=>
            {
                CreateContent( indexWk , _asset );
            });
        }

        if( m_originalRamp )
        {
            GameObjectUtil.SetActiveWhenNeeded( m_originalRamp.gameObject , false );
        }

        yield break;
    }

    void CreateContent( int _key , MultipleImageContent _asset )
    {
        // The content is parented to the pivot with the pivot's layer and placed at cellSize *
        // page, e.g. page 2 at x = 1572.
        m_contents[_key] = GameObject.Instantiate( _asset , m_contentPivot );
        GameObjectUtil.SetLayerRecursively( m_contents[_key].gameObject , m_contentPivot.gameObject.layer );
        m_contents[_key].transform.localPosition = new Vector3( m_cellSize * _key , 0 );
        
        m_created[_key] = true;
    }

    /// <summary>
    /// Destroys every created content and lamp, then unloads the pool's assets before the base
    /// disposal.
    /// </summary>
    public override IEnumerator Dispose()
    {
        foreach (var data in m_contents)
        {
			if(data)
			{
				GameObject.Destroy(data.gameObject);
			}
        }
		
		m_contents.Clear();
        m_pool.UnLoad();

        for( int i = 0; i < m_pageLamps.Count; ++i )
        {
            if( !m_pageLamps[i] ){
                continue;
            }
            GameObject.Destroy( m_pageLamps[i].gameObject );
        }
        m_pageLamps.Clear();

        yield return base.Dispose();
    }

    public override void PopupUpdate()
    {
        m_autoScrollModel.Update();
        m_touchController.Update();

        FlickUpdate();
        
        base.PopupUpdate();
    }
    void FlickUpdate()
    {
        // Flicks are ignored whenever the popup cannot currently accept presses.
        if( !ConditionForButtonPressUtil.CanCommonPress(transform) ){
            return;
        }
        // A rightward drag of more than 80 goes to the previous page, and a leftward drag of more
        // than 80 goes to the next.
        if (m_touchController.activeTouch.totalMoveVec.x > 80)
        {
            Prev();
        }
        else if (m_touchController.activeTouch.totalMoveVec.x < -80)
        {
            Next();
        }
    }

    public void Next()
    {
        // Both guards stop paging while a scroll is still running or the current content is still
        // playing its opening.
        if( m_autoScrollModel.moving ){
            return;
        }
        if( m_waitContent ){
            return;
        }

        ++m_autoScrollModel.index;
        UpdatePageText();
        UpdatePageRamp();

        SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_OK );
    }
    public void Prev()
    {
        if( m_autoScrollModel.moving ){
            return;
        }
        if( m_waitContent ){
            return;
        }

        --m_autoScrollModel.index;
        UpdatePageText();
        UpdatePageRamp();

        SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_OK );
    }
    public void OnPressLamp( int _index )
    {
        if( m_autoScrollModel.moving ){
            return;
        }
        if( m_waitContent ){
            return;
        }

        m_autoScrollModel.index = _index;

        UpdatePageText();
        UpdatePageRamp();

        SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_OK );
    }

    /// <summary>
    /// Only fires the cancel callback and plays a sound; closing is left to that callback. It also
    /// copes with a missing Param.
    /// </summary>
    public void OnPressClose()
    {
        if( m_autoScrollModel.moving ){
            return;
        }

        NullCheckUtil.Execute_Action( m_param == null ? null : m_param.onPressCancel );
        SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_CANCEL );
    }

    public void OnPressOk()
    {
        if( m_autoScrollModel.moving ){
            return;
        }
        NullCheckUtil.Execute_Action( m_param.onPressOk );
        SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_OK );
    }
    public void OnPressCancel()
    {
        if( m_autoScrollModel.moving ){
            return;
        }
        NullCheckUtil.Execute_Action( m_param.onPressCancel );
        SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_CANCEL );
    }

    void Move( float _normalize )
    {
        // The pivot moves left in proportion to the whole strip, e.g. with 3 pages a normalized
        // 1/3 gives x = -786, bringing page 1 to the origin.
        m_contentPivot.transform.localPosition = new Vector3( -1f * m_cellSize * m_autoScrollModel.maxIndex * _normalize , 0 );
    }

    void Moved()
    {
        // If the page's content has not loaded yet, nothing opens and paging stays unblocked.
        var content = m_contents[m_autoScrollModel.index];
        if( !content ){
            return;
        }
        m_waitContent = true;
        // The handler clears itself, so each later Open attaches a fresh one.
        content.OnEnd = () => {
            m_waitContent = false;
            content.OnEnd = null;
        };
        content.Open();
    }

    void OnEnable()
    {
        m_touchController.Update();
    }

    void UpdateTitle()
    {
        if( !m_titleText ){
            return;
        }

        // Shows an empty title when there is no Param or no title.
        m_titleText.text = m_param == null || m_param.title == null ? string.Empty : m_param.title;
    }
    void UpdatePageText()
    {
        if( !m_pageText ){
            return;
        }

        m_pageText.text = CurrentPage.ToString();
    }
    void UpdateMaxPageText()
    {
        if( !m_maxPageText ){
            return;
        }
        
        m_maxPageText.text = MaxPage.ToString();
    }

    void UpdatePageRamp()
    {
        for( int i = 0; i < m_pageLamps.Count; ++i )
        {
            if( !m_pageLamps[i] ){
                continue;
            }
            // Exactly the lamp whose index matches the model's index is lit.
            m_pageLamps[i].IsOn = ( i == m_autoScrollModel.index );
        }
    }

    void UpdateButtonActive()
    {
        // Without a Param only the close button is shown.
        Param.eButtonType buttonType = Param.eButtonType.CloseOnly;
        if( m_param != null )
        {
            buttonType = m_param.buttonType;
        }

        if( m_buttonClose ){
            GameObjectUtil.SetActiveWhenNeeded( m_buttonClose , ( buttonType == Param.eButtonType.CloseOnly ) );
        }
        if( m_buttonOk ){
            GameObjectUtil.SetActiveWhenNeeded( m_buttonOk , ( buttonType == Param.eButtonType.OkOnly || buttonType == Param.eButtonType.OkCancel ) );
        }
        if( m_buttonCancel ){
            GameObjectUtil.SetActiveWhenNeeded( m_buttonCancel , ( buttonType == Param.eButtonType.CancelOnly || buttonType == Param.eButtonType.OkCancel ) );
        }
    }

    public override void OnPopupCloseEnd()
    {
        if( m_param != null )
        {
            // onClosed runs before the base close handling.
            NullCheckUtil.Execute_Action( m_param.onClosed );
        }
        base.OnPopupCloseEnd();
    }

    protected override bool OnPushBackButton()
    {
        // The back key does nothing while presses are blocked or a scroll is running.
        if( !ConditionForButtonPressUtil.CanCommonPress(transform) ){
            return false;
        }
        if( m_autoScrollModel.moving ){
            return false;
        }
        if( m_param != null )
        {
            // OkOnly maps the back key to onPressOk and every other type to onPressCancel; the
            // method returns false on every path.
            switch( m_param.buttonType )
            {
            case Param.eButtonType.OkOnly:
                NullCheckUtil.Execute_Action( m_param.onPressOk );
                break;
            case Param.eButtonType.CancelOnly:
            case Param.eButtonType.OkCancel:
            case Param.eButtonType.CloseOnly:
                NullCheckUtil.Execute_Action( m_param.onPressCancel );
                break;
            default:
                NullCheckUtil.Execute_Action( m_param.onPressCancel );
                break;
            }
        }
        return false;
    }
}
