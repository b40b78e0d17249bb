/*
 * Side menu view whose buttons each play a press sound, usually followed by a system voice, and
 * then invoke a public Action that the owner assigns. Every handler returns early while
 * activeInput is false. Open refreshes two notice badges: Gacha when DB allows an ad-based draw,
 * and Book when an unclaimed unit-get present condition is met. A right flick and the back button
 * both route to OnPressClose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameClass;

public class MenuUIView : MenuUIViewBase
{
    /// <summary>
    /// Keys for the buttons registered in Start. SetActiveNotice uses them to pick which badge to
    /// toggle.
    /// </summary>
    private enum eButtonObjKey
    {
        Home,
        Title,
        Notice,
        GiftBox,
        Gacha,
        Tool,
        Adventure,
        Map,
        Party,
        Shop,
        Setting,
        Book,
        Help
    }

    /// <summary> 押された時のコールバック ( 閉じる ) </summary>
    public Action onPressClose = null;
    /// <summary> 押された時のコールバック ( ホーム ) </summary>
    public Action onPressHome = null;
    /// <summary> 押された時のコールバック ( おしらせ ) </summary>
    public Action onPressNotice = null;
    /// <summary> 押された時のコールバック ( プレゼント ) </summary>
    public Action onPressGift = null;
    /// <summary> 押された時のコールバック ( たまごぽん ) </summary>
    public Action onPressGacha = null;
    /// <summary> 押された時のコールバック ( ツール ) </summary>
    public Action onPressTools = null;
    /// <summary> 押された時のコールバック ( ぼうけん ) </summary>
    public Action onPressAdventure = null;
    /// <summary> 押された時のコールバック ( ちずのさとり ) </summary>
    public Action onPressMap = null;
    /// <summary> 押された時のコールバック ( パーティー管理 ) </summary>
    public Action onPressParty = null;
    /// <summary> 押された時のコールバック ( しょうてん ) </summary>
    public Action onPressShop = null;
    /// <summary> 押された時のコールバック ( ずかん ) </summary>
    public Action onPressBook = null;
    /// <summary> 押された時のコールバック ( せってい ) </summary>
    public Action onPressSettings = null;
    /// <summary> 押された時のコールバック ( ヘルプ ) </summary>
    public Action onPressHelp = null;

    SerifVoice m_system_voice = new SerifVoice();

    // ----------------------------------------

    void Start()
    {
        // Builds the button lookup from the "Pivot/Pivot" child, keyed by eButtonObjKey, which the
        // SetActiveNotice calls in Open rely on.
        this.InitializeButtonDictionary<eButtonObjKey>( transform.Find( "Pivot/Pivot" ) );
    }

    /// <summary>
    /// Badges are recomputed on every Open, after base.Open, so they reflect the DB state at that
    /// moment.
    /// </summary>
    public override void Open()
    {
        base.Open();

        // The gacha badge is shown only when DB reports that an ad draw is possible for the gold
        // gachas.
        this.SetActiveNotice<eButtonObjKey>( eButtonObjKey.Gacha, DB.IsCanDrawGachaByAd( DB.GetGoldGachas() ) );

        // ●ずかんのプレゼント状態が『受取可能』かチェックに関するコード (入手したユニット / ジョブの条件チェック)
        int have_count = ( DB.mUserUnit != null ) ? DB.mUserUnit.Length : 0;

        // ボタン下部の❗を表示するか
        SystemData.PresentCondition condition = DB.mPresentCondition.FirstOrDefault
        (
            x => x.type == eConditionPresentType.UnitGet &&     // 入手したユニット / ジョブ
                 x.amount <= have_count &&                      // 登録数
                 !x.isReceived                                  // 未受け取り
        );
        // A condition counts when its amount is at most the owned unit count. With 12 units owned,
        // an unreceived UnitGet condition for 10 lights the badge, while one for 15 does not. A
        // null mUserUnit counts as 0.
        this.SetActiveNotice<eButtonObjKey>( eButtonObjKey.Book, condition != null );
    }

    // ----------------------------------------

    public void OnPressHome()
    {
        // Every handler checks activeInput before anything else, including sounds, so ignored
        // presses are silent.
        if ( !activeInput ) return;

        this.PlayPressSound();

        NullCheckUtil.Execute_Action( onPressHome );
    }

    public void OnPressClose()
    {
        // Unlike the other buttons, closing plays no press sound.
        if ( !activeInput ) return;

        // なんかここにサウンドを再生するとメモリ溜まる
        NullCheckUtil.Execute_Action( onPressClose );
    }

    public void OnPressNotice()
    {
        if ( !activeInput ) return;

        this.PlayPressSound();

        // ボイス (([351]お知らせを見る))
        m_system_voice.Play( ( int )SoundManager.VOICE_IDS.VOICE_SYSTEM_INFO, SerifVoice.VoiceType.system_voice );

        NullCheckUtil.Execute_Action( onPressNotice );
    }

    public void OnPressGift()
    {
        if ( !activeInput ) return;

        this.PlayPressSound();

        // ボイス (([261]プレゼントボックスを開く))
        m_system_voice.Play( ( int )SoundManager.VOICE_IDS.VOICE_SYSTEM_PRESENT, SerifVoice.VoiceType.system_voice );

        NullCheckUtil.Execute_Action( onPressGift );
    }

    /// <summary>
    /// Passes two voice ids to PlayRandom instead of playing a fixed voice. Map, Party, Shop and
    /// Book do the same with their own pairs.
    /// </summary>
    public void OnPressGacha()
    {
        if ( !activeInput ) return;

        this.PlayPressSound();

        // ボイス (([241]たまごぽんを開く/[250]たまごぽんを開く))
        m_system_voice.PlayRandom
        (
            new List<SoundManager.VOICE_IDS>
            {
                SoundManager.VOICE_IDS.VOICE_SYSTEM_TAMAGOPON1,
                SoundManager.VOICE_IDS.VOICE_SYSTEM_TAMAGOPON2,
            }
        );

        NullCheckUtil.Execute_Action( onPressGacha );
    }

    public void OnPressTools()
    {
        if ( !activeInput ) return;

        this.PlayPressSound();

        // ボイス (([141]コマンド設定))
        m_system_voice.Play( ( int )SoundManager.VOICE_IDS.VOICE_SYSTEM_COMMAND_SETTING1, SerifVoice.VoiceType.system_voice );

        NullCheckUtil.Execute_Action( onPressTools );
    }

    /// <summary>
    /// Plays only the press sound; no voice is played here.
    /// </summary>
    public void OnPressAdventure()
    {
        if ( !activeInput ) return;

        this.PlayPressSound();

        // ボイス ( 未使用 ( [ - ]冒険再ボタンを再生 ) )

        NullCheckUtil.Execute_Action( onPressAdventure );
    }

    public void OnPressMap()
    {
        if ( !activeInput ) return;

        this.PlayPressSound();

        // ボイス (([621]宝探しを開く/[631]宝探しを開く))
        m_system_voice.PlayRandom
        (
            new List<SoundManager.VOICE_IDS>
            {
                SoundManager.VOICE_IDS.VOICE_SYSTEM_TREASURE_HUNT1,
                SoundManager.VOICE_IDS.VOICE_SYSTEM_TREASURE_HUNT2,
            }
        );

        NullCheckUtil.Execute_Action( onPressMap );
    }

    public void OnPressParty()
    {
        if ( !activeInput ) return;

        this.PlayPressSound();

        // ボイス (([411]パーティ設定を開く/[421]パーティ設定を開く))
        m_system_voice.PlayRandom
        (
            new List<SoundManager.VOICE_IDS>
            {
                SoundManager.VOICE_IDS.VOICE_SYSTEM_PARTY1,
                SoundManager.VOICE_IDS.VOICE_SYSTEM_PARTY2,
            }
        );

        NullCheckUtil.Execute_Action( onPressParty );
    }

    public void OnPressShop()
    {
        if ( !activeInput ) return;

        this.PlayPressSound();

        // ボイス (([331]お買い物を開く/[341]お買い物を開く))
        m_system_voice.PlayRandom
        (
            new List<SoundManager.VOICE_IDS>
            {
                SoundManager.VOICE_IDS.VOICE_SYSTEM_SHOP1,
                SoundManager.VOICE_IDS.VOICE_SYSTEM_SHOP2,
            }
        );

        NullCheckUtil.Execute_Action( onPressShop );
    }

    public void OnPressBook()
    {
        if ( !activeInput ) return;

        this.PlayPressSound();

        // ボイス (([71]仲間図鑑を開く/[81]仲間図鑑を開く))
        m_system_voice.PlayRandom
        (
            new List<SoundManager.VOICE_IDS>
            {
                SoundManager.VOICE_IDS.VOICE_SYSTEM_ILLUST1,
                SoundManager.VOICE_IDS.VOICE_SYSTEM_ILLUST2,
            }
        );

        NullCheckUtil.Execute_Action( onPressBook );
    }

    public void OnPressSettings()
    {
        if ( !activeInput ) return;

        this.PlayPressSound();

        // ボイス (([211]設定を変更する))
        m_system_voice.Play( ( int )SoundManager.VOICE_IDS.VOICE_SYSTEM_SETTING, SerifVoice.VoiceType.system_voice );

        NullCheckUtil.Execute_Action( onPressSettings );
    }

    public void OnPressHelp()
    {
        if ( !activeInput ) return;

        this.PlayPressSound();

        // ボイス (([221]ヘルプを参照する))
        m_system_voice.Play( ( int )SoundManager.VOICE_IDS.VOICE_SYSTEM_HELP, SerifVoice.VoiceType.system_voice );

        NullCheckUtil.Execute_Action( onPressHelp );
    }

    // ----------------------------------------Gesture

    /// <summary>
    /// OnFlickRight.
    /// </summary>
    protected override void OnFlickRight()
    {
        // Checked here as well as in OnPressClose so that base.OnFlickRight is also skipped while
        // input is inactive.
        if ( !activeInput ) return;

        base.OnFlickRight();

        this.OnPressClose();
    }

    /// <summary>
    /// OnPushBackButton.
    /// </summary>
    /// <returns></returns>
    protected override bool OnPushBackButton()
    {
        // There is no activeInput check here, so base.OnPushBackButton always runs, while
        // OnPressClose still ignores the press when input is inactive. The result is always false.
        base.OnPushBackButton();

        this.OnPressClose();

        return false;
    }
}
