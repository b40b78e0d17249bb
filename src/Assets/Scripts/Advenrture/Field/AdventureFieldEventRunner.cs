/*
 * Runs adventure events on the field. Initialize_Async fills the text replacement words and has
 * the UI load the message window and talker sprites, then Run picks the event's entries and starts
 * the executer. Update pumps the executer each frame, and taps and choices from the UI flow
 * through OnEvent into it. The executer reports back through the nested AdventureCallBack, which
 * shows messages, reads and writes flags on flagManager, and on end hides the UI, drops the back
 * button and raises cb_onEnd. Awake must run before Run so the callback points at this runner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 冒険のフィールドでのAdventureの実行
/// </summary>
public class AdventureFieldEventRunner : BackButtonBaseComponent , IAdventureRunner
{
    [SerializeField]
    private AdventureFieldUI m_ui;
    /// <summary>
    /// Holds the last choice index from OnUISelect until OnEvent forwards it to the executer.
    /// </summary>
    private int mSelectNum;
    /// <summary>
    /// One argument set is shared with the executer across every run, so OverrideArgData changes
    /// reach later messages.
    /// </summary>
    private readonly AdventureTextArgData m_textArgData = new AdventureTextArgData();
    /// <summary>冒険フラグ管理者 </summary>
    public AdventureFlagManager flagManager { get; set; }
    /// <summary>使用するアドベンチャーイベントリスト </summary>
    public AdventureEventData[] adventureEventDatas { get; set; }
    /// <summary>終了時のコールバック </summary>
    public Action<int> cb_onEnd { get; set; }
    /// <summary>イベント実行者 </summary>
    private readonly IAdventureEventExecuter mExecuter = new AdventureEventExecuter();
    /// <summary>コールバック </summary>
    private readonly AdventureCallBack mExecuterCallback = new AdventureCallBack();
    /// <summary>準備中 </summary>
    public bool isPreparation { get { return false; } }
    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize_Async( Action _onEndInitialize , GameData.StageData _stage = null )
    {
        InitializeTextArgData( _stage );

        List<int> talkerIds = null;
        if( adventureEventDatas != null )
        {
            // Distinct positive talker ids are collected so each portrait is loaded once; ids 3,
            // 0, 3, 5 give 3 and 5. A null event list passes null, which the UI treats as nothing
            // to load.
            talkerIds = adventureEventDatas.Where( _item => _item.talkerId > 0 ).Select( _item => _item.talkerId ).Distinct().ToList();
        }

        m_ui.AsyncInit( talkerIds , () =>
        {
            OnEndUIInit( _onEndInitialize );
        } );
    }
    private void OnEndUIInit( Action _onEndInitialize )
    {
        // The UI stays hidden after loading and only appears when ChangeMessage shows the first
        // message.
        m_ui.SetActive( false );

        NullCheckUtil.Execute_Action( _onEndInitialize );
    }
    /// <summary>
    /// 入力通知
    /// </summary>
    /// <param name="eventName"></param>
    public void OnEvent( string eventName )
    {
        switch( eventName )
        {
            case "UISelect":
                {
                    mExecuter.OnEvent_Select( mSelectNum );
                }
                break;
            case "UITap":
                {
                    mExecuter.OnEvent_Tap();
                }
                break;
        }
    }
    /// <summary>
    /// イベントIDチェック
    /// </summary>
    /// <param name="eventID"></param>
    /// <returns></returns>
    public bool IsValidEventId( int eventID )
    {
        // adventureEventDatas must be set before this call, because Where is applied to it
        // directly.
        AdventureEventData[] datas =
            adventureEventDatas.Where( _item => _item.eventID == eventID ).ToArray();
        return !NullCheckUtil.IsNullOrEmpty_Collection( datas );
    }
    /// <summary>
    /// 実行
    /// </summary>
    /// <param name="eventID"></param>
    public void Run( int eventID )
    {
        AdventureEventData[] datas =
            adventureEventDatas.Where( _item => _item.eventID == eventID ).ToArray();
        // The executer gets the data, arguments and callback again on each run, so a new event
        // replaces the previous one's entries.
        mExecuter.adventureEventData = datas;
        mExecuter.adventureTextArgData = m_textArgData;
        mExecuter.callBack = mExecuterCallback;

        // Registering before Start keeps the order with OnEnd, which removes the button, even if
        // the event ends inside Start.
        AddBackButton( false );
        // With no matching entries the executer is still started, using -1 as the message id.
        // Otherwise the first matching entry's messageID is the start point.
        if( NullCheckUtil.IsNullOrEmpty_Collection( datas ) )
        {
            mExecuter.Start( eventID , -1 );
        }
        else
        {
            mExecuter.Start( eventID , datas.First().messageID );
        }

        if( m_ui )
        {
            m_ui.isEnableInputs = true;
        }
    }

    /// <summary>
    /// 更新
    /// </summary>
    public void Update()
    {
        if( mExecuter == null )
        {
            return;
        }

        mExecuter.Update();
    }
    /// <summary>
    /// 起動
    /// </summary>
    private void Awake()
    {
        // Points the callback at this runner and routes UI presses to OnUITap; both must be set
        // before Run so executer output and taps reach this object.
        mExecuterCallback.fieldRunner = this;
        if( m_ui )
        {
            m_ui.cb_onPress = OnUITap;
        }
    }
    /// <summary>
    /// テキスト差し込み用引数リストの初期化
    /// </summary>
    private void InitializeTextArgData( GameData.StageData _stageData )
    {
        // With a stage, only the area, chapter and stage names are filled. Without one, only the
        // three asset slots are blanked, so each branch leaves the other slots as they were.
        if( _stageData != null )
        {
            var oText = StaticTextLoader.GetAreaText( _stageData.areaId );
            var tText = StaticTextLoader.GetChapterText( _stageData.chapterId );
            var sText = StaticTextLoader.GetStageText( _stageData.stageId );
            m_textArgData[ AdventureTextArgData.eFormatArg.AreaName ] = oText.name;
            m_textArgData[ AdventureTextArgData.eFormatArg.ChapterName ] = tText.name;
            m_textArgData[ AdventureTextArgData.eFormatArg.StageName ] = sText.name;
        }
        else
        {
            m_textArgData[ AdventureTextArgData.eFormatArg.AssetName ] = string.Empty;
            m_textArgData[ AdventureTextArgData.eFormatArg.AssetCount ] = string.Empty;
            m_textArgData[ AdventureTextArgData.eFormatArg.AssetNameWithCount ] = string.Empty;
        }
    }

    /// <summary>
    /// UI側からの選択結果通知
    /// </summary>
    public void OnUISelect( int _selectNum )
    {
        mSelectNum = _selectNum;
        OnEvent( "UISelect" );
    }

    /// <summary>
    /// UI側からの次へ進む通知
    /// </summary>
    public void OnUITap()
    {
        OnEvent( "UITap" );
    }
    /// <summary>
    /// 書き換えテキストの上書き
    /// </summary>
    public void OverrideArgData( AdventureTextArgData.eFormatArg _targetFormat , string _content )
    {
        // Lets callers fill slots such as the asset name or count before or during a run.
        m_textArgData[ _targetFormat ] = _content;
    }
    void OnDestroy()
    {
        // Unregisters the back button in case the object is destroyed mid-event.
        RemoveBackButton();
    }

    #region BackButtonBaseComponentより継承
    /// <summary>
    /// 戻るボタンが押された時
    /// </summary>
    /// <returns>上位階層に戻るボタンの処理を伝搬するかどうか</returns>
    protected override bool OnPushBackButton()
    {
        // Stops the executer before passing the back press up to the base class.
        mExecuter.Stop();
        return base.OnPushBackButton();
    }
    /// <summary>
    /// 戻るボタンを使用できるかどうか
    /// </summary>
    /// <returns>使用できる: true 使用できない: false</returns>
    protected override bool BackButtonInputEnable()
    {
        // The back button is honoured only while an event is executing, inputs are on (or there is
        // no UI), and the base class allows it.
        bool executing = mExecuter.IsExecuting;
        bool enableInput = m_ui == null || m_ui.isEnableInputs;
        bool baseInput = base.BackButtonInputEnable();
        return executing && enableInput && baseInput;
    }
    #endregion

    /// <summary>
    /// アドベンチャーイベントのコールバック
    /// </summary>
    internal class AdventureCallBack : IAdventureEventCallBack
    {
        public AdventureCallBack() { }
        public AdventureCallBack( AdventureFieldEventRunner _fieldRunner )
        {
            fieldRunner = _fieldRunner;
        }
        /// <summary>
        /// 冒険のフィールドでのAdventureの実行
        /// </summary>
        public AdventureFieldEventRunner fieldRunner { get; set; }
        /// <summary>
        /// フラグチェック
        /// </summary>
        public bool FlagCheck( string flagName )
        {
            if( fieldRunner == null )
            {
                // With no runner or no flag manager every check fails, even for an empty name.
                // When both are present, an empty name passes.
                return false;
            }
            if( fieldRunner.flagManager == null )
            {
                return false;
            }
            if( string.IsNullOrEmpty( flagName ) )
            {
                return true;
            }
            return fieldRunner.flagManager.CheckFlag( flagName );
        }
        public void FlagSet( string flagName , bool value )
        {
            if( string.IsNullOrEmpty( flagName ) )
            {
                return;
            }
            if( fieldRunner.flagManager == null )
            {
                return;
            }
            fieldRunner.flagManager.SetFlag( flagName , value );
        }
        public void GetItemData( string itemIDStr ) { }

        public void OnEnd( int returnOption )
        {
            if( fieldRunner == null )
            {
                return;
            }
            if( fieldRunner.m_ui )
            {
                // Inputs are turned off before hiding, so later presses on the next button are
                // ignored.
                fieldRunner.m_ui.isEnableInputs = false;
                fieldRunner.m_ui.SetActive( false );
            }
            fieldRunner.RemoveBackButton();
            // The executer's returnOption is passed straight on to cb_onEnd.
            NullCheckUtil.Execute_Action( fieldRunner.cb_onEnd , returnOption );
        }
        public void ShowMessage( string message , string[] optionMessages = null , int talkerId = 0 )
        {
            if( fieldRunner == null )
            {
                return;
            }
            string targetMessage = message;
            // Options are appended on a new line, each followed by four spaces; message "Go?" with
            // options "Yes" and "No" gives "Go?\nYes    No    ".
            if( !NullCheckUtil.IsNullOrEmpty_Collection( optionMessages ) )
            {
                targetMessage += "\n";
                foreach( var item in optionMessages )
                {
                    targetMessage += item + "    ";
                }
            }
            if( talkerId > 0 )
            {
                var talker = StaticTextLoader.GetTalkerData( talkerId );
                // The name line is prepended only when the loader returns data with the same id.
                if( talker.talker_id == talkerId )
                {
                    targetMessage = talker.talker_name + "\n" + targetMessage;
                }
            }

            if( fieldRunner.m_ui )
            {
                // talkerId is passed on so the UI can pick the matching portrait loaded during
                // initialization.
                fieldRunner.m_ui.ChangeMessage( targetMessage , talkerId );
            }
        }
        public void WaitInput()
        {
            if( fieldRunner == null )
            {
                return;
            }
            Debug.Log( "入力待機開始通知" );
        }
        public void WaitSelect()
        {
            if( fieldRunner == null )
            {
                return;
            }
            Debug.Log( "選択待機開始通知" );
        }

        public void OnGetItem( int optionInt ) { }

        public void OnGetCharacter( int optionInt ) { }

        public void OpenMessage() { }

        public void CloseMessage() { }

        ~AdventureCallBack()
        {
            fieldRunner = null;
        }
    }
}
