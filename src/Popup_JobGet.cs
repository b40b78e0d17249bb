/*
 * Shows the result of obtaining a job, either newly or as a duplicate that levelled up. Load reads
 * the asset and a callback from the parameters, fills the name, description, type and rarity
 * visuals (sprites arrive asynchronously), starts a voice delay and plays a get sound chosen by
 * rarity. Update counts the delay down, plays a duplicate voice or the job's own voice, lowers the
 * get sound during the voice and restores it afterwards. OK steps through an optional user
 * level-up popup to a next-action button and then closes. Share captures the screen for a share
 * popup, and m_eState blocks the other buttons until that popup returns.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// 仕事獲得ポップアップ.
/// </summary>
public class Popup_JobGet : PopupBase
{
    /// <summary>
    /// Appended to LocalSaveData.CacheDataPath in OnCapturedFullScreen to build the file path
    /// handed to the share popup.
    /// </summary>
    private static readonly string CAPURE_FILE_NAME = "CaptureShareResult.png";
    /// <summary>
    /// Window text key whose content is formatted with the job name in OnPressChangeJob.
    /// </summary>
    private static readonly string POPUP_NEW_JOB_SET_KEY = "GachaNewJobSet";

    /// <summary>
    /// Every button handler returns early unless the state is Standby; Share is set from the share
    /// press until the share popup's close callback.
    /// </summary>
    private enum eState
    {
        Standby = 0,
        Share,
    }

    private eState m_eState;

    [SerializeField]
    private Image mImgJob;

    [SerializeField]
    private TextMeshProUGUI mTxtName;

    [SerializeField]
    private TextMeshProUGUI mTxtDesc;

    [SerializeField]
    private TextMeshProUGUI mTxtType;

    [SerializeField]
    private Image mImgRarityIcon;
    [SerializeField]
    private Image mImgRarityIconBG;
    /// <summary>
    /// Indexed directly by job_data.rarity, so R (1) takes the second entry and index 0 has no
    /// rarity name; Load skips the lookup when rarity is not below the length, leaving the
    /// background colour unchanged.
    /// </summary>
    private readonly Color[] eRarityBGColor =
    {
        new Color32(255,255,255,255),
        new Color32(191,131,91,255),    // R
        new Color32(147,188,208,255),   // SR
        new Color32(255,251,105,255),   // SSR
        new Color32(163,255,240,255),   // UR
    };
    /// <summary>
    /// Values line up with the integer rarity in the job data and with the colour table index, so
    /// casting job_data.rarity gives these names for 1 to 4.
    /// </summary>
    private enum RARITY
    {
        R = 1,
        SR,
        SSR,
        UR,
    }

    [SerializeField]
    private GameObject mObjNewIcon;

    [SerializeField]
    private GameObject mObjNewTitle;

    [SerializeField]
    private GameObject mObjLevelUpIcon;

    [SerializeField]
    private GameObject mObjLevelUpTitle;

    [SerializeField]
    private GameObject mObjBtnOk;
    [SerializeField]
    private GameObject mObjBtnOkImg;
    [SerializeField]
    private GameObject mObjBtnNextAction;

    [SerializeField] CaptureScreen m_CaptureScreen = null;
    [SerializeField] GameObject mObjShareBtn;
    [SerializeField] GameObject mObjShare;
    [SerializeField] ShareButton mShareBtn   = null;
    /// <summary>
    /// Added as a component on the first share press and reused for later captures.
    /// </summary>
    private CaptureFullScreen m_captureFullScreen = null;

    [SerializeField] Image mImgCoinItem = null;
    [SerializeField] Animator mLevelMaxAnim = null;
    [SerializeField] TextMeshProUGUI mTxtLevelMaxCoin = null;
    [SerializeField] GameObject mObjType = null;


    /// <summary>
    /// True only when the share time bonus is enabled and the asset carries no items; for example,
    /// a level-max result with a coin in item[0] never shows the bonus. It is read again in the
    /// share popup callback, so the button reflects the bonus state at that moment.
    /// </summary>
    private bool IsBonus
    {
        get
        {
            return DB.GetTimeBonusIsEnable(GameClass.eTimeType.Share) && (mAssetData.item == null || mAssetData.item.Length == 0);
        }
    }

    // セリフ.
    [SerializeField] TextMeshProUGUI m_serif = null;
    [SerializeField] Animator m_serifAnimation = null;

    /// <summary>
    /// newLevel 0 means a newly obtained job, and any other value a duplicate that levelled up;
    /// item and addUserLevel drive the coin effect and the user level-up step.
    /// </summary>
    private UserData.AssetData mAssetData;
    private System.Action m_Action;

    private s_job_text.Record mJobText;

    /// <summary>
    /// 汎用ボイスを扱うクラス
    /// </summary>
    private SerifVoice m_system_voice = new SerifVoice();
    /// <summary>
    /// ボイスの再生ディレイ
    /// </summary>
    private float m_double_voice_delay = 0f;

    /// <summary>
    /// 仕事毎のボイスを扱うクラス
    /// </summary>
    private SerifVoice m_job_voice = new SerifVoice();
    /// <summary>
    /// ボイスの再生ディレイ
    /// </summary>
    private float m_job_voice_delay = 0f;

    /// <summary>
    /// 仕事ボイスの読み込みが完了したか
    /// </summary>
    private bool m_is_loaded_job_voice = false;

    /// <summary>
    /// ボイスが再生中か
    /// </summary>
    private bool m_is_playing_voice = false;

    /// <summary>
    /// 再生する獲得SE
    /// </summary>
    private SoundManager.SE_IDS m_playing_jg_id;

    /// <summary>
    /// ロード.
    /// </summary>
    public override IEnumerator Load(params object[] _param)
    {
        // Parameter 0 is the obtained asset and parameter 1 an optional callback run when this
        // popup finishes closing.
        mAssetData = NullCheckUtil.GetDataFromObjectArray<UserData.AssetData>(_param, 0);
        m_Action = NullCheckUtil.GetDataFromObjectArray<System.Action>(_param, 1);

        if (mImgJob != null)
        {
            // Hidden until the async sprite arrives; the callback checks the field again because
            // it can run after the popup is gone.
            mImgJob.gameObject.SetActive(false);
        }
        StaticResourcePool.GetAsync_JobSprite(mAssetData.id, (sprite) =>
        {
            if (mImgJob != null)
            {
                mImgJob.sprite = sprite;
                mImgJob.gameObject.SetActive(true);
            }
        });

        mJobText = StaticTextLoader.GetJobText(mAssetData.id);
        // For a duplicate, the name uses the level-up template with the job name and new level,
        // for example the name plus 3 when newLevel is 3.
        if (mAssetData.newLevel != 0)
        {
            if(mTxtName != null)
            {
                mTxtName.text = string.Format(StaticTextLoader.GetCommonText("JobGetLevelup"), mJobText.name, mAssetData.newLevel);
            }
        }
        else if (mTxtName != null)
        {
            mTxtName.text = mJobText.name;
        }
        if (mTxtDesc != null)
        {
            mTxtDesc.text = mJobText.description;
        }

        // The master row for this job; if none is found, the rarity icon stays disabled and the
        // type text is left as is.
        GameData.JobUnitData job_data = DB.mJobUnitData.FirstOrDefault(x => x.jobUnitId == mAssetData.id);
        if (mImgRarityIcon != null)
        {
            mImgRarityIcon.enabled = false;
        }
        if (job_data != null)
        {
            StaticResourcePool.GetAsync_RaritySprite(GameDataWarehouse.GetRaritySpriteName(job_data.rarity), (_spr) =>
            {
                if (mImgRarityIcon != null)
                {
                    mImgRarityIcon.sprite = _spr;
                    mImgRarityIcon.enabled = true;
                }
                if (job_data.rarity < eRarityBGColor.Length)
                {
                    mImgRarityIconBG.color = eRarityBGColor[job_data.rarity];
                }
            });

            if (mTxtType != null)
            {
                mTxtType.text = StaticTextLoader.GetJobTypeText(job_data.jobType);
            }
        }

        // The new and level-up icons and titles are mutually exclusive, both keyed on newLevel.
        if (mObjNewIcon != null)
        {
            mObjNewIcon.SetActive(mAssetData.newLevel == 0);
        }
        if (mObjNewTitle != null)
        {
            mObjNewTitle.SetActive(mAssetData.newLevel == 0);
        }
        if (mObjLevelUpIcon != null)
        {
            mObjLevelUpIcon.SetActive(mAssetData.newLevel != 0);
        }
        if (mObjLevelUpTitle != null)
        {
            mObjLevelUpTitle.SetActive(mAssetData.newLevel != 0);
        }

        // Used for both the voice delay and the get sound below; a rarity outside 1 to 4 matches
        // no case, so the job voice delay stays 0 and m_playing_jg_id keeps its default.
        RARITY new_job_rarity = (RARITY)job_data.rarity;

        // A duplicate only arms the system voice delay, so Update plays a random duplicate line
        // after 2 seconds; a new job starts loading its voice, and the load callback sets
        // m_is_loaded_job_voice.
        if (mAssetData.newLevel != 0)
        {
            // ダブりボイス
            m_double_voice_delay = 2f;
        }
        else
        {
            // 仕事ごとのボイス
            m_job_voice.cb_onReadiedVoices = () => { m_is_loaded_job_voice = true; };
            m_job_voice.StartReadyJobVoices(new System.Collections.Generic.List<int> { job_data.jobUnitId });

            switch (new_job_rarity)
            {
                case RARITY.R:
                    m_job_voice_delay = 2f;
                    break;
                case RARITY.SR:
                    m_job_voice_delay = 2f;
                    break;
                case RARITY.SSR:
                    m_job_voice_delay = 2f;
                    break;
                case RARITY.UR:
                    m_job_voice_delay = 2f;
                    break;
            }
        }

        mShareBtn.Init(OnPressSnsShare, IsBonus);

        switch (new_job_rarity)
        {
            case RARITY.R:
                {
                    m_playing_jg_id = SoundManager.SE_IDS.SE_TAMAGOPON_GET_R;
                }
                break;
            case RARITY.SR:
                {
                    m_playing_jg_id = SoundManager.SE_IDS.SE_TAMAGOPON_GET_SR;
                }
                break;
            case RARITY.SSR:
                {
                    m_playing_jg_id = SoundManager.SE_IDS.SE_TAMAGOPON_GET_SSR;
                }
                break;
            case RARITY.UR:
                {
                    m_playing_jg_id = SoundManager.SE_IDS.SE_TAMAGOPON_GET_UR;
                }
                break;
        }
        // Kept in m_playing_jg_id so Update can lower and restore its volume and OnPopupCloseEnd
        // can stop it.
        SoundManager.PlaySe(m_playing_jg_id);

        return base.Load(_param);
    }

    public override void OnPopupOpenEnd()
    {
        base.OnPopupOpenEnd();

        // Runs after the open animation and only when the asset carries at least one item; only
        // item[0] is shown as the coin name and sprite.
        if (mLevelMaxAnim != null && mAssetData.item != null && mAssetData.item.Length > 0)
        {
            s_item_text.Record textRecord = StaticTextLoader.GetItemText(mAssetData.item[0].itemId);
            mTxtLevelMaxCoin.text = string.Format(StaticTextLoader.GetCommonText("JobGetLevelMax"), textRecord.name);

            StaticResourcePool.GetAsync_ItemSprite(mAssetData.item[0].itemId, (_spr) =>
            {
                if (mImgCoinItem != null)
                {
                    mImgCoinItem.sprite = _spr;
                }
            });

            mLevelMaxAnim.SetTrigger("JobGet_Coin_Start");

            StartCoroutine(WaitJobGetLevelMaxEffect());
        }
    }

    /// <summary>
    /// 100%エフェクトが終了した時などの演出が始まるところまで待つコルーチン
    /// </summary>
    private IEnumerator WaitJobGetLevelMaxEffect()
    {
        // The trigger only takes effect on a later frame, so this waits until layer 0 is in the
        // start state before hiding the rarity, type and description and showing the coin text.
        while (!mLevelMaxAnim.GetCurrentAnimatorStateInfo(0).IsName("JobGet_Coin_Start"))
        {
            yield return null;
        }
        mImgRarityIcon.gameObject.SetActive(false);
        mImgRarityIconBG.gameObject.SetActive(false);
        mObjType.gameObject.SetActive(false);
        mTxtType.gameObject.SetActive(false);
        mTxtDesc.gameObject.SetActive(false);
        mTxtLevelMaxCoin.gameObject.SetActive(true);
        // Then waits while normalized time is above 1 before switching to the idle trigger.
        while (mLevelMaxAnim.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f)
        {
            yield return null;
        }
        mLevelMaxAnim.SetTrigger("JobGet_Coin_Idle");
    }

    /// <summary>
    /// The caller's callback runs before the base close handling; afterwards the get sound and
    /// voice stop and the loaded job voices are released.
    /// </summary>
    public override void OnPopupCloseEnd()
    {
        // コールバックある場合は呼ぶ.
        if (m_Action != null)
            NullCheckUtil.Execute_Action(m_Action);

        base.OnPopupCloseEnd();

        // SE停止
        SoundManager.StopSe(m_playing_jg_id);

        // ボイス停止
        SoundManager.StopVoice();
        // ボイス廃棄
        m_job_voice.UnloadAll();
    }

    /// <summary>
    /// Back behaves exactly like the OK button and returns false.
    /// </summary>
    protected override bool OnPushBackButton()
    {
        OnPressOk();
        return false;
    }

    /// <summary>
    /// OKボタン.
    /// </summary>
    public void OnPressOk()
    {
        if (m_eState != eState.Standby)
            return;

        // The first press, while the next-action button is hidden, swaps the share and OK buttons
        // for the next-action button; when addUserLevel > 0, the swap waits for the level-up
        // popup's close callback. The second press closes.
        if (!mObjBtnNextAction.activeSelf)
        {
            SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

            if (mAssetData.addUserLevel > 0)
            {
                PopupManager.Instance.Open<Popup_LevelUp>(mAssetData, (System.Action)(() =>
                {
                    GameObjectUtil.SetActiveWhenNeeded(mObjShareBtn, false);
                    GameObjectUtil.SetActiveWhenNeeded(mObjBtnOk, false);
                    GameObjectUtil.SetActiveWhenNeeded(mObjBtnNextAction, true);
                }));
            }
            else
            {
                GameObjectUtil.SetActiveWhenNeeded(mObjShareBtn, false);
                GameObjectUtil.SetActiveWhenNeeded(mObjBtnOk, false);
                GameObjectUtil.SetActiveWhenNeeded(mObjBtnNextAction, true);
            }
        }
        else
        {
            SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
            // 閉じる.
            PopupManager.Instance.Close(this);
        }
    }
    /// <summary>
    /// 仕事を付けるボタン
    /// </summary>
    public void OnPressChangeJob()
    {
        if (m_eState != eState.Standby)
            return;

        // The deck job is set at once; this popup closes only when the confirmation's OK callback
        // runs.
        DB.SetDeckJobId(mAssetData.id);
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

        s_window_text.Record record = StaticTextLoader.GetWindowText(POPUP_NEW_JOB_SET_KEY);
        record.content = string.Format(record.content, mJobText.name);

        PopupManager.Instance.CreateCommonPopup(
            record
            , Popup_Common.eButtonType.OkOnly
            , () =>
            {
                PopupManager.Instance.Close(this);
            }
            , null
            , false
        );
    }

    public void OnPressClose()
    {
        if (m_eState != eState.Standby)
            return;
        // Stops every SE, not just the get sound, before playing the OK sound and hiding the
        // dialogue.
        SoundManager.StopSeAll();
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

        // セリフを閉じる.
        m_serifAnimation.SetTrigger("hide");

        // 閉じる.
        PopupManager.Instance.Close(this);
    }
    /// <summary>
    /// Share(拡散する)ボタン
    /// </summary>
    public void OnPressSnsShare()
    {
        if (m_eState != eState.Standby)
            return;
        // Entering Share makes every handler ignore presses until the share popup's callback
        // resets the state.
        m_eState = eState.Share;
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

        // The buttons and titles are hidden and the share layout is shown before capturing, so the
        // screenshot shows that layout.
        GameObjectUtil.SetActiveWhenNeeded(mObjShareBtn, false);
        GameObjectUtil.SetActiveWhenNeeded(mObjBtnOkImg, false);

        GameObjectUtil.SetActiveWhenNeeded(mObjNewTitle, false);
        GameObjectUtil.SetActiveWhenNeeded(mObjLevelUpTitle, false);
        GameObjectUtil.SetActiveWhenNeeded(mObjShare, true);

        if (!m_captureFullScreen)
        {
            m_captureFullScreen = gameObject.AddComponent<CaptureFullScreen>();
        }
        // Asynchronous; OnCapturedFullScreen restores the buttons once the texture is ready.
        m_captureFullScreen.Async_MemoryScreenShot(OnCapturedFullScreen);

    }
    /// <summary>
    /// 画面キャプチャ完了時
    /// </summary>
    private void OnCapturedFullScreen(Texture2D _ssTexture)
    {
        // Undoes the share layout set up in OnPressSnsShare.
        GameObjectUtil.SetActiveWhenNeeded(mObjBtnOkImg, true);
        GameObjectUtil.SetActiveWhenNeeded(mObjShare, false);
        GameObjectUtil.SetActiveWhenNeeded(mObjShareBtn, true);

        string file_path = LocalSaveData.CacheDataPath + "/" + CAPURE_FILE_NAME;
        // Both popup types get the same file path, callback and texture; the callback returns to
        // Standby and refreshes the share button for the current bonus state.
        if (IsBonus)
        {
            PopupManager.Instance.Open<Popup_SNSShare>(Popup_SNSShare.eSharetype.Unit, file_path, (System.Action)(() =>
            {
                m_eState = eState.Standby;
                mShareBtn.ChangeView(IsBonus);
            }), _ssTexture);
        }
        else
        {
            PopupManager.Instance.Open<Popup_SNSShare_NoBonus>(Popup_SNSShare.eSharetype.Unit, file_path, (System.Action)(() =>
            {
                m_eState = eState.Standby;
                mShareBtn.ChangeView(IsBonus);
            }), _ssTexture);
        }
    }

    protected override void Update()
    {
        base.Update();

        // 複数捕獲時ボイス
        if (m_double_voice_delay > 0f)
        {
            // Counts down in real frame time; a 2 second delay at 60 fps ends after about 120
            // frames, and the voice starts on the frame it reaches zero.
            m_double_voice_delay -= Time.deltaTime;
            if (m_double_voice_delay <= 0f)
            {
                m_double_voice_delay = 0f;
                // ボイス開始
                m_system_voice.PlayRandom(new System.Collections.Generic.List<SoundManager.VOICE_IDS>()
                    {SoundManager.VOICE_IDS.VOICE_SYSTEM_GACHA_DOUBLE1, SoundManager.VOICE_IDS.VOICE_SYSTEM_GACHA_DOUBLE2},
                    SerifVoice.VoiceType.system_voice);
                // SEを小さく
                Singleton<SoundManager>.Instance.ChangeTargetSeVol(m_playing_jg_id, 0.3f);
                // Lets the check at the end of Update restore the get sound once the voice ends.
                m_is_playing_voice = true;
            }
        }

        // 仕事ボイス
        // 仕事ボイスの更新を再生ディレイがある場合と分ける。ディレイ中にも必要なため
        m_job_voice.Update();
        // When the delay expires before the voice has loaded, it is set to 0.1 seconds and the
        // load flag is checked again, repeating until loading completes.
        if (m_job_voice_delay > 0f)
        {
            m_job_voice_delay -= Time.deltaTime;
            if (m_job_voice_delay <= 0f)
            {
                // ボイスはロードできてる？
                if (m_is_loaded_job_voice)
                {
            // Zeroed only once the voice can play, so the retry path keeps the countdown alive.
            m_job_voice_delay = 0f;
                    // ボイス開始
                    m_job_voice.Play(mAssetData.id, SerifVoice.VoiceType.job_voice, false);
                    // SEを小さく
                    Singleton<SoundManager>.Instance.ChangeTargetSeVol(m_playing_jg_id, 0.3f);
                    m_is_playing_voice = true;

            // セリフ表示.
                    m_serif.text = StaticTextLoader.GetJobVoice(mAssetData.id).message;
            m_serifAnimation.SetTrigger("show");

                }
                else
                {
                    // もう一度試すまでのディレイ時間
                    m_job_voice_delay = 0.1f;
                }
            }
        }

        // Shared by both voices: the get sound volume goes back to normal on the first frame no
        // voice is playing.
        if (m_is_playing_voice)
        {
            // ボイスが再生中？
            if (!SoundManager.IsVoicePlaying())
            {
                m_is_playing_voice = false;
                // SEを戻す
                Singleton<SoundManager>.Instance.ResetSeVol(m_playing_jg_id);
            }
        }
    }
}
