/*
 * Shows a sequence of image pages full screen and plays sound tied to each page, using one
 * page-level sound-record list for BGM, effects and voice. Load reads the Param, starts async
 * loads of one content prefab per page, preloads every sound named by the records for the manga
 * id, waits for all sound to load, then starts page 1's BGM; OnPopupOpenEnd adds page 1's effects
 * and voice. Pages sit side by side under a pivot and AutoScrollModel scrolls between them, with
 * callbacks into Move and Moved. Next either turns the page directly or runs a fade-out/fade-in
 * handled frame by frame in PopupUpdate. Sound records count pages from 1, while the scroll index
 * counts from 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SerializeField = UnityEngine.SerializeField;
using TMPro;

public class Popup_AllScreenMultipleImage : PopupBase
{
    /// <summary>
    /// Carries the page content names, the callbacks for close, skip and close-button, and the
    /// manga id that selects this popup's sound records.
    /// </summary>
    public class Param
    {
        public readonly List<string> contentNames;
        
        public Action onClosed;
        public Action onPressSkip;        
        public Action onPressClose;

        public int mangaId = 0;

        public Param(List<string> _contentNames = null, Action _onClosed = null, Action _onPressSkip = null, Action _onPressClose = null, int _manga_id = 0 )
        {
            this.contentNames = _contentNames;
            this.onClosed = _onClosed;
            this.onPressSkip = _onPressSkip;
            this.onPressClose = _onPressClose;
            this.mangaId = _manga_id;
        }
    }

    /// <summary>
    /// None means no transition; Out waits for the fade-out clip and any next-page effect before
    /// turning the page; In waits for the fade-in clip before restoring the buttons.
    /// </summary>
    private enum FadeState {
        None,
        In,
        Out
    }

    //----- params -----
    static private readonly string CONTENT_PATH = "Prefabs/MultipleImageContent";

    [SerializeField] private Transform m_contentPivot;
    [SerializeField] private TextMeshProUGUI m_pageText;

    [SerializeField] private TextMeshProUGUI m_maxPageText;

    [SerializeField] private AnimationCurve m_animationCurve;

    [SerializeField] private CanvasGroup m_mainCanvasGroup;

    [SerializeField]
    private GameObject m_prevButton;

    [SerializeField] private GameObject m_nextButton;

    [SerializeField] private Animator m_anmFade;

    /// <summary>
    /// Kept in step with m_created and indexed by page index; an entry stays null until its async
    /// load completes.
    /// </summary>
    List<MultipleImageContent> m_contents = new List<MultipleImageContent>();
    List<bool> m_created = new List<bool>();
    ResourcePool<string, MultipleImageContent> m_pool = new ResourcePool<string, MultipleImageContent>();

    /// <summary>
    /// Horizontal spacing between pages under the pivot, used both to place each page and to scroll
    /// the pivot.
    /// </summary>
    private float m_cellSize = 786f;
    private float m_onceSec = 0.5f;

    private AutoScrollModel m_autoScrollModel = new AutoScrollModel();
    private Param m_param;

    /// <summary>
    /// True while an opened page has not yet called its OnEnd, during which Next and Prev do
    /// nothing.
    /// </summary>
    private bool m_waitContent = false;

    private SerifVoice m_serifVoice = new SerifVoice();


    /// <summary>
    /// The BGM playing when the popup loaded, replayed on skip or close unless it is NONE.
    /// </summary>
    private SoundManager.BGM_IDS m_before_bgm;


    private List<s_manga_sound_info.Record> soundInfos;

    private FadeState m_fadeState = FadeState.None;

    const float PLAY_SOUND_DELAY = 0.25f;
    const float PLAY_SOUND_DELAY_ON_FADE = 2f;
    /// <summary>
    /// When above zero, PopupUpdate counts it down and then plays all sound for the current page;
    /// set to 0.25 s on a plain page turn and 2 s after a fade.
    /// </summary>
    float m_play_se_delay_time = 0f;
    /// <summary>
    /// All plays BGM, effect and voice; Se plays effect and voice; Bgm plays only BGM; SeOnNext
    /// plays only the record's on-next effect.
    /// </summary>
    private enum SoundPlayType {
        All,
        Se,
        Bgm,
        SeOnNext,
    }

    private int MaxPage
    {
        get
        {
            // Equals the page count, for example 5 for five content names, or 0 when nothing was
            // loaded.
            return ( this.m_autoScrollModel.maxIndex <= 0 ) ? 0 : this.m_autoScrollModel.maxIndex;
        }
    }
    private int CurrentPage
    {
        get
        {
            // Converts the 0-based index to the displayed 1-based page, so index 0 shows 1; shows
            // 0 when there are no pages.
            return ( this.m_autoScrollModel.maxIndex <= 0 ) ? 0 : this.m_autoScrollModel.index + 1;
        }
    }

    //----- method -----
    public override IEnumerator Load(params object[] _param)
    {
        this.m_autoScrollModel.animationCurve = m_animationCurve;
        this.m_autoScrollModel.onceSec = m_onceSec;

        this.m_param = _param.GetDataFromObjectArray<Param>(0);
        if( this.m_contentPivot != null && this.m_param != null && !NullCheckUtil.IsNullOrEmpty_Collection( this.m_param.contentNames ) )
        {
            // Valid indices are 0 to Count - 1.
            this.m_autoScrollModel.maxIndex = this.m_param.contentNames.Count;
            this.m_autoScrollModel.index = 0;

            // Returns at once after starting the async loads; pages appear later as each load
            // finishes.
            yield return this.LoadAndCreateContents();
        }
        else
        {
            this.m_autoScrollModel.maxIndex = 0;
            this.m_autoScrollModel.index = 0;
        }

        // Set after the index is initialised; Move positions the pivot during a scroll and Moved
        // opens the page once it stops.
        this.m_autoScrollModel.cb_onChangeNormalize = p => Move(p);
        this.m_autoScrollModel.cb_onEndMove = () => Moved();

        UpdatePageText();
        UpdateMaxPageText();

        UpdatePrevButtonActive();

        // Load. 
        m_before_bgm = SoundManager.Instance.GetCurrentBgmId();
        soundInfos = StaticTextLoader.GetMangaSeInfos(m_param.mangaId);

        List<string> voiceList = new List<string>();
        // Zero ids mean no sound and are not loaded; each record adds one voice entry in record
        // order.
        foreach( var info in soundInfos )
        {
            if( info.playing_bgm != 0 )
            {
                SoundManager.LoadBgm((SoundManager.BGM_IDS)info.playing_bgm );
            }
            if(info.playing_se != 0) {
                SoundManager.LoadSe((SoundManager.SE_IDS)info.playing_se );
            }
            if(info.playing_se_on_next != 0) {
                SoundManager.LoadSe((SoundManager.SE_IDS)info.playing_se_on_next );
            }

            voiceList.Add( info.playing_voice );
        }

        this.m_serifVoice.StartReadyScenarioVoices( voiceList );

        // Holds the popup's load until every queued sound is ready, so page 1's BGM can start
        // right away.
        yield return new WaitUntil( () => { return SoundManager.IsLoadedAll; } );

        // Only BGM starts here; effects and voice wait for the open animation to end.
        PlayMangaSound( 1, SoundPlayType.Bgm );

        yield return base.Load(_param);
    }

    public override void PopupAwake()
    {
        // Input stays off until OnPopupOpenEnd turns it back on.
        if(m_mainCanvasGroup) {
            m_mainCanvasGroup.interactable = false;
            m_mainCanvasGroup.alpha = 0.0f;
        }
        base.PopupAwake();
    }

    public override void OnPopupOpenEnd()
    {
        if(m_mainCanvasGroup) {
            m_mainCanvasGroup.interactable = true;
       }

        base.OnPopupOpenEnd();

        PlayMangaSound( 1, SoundPlayType.Se );
    }

    private IEnumerator LoadAndCreateContents()
    {
        for(int i = 0; i < this.m_param.contentNames.Count; ++i)
        {
            // A per-iteration copy, so each callback receives its own page index rather than the
            // shared loop variable.
            int index = i;
            // Placeholders make both lists as long as the page count so CreateContent can fill any
            // slot, whatever order loads finish in.
            this.m_contents.Add(null);
            this.m_created.Add(false);
            this.m_pool.Load_Add(
                this.m_param.contentNames[i],
                CONTENT_PATH,
                this.m_param.contentNames[i]
            );

            m_pool.GetAsync(
                this.m_param.contentNames[i],
                _asset => CreateContent(index, _asset)
           );
        }

        yield break;
    }

    void CreateContent(int _key, MultipleImageContent _asset)
    {
        this.m_contents[_key] = GameObject.Instantiate(_asset, this.m_contentPivot);
        this.m_contents[_key].gameObject.SetLayerRecursively(this.m_contentPivot.gameObject.layer);
        // Page n sits at cellSize * n, e.g. page index 2 at x = 1572.
        this.m_contents[_key].transform.localPosition = new Vector3(this.m_cellSize * _key, 0.0f); //なぜかZが変わってる？
        this.m_created[_key] = true;
    }

    public override IEnumerator Dispose()
    {
        // Pages whose load never finished are null and skipped.
        foreach(MultipleImageContent content in this.m_contents)
        {
            if(content) Destroy(content.gameObject);
        }
        this.m_contents.Clear();
        this.m_pool.UnLoad();
        

        // Unloads every scenario-type effect, not only those this popup preloaded.
        var unloadList = StaticTextLoader.GetSeTypeData( SoundManager.SE_TYPE.SE_TYPE_SCENARIO );
        foreach( var info in unloadList ) {
            SoundManager.UnLoadSe((SoundManager.SE_IDS)info.id );
        }

        foreach(var info in soundInfos) {
            if(info.playing_bgm != 0)  {
                // BGM listed in NO_UNLOAD_BGM_IDS stays loaded.
                if( SoundManager.NO_UNLOAD_BGM_IDS.IndexOf( (SoundManager.BGM_IDS)info.playing_bgm ) < 0 ) {
                    SoundManager.UnLoadBgm((SoundManager.BGM_IDS)info.playing_bgm );
                }
            }
        }

        this.m_serifVoice.UnloadAll();

        yield return base.Dispose();
    }

    public override void PopupUpdate()
    {
        if( m_play_se_delay_time > 0.0f ) {
            m_play_se_delay_time -= Time.deltaTime;
            if( m_play_se_delay_time <= 0.0f ) {
                m_play_se_delay_time = 0.0f;
                PlayMangaSound( m_autoScrollModel.index + 1, SoundPlayType.All );
            }
        }

        switch( m_fadeState ) {
            case FadeState.Out: {
                // Until the animator has entered the fade-out state there is nothing to check.
                if( !m_anmFade.GetCurrentAnimatorStateInfo( 0 ).IsName( "Scenario_FadeOut" ) ) { break; }

                // Only the first record for the current page with a non-zero on-next effect is
                // checked.
                bool is_se_playing = false;
                foreach( var v in soundInfos ) {
                    if( v.page_index == m_autoScrollModel.index + 1 ) {
                        if( v.playing_se_on_next != 0 ) {
                            is_se_playing = SoundManager.Instance.IsSePlaying((SoundManager.SE_IDS)v.playing_se_on_next );
                            break;
                        }
                    }
                }

                // normalizedTime above 1 means the clip has played through; both it and the effect
                // must be done before the page changes behind the fade.
                if( m_anmFade.GetCurrentAnimatorStateInfo( 0 ).normalizedTime > 1.0f && !is_se_playing ) {
                    this.m_autoScrollModel.index++;
                    UpdatePageText();

                    m_anmFade.SetTrigger( "Scenario_FadeIn" );
                    m_fadeState = FadeState.In;

                    // The new page's BGM starts now; its effects and voice follow after the 2 s
                    // delay.
                    PlayMangaSound( m_autoScrollModel.index + 1, SoundPlayType.Bgm );
                    m_play_se_delay_time = PLAY_SOUND_DELAY_ON_FADE;
                }
            }
            break;
            case FadeState.In: {
                if( !m_anmFade.GetCurrentAnimatorStateInfo( 0 ).IsName( "Scenario_FadeIn" ) ) { break; }
                // Once fade-in completes the overlay is hidden and the buttons return.
                if( m_anmFade.GetCurrentAnimatorStateInfo( 0 ).normalizedTime > 1.0f ) {
                    m_fadeState = FadeState.None;
                    m_anmFade.gameObject.SetActiveWhenNeeded( false );
                    SetActiveNextButton( true );
                    UpdatePrevButtonActive();
                }
            }

            break;
        }


        // Advances the scroll model, which calls Move and Moved through the callbacks set in Load.
        this.m_autoScrollModel.Update();

        base.PopupUpdate();
    }

    public void Next()
    {
        if(this.m_autoScrollModel.moving){ return; }
        if(this.m_waitContent){ return; }

        // Taken before the index changes: with 3 pages, index 2 gives true.
        bool bIsEndIndex = (m_autoScrollModel.index >= m_autoScrollModel.maxIndex - 1);

        s_manga_sound_info.Record record = null;
        foreach( var v in soundInfos ) {
            if( v.page_index == m_autoScrollModel.index + 1 ) {
                record = v;
                break;
            }
        }

        // A record flag of 1 on the current page turns this page change into a fade; PopupUpdate
        // advances the index later.
        if( record != null && record.fade_out_and_fade_in_on_next == 1 ) {
            m_anmFade.gameObject.SetActiveWhenNeeded( true );
            m_fadeState = FadeState.Out;
            SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_OK );
            PlayMangaSound( m_autoScrollModel.index + 1, SoundPlayType.SeOnNext );
            SetActiveNextButton( false );
            SetActivePrevButton( false );
            SoundManager.StopBgm( 4f );
        }
        else {
            // With 3 pages and index 2, index becomes 3, both end checks hold, and the popup
            // closes; from index 1 the turn proceeds normally.
            this.m_autoScrollModel.index++;
            UpdatePageText();

            UpdatePrevButtonActive();

            if(bIsEndIndex && m_autoScrollModel.index >= m_autoScrollModel.maxIndex - 1)
            {
                this.OnPressClose();
            }
            else {
                SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_OK );
                // After the increment, index equals the previous page's 1-based number, so this
                // plays the on-next effect of the page just left.
                PlayMangaSound( m_autoScrollModel.index, SoundPlayType.SeOnNext );
                m_play_se_delay_time = PLAY_SOUND_DELAY;
            }
        }
    }

    public void Prev()
    {
        if(this.m_autoScrollModel.moving){ return; }
        if(this.m_waitContent){ return; }

        // The lower bound relies on UpdatePrevButtonActive hiding the button at index 0.
        this.m_autoScrollModel.index--;
        UpdatePageText();

        UpdatePrevButtonActive();
        SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_CANCEL );
        m_play_se_delay_time = PLAY_SOUND_DELAY;
    }

    /// <summary>
    /// Runs the skip callback, closes, then restores the BGM recorded at load.
    /// </summary>
    public void OnPressSkip()
    {
        if(this.m_autoScrollModel.moving){ return ; }
        m_param.onPressSkip.Execute_Action();
        PopupManager.Instance.Close(this);

        SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_OK );
        if( m_before_bgm != SoundManager.BGM_IDS.NONE ) {
            SoundManager.PlayBgmWithIntro( m_before_bgm );
        }
    }
    /// <summary>
    /// Also reached from Next when moving past the last page.
    /// </summary>
    public void OnPressClose()
    {
        if(this.m_autoScrollModel.moving){ return ; }
        m_param.onPressClose.Execute_Action();
        PopupManager.Instance.Close(this);

        SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_OK );
        if( m_before_bgm != SoundManager.BGM_IDS.NONE ) {
            SoundManager.PlayBgmWithIntro( m_before_bgm );
        }
    }

    void Move(float _normalize)
    {
        // x = -cellSize * maxIndex * normalize; with 5 pages and normalize 0.2, x = -786, which
        // puts page index 1 at the origin.
        this.m_contentPivot.transform.localPosition = new Vector3(-1.0f * this.m_cellSize * this.m_autoScrollModel.maxIndex * _normalize, 0.0f);
    }

    void Moved()
    {
        // A page that has not loaded yet is not opened and does not block input.
        MultipleImageContent content = this.m_contents[this.m_autoScrollModel.index];
        if(!content) return;
        m_waitContent = true;
        content.OnEnd = () =>
        {
            m_waitContent = false;
            // Cleared inside the handler so it runs only once per opening.
            content.OnEnd = null;
        };
        content.Open();
    }

    void UpdatePageText()
    {
        if(!this.m_pageText) return;
        this.m_pageText.text = this.CurrentPage.ToString();
    }

    void UpdateMaxPageText()
    {
        if( !this.m_maxPageText )
            return;

        // 最大ページ数;
        this.m_maxPageText.text = this.MaxPage.ToString();
    }

    /// <summary>
    /// Fires after the close animation, whichever path closed the popup.
    /// </summary>
    public override void OnPopupCloseEnd()
    {
        if( this.m_param != null )
        {
            this.m_param.onClosed.Execute_Action();
        }
        base.OnPopupCloseEnd();
    }

    protected override bool OnPushBackButton()
    {
        // Closes without the skip or close callbacks and without restoring BGM; returns false in
        // every case.
        if(base.transform.CanCommonPress() == false) { return false; }
        if(this.m_autoScrollModel.moving){ return false; }
        PopupManager.Instance.Close(this);
        return false;
    }

    void UpdatePrevButtonActive()
    {
        SetActivePrevButton(
            this.m_autoScrollModel.index > 0
        );
    }

    private void SetActivePrevButton( bool _active )
    {
        if (!this.m_prevButton )
            return;

        this.m_prevButton.SetActiveWhenNeeded( _active );
    }

    private void SetActiveNextButton( bool _active )
    {
        if( !this.m_nextButton )
            return;

        this.m_nextButton.SetActiveWhenNeeded( _active );
    }

    /// <summary>
    /// Every record matching the page is processed; in All or Bgm mode a record with no BGM stops
    /// the current BGM over 1 s, and a page with no record changes nothing.
    /// </summary>
    private void PlayMangaSound( int page_index, SoundPlayType type = SoundPlayType.All ) { //1オリジンのpage要求.
        foreach( var info in soundInfos ) {
            if( info.page_index == page_index ) {
                if( type == SoundPlayType.SeOnNext ) {
                    if(info.playing_se_on_next != 0) {
                        SoundManager.PlaySe((SoundManager.SE_IDS)info.playing_se_on_next );
                    }
                    continue;
                }

                if( type != SoundPlayType.Se ) {
                    if( info.playing_bgm != 0 ) {
                        SoundManager.PlayBgmWithIntro((SoundManager.BGM_IDS)info.playing_bgm );
                    }
                    else {
                        SoundManager.StopBgm( 1f );
                    }
                }

                if( type != SoundPlayType.Bgm ) {
                    if(info.playing_se != 0) {
                        SoundManager.PlaySe((SoundManager.SE_IDS)info.playing_se );
                    }
                }

                if( type == SoundPlayType.All || type == SoundPlayType.Se ) {
                    this.m_serifVoice.Play( info.playing_voice, false );
                }
            }
        }
    }
}
