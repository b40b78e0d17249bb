/*
 * Offers watching an ad for a reward, using either the box or the gacha text. Presses act only in
 * StandBy; playing moves to PlayAd and mutes the BGM. A skip returns to StandBy at once, while a
 * finished ad moves to Request. Update then runs the finish callback, restores the BGM volume and
 * returns to StandBy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;

/// <summary>
/// ガチャチケット獲得動画ポップアップ.
/// </summary>
public class Popup_LuckyChance : PopupBase
{
    private readonly string WINDOW_TEXT_KEY_BOX = "LuckyChance";
    private readonly string WINDOW_TEXT_KEY_GACHA = "LuckyChance_Gacha";
    private readonly string[] WINDOW_WARNING_TEXT_KEY = new string[] { "LuckyChance_Warning" };

    [SerializeField]
    private TextMeshProUGUI m_title;
    [SerializeField]
    private TextMeshProUGUI m_content;
    [SerializeField]
    private TextMeshProUGUI m_warning;

    private Popup_LuckyChance_TV.eState m_eState = Popup_LuckyChance_TV.eState.StandBy;
    private System.Action m_onCancelAd;
    private System.Action m_onFinishAd;

    /// <summary>
    /// ロード.
    /// </summary>
    public override IEnumerator Load(params object[] _param)
    {
        // Parameter 0 is the finish callback, 1 the cancel callback and 2 whether the gacha text
        // is used instead of the box text.
        m_onFinishAd = NullCheckUtil.GetDataFromObjectArray<System.Action>(_param, 0);
        m_onCancelAd = NullCheckUtil.GetDataFromObjectArray<System.Action>(_param, 1);
        bool is_gacha = NullCheckUtil.GetDataFromObjectArray<bool>(_param, 2);

        string text_key = is_gacha ? WINDOW_TEXT_KEY_GACHA : WINDOW_TEXT_KEY_BOX;

        s_window_text.Record window_text = StaticTextLoader.GetWindowText(text_key);
        if (m_title)
        {
            m_title.text = window_text.title;
        }
        if (m_content)
        {
            m_content.text = window_text.content;
        }
        string warning_text = StaticTextLoader.GetBranchText(WINDOW_WARNING_TEXT_KEY);
        if (m_warning)
        {
            m_warning.text = warning_text;
        }

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_LUCKY_CHANCE_JG);

        return base.Load(_param);
    }

    /// <summary>
    /// キャンセル押した時.
    /// </summary>
    public void OnPressCancel()
    {
        if (m_eState != Popup_LuckyChance_TV.eState.StandBy)
            return;
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
        NullCheckUtil.Execute_Action(m_onCancelAd);
    }

    /// <summary>
    /// The BGM master volume captured before the ad, restored after a skip or on the Request step.
    /// </summary>
    private float m_before_bgm_vol = 1.0f;

    /// <summary>
    /// 広告をみる押した時.
    /// </summary>
    public void OnPressPlay()
    {
        if (m_eState != Popup_LuckyChance_TV.eState.StandBy)
            return;

        m_eState = Popup_LuckyChance_TV.eState.PlayAd;
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        m_before_bgm_vol = Singleton<SoundManager>.Instance.bgmMasterVolume;
        // A failed start goes through OnFinishAdMovie(false), which sets Request without muting,
        // so Update runs the finish callback as for a completed ad.
        if (!AdMovieSelector.Play(AdMovieSelector.eZone.TestMovie, OnFinishAdMovie, OnPauseAdMovie))
        {
            // 動画を再生に失敗したら
            OnFinishAdMovie(false);
        }
        else
        {
            Singleton<SoundManager>.Instance.bgmMasterVolume = 0f;
        }
    }

    /// <summary>
    /// 広告再生終了時.
    /// </summary>
    private void OnFinishAdMovie(bool is_skiped)
    {
        // A skip restores the volume and returns to StandBy without the finish callback; a
        // completed ad only sets Request and leaves the rest to Update.
        if (is_skiped)
        {
            m_eState = Popup_LuckyChance_TV.eState.StandBy;
            Singleton<SoundManager>.Instance.bgmMasterVolume = m_before_bgm_vol;
        }
        else
        {
            m_eState = Popup_LuckyChance_TV.eState.Request;
        }
    }

    private void OnPauseAdMovie(bool is_paused)
    {
    }

    /// <summary>
    /// 戻るボタンが押された
    /// </summary>
    /// <returns>処理を最後まで呼ぶか</returns>
    protected override bool OnPushBackButton()
    {
        // Back is ignored when the common press check fails or an ad is in progress; otherwise it
        // calls the cancel callback like the cancel button, but without the sound.
        if (!ConditionForButtonPressUtil.CanCommonPress(transform))
        {
            return false;
        }

        if (m_eState != Popup_LuckyChance_TV.eState.StandBy)
            return false;

        NullCheckUtil.Execute_Action(m_onCancelAd);

        return false;
    }

    protected override void Update()
    {
        base.Update();

        // Request is handled here rather than inside the ad callback, then the state returns to
        // StandBy so the finish callback runs once per ad.
        switch (m_eState)
        {
            case Popup_LuckyChance_TV.eState.Request:
                {
                    NullCheckUtil.Execute_Action(m_onFinishAd);
                    Singleton<SoundManager>.Instance.bgmMasterVolume = m_before_bgm_vol;
                    m_eState = Popup_LuckyChance_TV.eState.StandBy;
                }
                break;
        }
    }
}
