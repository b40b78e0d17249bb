/*
 * Shows a daily-limited ad-reward offer and runs the reward request after the ad. UpdateUi resets
 * the local play count once updateSec has passed, then fills the texts and closes the popup when
 * no plays remain. Pressing play mutes BGM and starts an ad movie; a finished ad sets the state to
 * Request, and the next Update restores BGM and sends a PRESENT_TV request built from the pre-ad
 * play count and server time. The network callback closes the popup and, if reward assets came
 * back, shows the first one before opening either a new copy of this popup or the inactive
 * variant. The finish action given to Load runs when the popup finishes closing.
 */
using System.Collections;
using UnityEngine;

public class Popup_LuckyChance_TV : PopupBase
{
    [SerializeField]
    TMPro.TextMeshProUGUI m_TxtDesc;
    [SerializeField]
    TMPro.TextMeshProUGUI m_TxtWarning;
    [SerializeField]
    TMPro.TextMeshProUGUI m_TxtRestCount;

    public enum eState{
        StandBy = 0,
        PlayAd,
        Request,
        RequestWait,
        Result,
        Close,
    }
    /// <summary>
    /// Gates input: play is accepted only in StandBy, and Update acts on Request once because it
    /// moves straight to RequestWait.
    /// </summary>
    eState m_eState = eState.StandBy;

    System.Action m_onFinish = null;
    
    readonly string TV_MAIN_ACTIVE_TXT_KEY = "TvTextMain_Active";
    readonly string TV_MAIN_WARNING_TXT_KEY = "TvTextMain_Warning";

    /// <summary>
    /// Saved before the ad mutes BGM; restored on skip or in Update before the request is sent.
    /// </summary>
    float m_before_bgm_vol = 1.0f;

    public override IEnumerator Load( params object[] _param )
    {
        // Parameter 0 is the finish action; CreateRewardPopup also forwards it to the next copy of
        // this popup.
        m_onFinish = NullCheckUtil.GetDataFromObjectArray<System.Action>( _param , 0 );

        UpdateUi();
        return base.Load( _param );
    }

    public void UpdateUi()
    {
        // Without either data object nothing can be shown, so the popup closes at once.
        if( DB.mUserTvData == null || DB.mAdSetting == null ){
            PopupManager.Instance.Close(this);
            return;
        }

        // Once updateSec is in the past, the play count is zeroed locally before it is compared
        // with the daily limit.
        if( DB.mUserTvData.updateSec < TimeManager.serverTime){
            DB.mUserTvData.playCount = 0;
        }

        // At the limit the popup closes, but the texts below are still filled in.
        if( DB.mUserTvData.playCount >= DB.mAdSetting.tvDayLimit ){
            PopupManager.Instance.Close(this);
        }else{
            SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_LUCKY_CHANCE_JG);
        }

        // Clamped so the shown count is never negative, e.g. a limit of 3 with a play count of 5
        // shows 0 rather than -2.
        int restCount = Mathf.Max( 0 , DB.mAdSetting.tvDayLimit - DB.mUserTvData.playCount );
        string text = string.Format( StaticTextLoader.GetCommonText(TV_MAIN_ACTIVE_TXT_KEY) , restCount );
        m_TxtDesc.text = text;

        m_TxtWarning.text = StaticTextLoader.GetCommonText(TV_MAIN_WARNING_TXT_KEY);
        m_TxtRestCount.text = ( restCount ).ToString();

        m_eState = eState.StandBy;
    }

    public void OnPressPlayTv()
    {
        // Ignored while an ad or request is in progress, or once the daily limit is reached.
        if( m_eState != eState.StandBy || DB.mUserTvData.playCount >= DB.mAdSetting.tvDayLimit ){
            return;
        }
        SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_OK );

        m_eState = eState.PlayAd;

        m_before_bgm_vol = Singleton<SoundManager>.Instance.bgmMasterVolume;
        // A failed start is passed to the finish handler as not skipped, so it moves to Request
        // the same way a completed ad does.
        if( !AdMovieSelector.Play( AdMovieSelector.eZone.TestMovie , OnFinishAdMovie , OnPauseAdMovie ) ){
            //動画が再生できなかった
            OnFinishAdMovie(false);
        }else{
            //再生成功時は動画再生に備えBGMを止める
            Singleton<SoundManager>.Instance.bgmMasterVolume = 0f;
        }
    }
    public void OnPressClose()
    {
        if( m_eState == eState.Close ){
            return;
        }
        SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_CANCEL );

        m_eState = eState.Close;

        PopupManager.Instance.Close(this);
    }
    protected override void Update()
    {
        base.Update();

        if( m_eState != eState.Request ){
            return;
        }

        // Moved out of Request first so later frames do not send the request again.
        m_eState = eState.RequestWait;

        //BGM復旧
        Singleton<SoundManager>.Instance.bgmMasterVolume = m_before_bgm_vol;

        //通信でサーバーに時点で配信予定かリクエスト
        DB.mAssetData = null;
        // Clearing DB.mAssetData just above lets OnNetworkCallback tell whether this response
        // supplied reward assets.
        ConnectionRequest req = new ConnectionRequest( CONNECTION_TYPE.PRESENT_TV , true );
        req.postAction = POST_ACTION_TYPE.CALLBACK;
        req.postTarget = this.transform;

        //前後1日のチェックやTVの上限切れで抽選が行われなくなるのを防ぐため、
        //動画再生前のプレイ回数と再生日時を入力値に抽選を行う
        req.input.Add( DB.mUserTvData.playCount );
        req.input.Add( TimeManager.serverTime );

        Singleton<NetManager>.Instance.RequestConnection( req , false );
    }

    /// <summary>
    /// A skip returns to StandBy and restores BGM without any request; a completed ad sets Request,
    /// which the next Update picks up.
    /// </summary>
    private void OnFinishAdMovie( bool is_skiped )
    {
        //動画終了後(スキップを含)

        if( is_skiped )
        {
            //スキップ
            m_eState = eState.StandBy;

            //BGM復旧
            Singleton<SoundManager>.Instance.bgmMasterVolume = m_before_bgm_vol;
        }
        else
        {
            //動画終了
            m_eState = eState.Request;
        }
    }
    private void OnPauseAdMovie( bool is_paused )
    {
    }

    void OnNetworkCallback( ConnectionRequest req )
    {
        // The popup closes whatever the result; the reward flow follows only when assets were
        // returned.
        PopupManager.Instance.Close(this);

        if( DB.mAssetData != null )
        {
            CreateRewardPopup();
        }
    }

    public void CreateRewardPopup()
    {
        // Result is not StandBy, so the play button stays inert from here on.
        m_eState = eState.Result;

        bool is_active = false;
        // Availability is checked again here and decides which popup follows the reward, e.g. a
        // limit of 3 with a play count of 3 and updateSec still ahead gives the inactive popup.
        if( DB.mUserTvData != null && DB.mAdSetting != null )
        {
            //前後1日のチェックやTVの上限切れで抽選が行われなくなるのを防ぐため、
            //動画再生前に次に再生可能になる時間を迎えていたら
            //プレイ回数をリセットしておく
            if( DB.mUserTvData.updateSec < TimeManager.serverTime){
                DB.mUserTvData.playCount = 0;
            }

            //プレイ回数によっては再生できるけれど
            is_active = DB.mUserTvData.playCount < DB.mAdSetting.tvDayLimit;
        }

        //通信帰りの場合は確実に当たり仕掛かる
        //当たり演出ポップアップ作成

        System.Action create_popup = () =>
            {
                if( is_active ){
                    PopupManager.Instance.Open<Popup_LuckyChance_TV>( m_onFinish );
                }else{
                    PopupManager.Instance.Open<Popup_LuckyChance_TV_Inactive>();
                }
            };

        // Only the first returned asset is shown; create_popup is handed to the opener, which gets
        // the follow-up popup.
        GetPopupOpenner.Open( DB.mAssetData[0] , create_popup );
    }

    public override void OnPopupCloseEnd()
    {
        base.OnPopupCloseEnd();

        // Runs the caller's finish action once closing completes, whichever path closed the popup.
        if( m_onFinish != null ){
            NullCheckUtil.Execute_Action( m_onFinish );
        }
    }
}
