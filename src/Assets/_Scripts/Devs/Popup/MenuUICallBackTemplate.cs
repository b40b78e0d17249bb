/*
 * Opens the treasure map popup and, once an owned item is chosen, sends the player into the main
 * game at the stage where that item is used. If a stage exploration is in progress, a warning
 * popup with OK/Cancel appears first, and the move happens only on OK. On both paths the caller's
 * _changeOtherSceneBefore action runs just before the stage ids are written into
 * StaticMainGameInputData and the MainGame scene is requested.
 */
using System;

public static class MenuUICallBackTemplate
{
    static string STOP_FIELD_AND_GO_TREASURE_KEY = "StopFieldAndGoTreasure";
    static string[] STOP_FIELD_AND_GO_TREASURE_WARNING_KEY = new string[]
    {
        "StopFieldAndGoTreasure"
    };
    /// <summary>
    /// One voice player shared by every call, since the class is static.
    /// </summary>
    static SerifVoice m_system_voice = new SerifVoice();

    // 宝の地図を使用する
    public static void RequestGoTreasure( Action _changeOtherSceneBefore )
    {
        PopupManager.Instance.Open<Popup_TreasureHunt>(
            new Action<int>( _itemId =>
            {
                UserData.UserItem item = DB.GetUserItemData( _itemId );
                // アイテムを持っていない
                // もしくは
                // 使用アイテム無しで呼び出されているので、何もしない
                if ( ( item == null ) || ( item.amount <= 0 ) ) return;

                GameData.StageData itemUseStage = DB.FindUseItemStage( _itemId );
                // 該当アイテムを使用する場所が見つからなかったので、何もしない
                if ( ( itemUseStage == null ) || ( itemUseStage.stageId <= 0 ) ) return;

                // 探索中でなければ、遷移実行
                if ( DB.mUserStageProgress == null )
                {
                    NullCheckUtil.Execute_Action( _changeOtherSceneBefore );

                    ChangeToMapUseStage( itemUseStage );
                    return;
                }

                // 探索中なので、警告ポップアップを出して、OKが押されたら、遷移実行
                OpenPopupStopStageWarning(
                    () =>
                    {
                        NullCheckUtil.Execute_Action( _changeOtherSceneBefore );

                        ChangeToMapUseStage( itemUseStage );
                    } );
            } ) );
    }

    static void ChangeToMapUseStage( int _stageId )
    {
        GameData.StageData stage = DB.GetStageData( _stageId );
        ChangeToMapUseStage( stage );
    }

    /// <summary>
    /// The stage ids must be written before ChangeScene so the main game starts on this stage.
    /// Clearing mUserStageProgress drops the exploration in progress.
    /// </summary>
    static void ChangeToMapUseStage( GameData.StageData _stageData )
    {
        // 対象のステージで冒険
        StaticMainGameInputData.worldId = _stageData.worldId;
        StaticMainGameInputData.areaId = _stageData.areaId;
        StaticMainGameInputData.chapterId = _stageData.chapterId;
        StaticMainGameInputData.stageId = _stageData.stageId;
        DB.mUserStageProgress = null;
        Singleton<SceneManager>.Instance.ChangeScene( SceneManager.eScene.MainGame );
    }

    // 移動すると探索中のマップには戻らなくなる警告を開く
    static void OpenPopupStopStageWarning( Action _onSelectOk )
    {
        m_system_voice.Play( ( int ) SoundManager.VOICE_IDS.VOICE_SYSTEM_WARNING1, SerifVoice.VoiceType.system_voice );

        s_window_text.Record s_window_text_record = StaticTextLoader.GetWindowText( STOP_FIELD_AND_GO_TREASURE_KEY );
        // Created before the popup opens so both button lambdas can capture it. It is then given
        // the value returned by Open, so Close( handler ) refers to this popup.
        PopupQueHander handler = new PopupQueHander();
        Popup_Common.PopupCommonParam window_param = new Popup_Common.PopupCommonParam()
        {
            bottomWarningContent = StaticTextLoader.GetBranchText( STOP_FIELD_AND_GO_TREASURE_WARNING_KEY ),
            enableWarningIcon = true,
            title = ( s_window_text_record.title == null ) ? String.Empty : s_window_text_record.title,
            content = ( s_window_text_record.content == null ) ? String.Empty : s_window_text_record.content,
            buttonType = Popup_Common.eButtonType.OkCancel,
            onPressCancel = () =>
            {
                PopupManager.Instance.Close( handler );
            },
            onPressOk = () =>
            {
                // OK closes the warning before running _onSelectOk; Cancel only closes it.
                PopupManager.Instance.Close( handler );
                NullCheckUtil.Execute_Action( _onSelectOk );
            },
        };
        handler.OverrideQue( PopupManager.Instance.Open<Popup_Common>( window_param ) );
    }
}
