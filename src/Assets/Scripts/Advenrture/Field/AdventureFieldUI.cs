/*
 * Presents adventure messages. AsyncInit loads the message window prefab and the talker portraits
 * side by side and calls its callback once both are done. ChangeMessage writes the text and shows
 * the window with the speaker's portrait, and the next button feeds cb_onPress only while
 * isEnableInputs is on. Disabling the object or calling OnEnd clears the text and closes the
 * window, and portraits live in a pool that is unloaded on destroy.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 冒険抽象化UI
/// </summary>
public class AdventureFieldUI : MonoBehaviour
{
    private bool mIsEnableInputs = false;
    private AdventureMessageWindow m_window;
    [SerializeField]
    private CustomUButton m_nextButton;
    [SerializeField]
    private Transform m_windowParent;
    public Action cb_onPress { get; set; }

    /// <summary>
    /// 入力受付可能なフラグ
    /// </summary>
    public bool isEnableInputs
    {
        get
        {
            return mIsEnableInputs;
        }
        set
        {
            mIsEnableInputs = value;
            // Button interactivity mirrors the flag, so the button looks disabled whenever presses
            // would be ignored.
            if( m_nextButton != null )
            {
                m_nextButton.interactable = value;
            }
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private void Awake()
    {
        // The window usually does not exist yet at this point, so this call has no effect until
        // AsyncInit has created it.
        SetActiveMessageWindow( false , null );
        if( m_nextButton != null )
        {
            m_nextButton.interactable = isEnableInputs;
        }
    }

    bool m_createdWindow;
    bool m_loadedTalkers;
    /// <summary>
    /// 非同期初期化
    /// </summary>
    public void AsyncInit( List<int> _talkerIds , Action _onEnd )
    {
        // Two flags track the window and the portraits; whichever part finishes last sees both set
        // and runs _onEnd.
        m_createdWindow = false;
        m_loadedTalkers = false;
        // An existing window is reused, so later calls only reload portraits.
        if( !m_window )
        {
            StaticResourcePool.GetAsync_GameObject( "Prefabs" , "AdventureMessageWindow" ,
                ( _gameObject ) =>
                {
                    // The component may be destroyed before the prefab arrives; Unity's bool test
                    // catches that case.
                    if( !this ) { return; }
                    if( !gameObject ) { return; }
                    CreateWindow( _gameObject );

                    m_createdWindow = true;
                    if( !( m_loadedTalkers && m_createdWindow ) ) { return; }
                    NullCheckUtil.Execute_Action( _onEnd );
                }
                );
        }
        else
        {
            m_createdWindow = true;
        }

        if( _talkerIds == null )
        {
            m_loadedTalkers = true;
            if( !( m_loadedTalkers && m_createdWindow ) ) { return; }
            NullCheckUtil.Execute_Action( _onEnd );
            return;
        }
        int count = 0;
        int maxCount = _talkerIds.Count;
        // An empty id list counts as already loaded.
        if( maxCount <= 0 )
        {
            m_loadedTalkers = true;
            if( !( m_loadedTalkers && m_createdWindow ) ) { return; }
            NullCheckUtil.Execute_Action( _onEnd );
            return;
        }

        foreach( var _id in _talkerIds )
        {
            var talker = StaticTextLoader.GetTalkerData( _id );
            // Each portrait is registered in the pool by talker id and then fetched
            // asynchronously. With 2 ids, the first arrival returns early at count 1 and the
            // second, at count 2, sets m_loadedTalkers.
            m_talkerResource.Load_Add( talker.talker_id , talker.path , talker.name );
            m_talkerResource.GetAsync( talker.talker_id , _sp =>
            {
                if( !this ) { return; }
                if( !gameObject ) { return; }
                count++;
                if( maxCount > count ) { return; }
                m_loadedTalkers = true;
                if( !( m_loadedTalkers && m_createdWindow ) ) { return; }
                NullCheckUtil.Execute_Action( _onEnd );
            } );
        }

        // Covers the case where both parts had already finished by the time the loop ends.
        if( !( m_loadedTalkers && m_createdWindow ) ) { return; }
        NullCheckUtil.Execute_Action( _onEnd );
    }

    /// <summary>
    /// メッセージウィンドウの表示をセット
    /// </summary>
    public void SetActiveMessageWindow( bool _active , Sprite _talkerSprite = null )
    {
        if( !m_window )
        {
            return;
        }
        // The open or cancel sound plays only on a real visibility change, not on repeated calls
        // with the same state.
        if( m_window.gameObject.activeSelf != _active )
        {
            if( _active )
            {
                SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_OPEN );
            }
            else
            {
                SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_CANCEL );
            }
        }
        m_window.SetActive( _active , _talkerSprite );
    }
    private void ChangeMassageAnchor( Vector2 _min , Vector2 _max )
    {
        if( !m_window )
        {
            return;
        }
        m_window.RectTransform.anchorMin = _min;
        m_window.RectTransform.anchorMax = _max;
    }
    public void ChangeMessage( string _message , int _talkerId )
    {
        SetMessage( _message );
        SetActive( true );
        // A talker missing from the pool gives a null sprite, which switches the window to its
        // plain layout.
        SetActiveMessageWindow( true , GetTalkerSprite( _talkerId ) );
    }

    private void SetMessage( string _message )
    {
        if( !m_window )
        {
            return;
        }
        if( !m_window.Text )
        {
            return;
        }
        m_window.Text.text = _message;
    }

    /// <summary>
    /// 入力イベント:次へ
    /// </summary>
    public void OnPressNext()
    {
        if( !isEnableInputs )
        {
            return;
        }
        NullCheckUtil.Execute_Action( cb_onPress );
    }

    /// <summary>
    /// UIの表示をセット
    /// </summary>
    public void SetActive( bool _active )
    {
        if( gameObject.activeSelf != _active )
        {
            gameObject.SetActive( _active );
        }
    }

    void OnDisable()
    {
        // Clearing on disable keeps old text from showing when the UI is shown again.
        SetMessage( string.Empty );
        SetActiveMessageWindow( false , null );
    }
    public void OnEnd()
    {
        SetMessage( string.Empty );
        SetActiveMessageWindow( false , null );
        SetActive( false );
    }
    ResourcePool<int , Sprite> m_talkerResource = new ResourcePool<int , Sprite>();
    Sprite GetTalkerSprite( int _talkerId )
    {
        Sprite sprite = null;
        m_talkerResource.Get( _talkerId , out sprite );
        return sprite;
    }

    void CreateWindow( GameObject _asset )
    {
        if( !this )
        {
            return;
        }
        if( !gameObject )
        {
            return;
        }
        if( m_window )
        {
            return;
        }

        // With a null parent the window is placed at the scene root and the layer copy is skipped.
        var obj = Instantiate( _asset , m_windowParent );
        if( m_windowParent != null )
        {
            GameObjectUtil.SetLayerRecursively( obj , m_windowParent.gameObject.layer );
        }
        m_window = obj.GetComponent<AdventureMessageWindow>();
        // A prefab without AdventureMessageWindow is destroyed, and m_window stays empty.
        if( m_window == null )
        {
            Destroy( obj );
            return;
        }
        m_createdWindow = true;
    }

    void OnDestroy()
    {
        // Releases the portraits loaded in AsyncInit.
        m_talkerResource.UnLoad();
    }
}
