/*
 * Runs a castle character dialogue that announces unit-count rewards and reveals its lines
 * character by character. When a line asks for it, the dialogue claims the rewards from the server
 * and shows result popups. Init picks the dialogue set by comparing how many units the user owns
 * with the UnitGet present conditions. Update then drives everything from m_eCastleState: Init
 * starts the castle BGM and opens the window, Serif reveals text, Request sends the claim, and
 * Finish calls the finish action and restores the earlier BGM. Standby means waiting on a
 * coroutine, a popup or input, and the dialogue advances only from SerifNext.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class BookCastle : BackButtonBaseComponent
{
    /// <summary>
    /// Starts at Init so the first Update begins the dialogue; Init() sets it back to Init, so
    /// calling Init again restarts the sequence.
    /// </summary>
    private eCastleState m_eCastleState = eCastleState.Init;
    private eSerifType m_eSerifType;
    public enum eCastleState
    {
        Init,
        Standby,
        Serif,
        SerifWait,
        SerifNext,
        Request,
        Result,
        Finish
    }
    public enum eSerifType
    {
        None,
        Reward,
        RewardWait,
        NotReward,
    }

    [SerializeField]
    private Animator mSerifWindow;
    [SerializeField]
    private Text mTxtName;
    [SerializeField]
    private Text mTxtSerif;
    [SerializeField]
    private GameObject mObjEgg;
    /// <summary>
    /// Seconds needed to reveal the current line, set per line as its length times
    /// intervalForCharDisplay.
    /// </summary>
    private float timeUntilDisplay;
    private float intervalForCharDisplay = 0.05f;
    private float timeBeganDisplay = 1.00f;
    /// <summary>
    /// -1 never equals a real character count, so the first UpdateSerif after a new line always
    /// writes the text, even when zero characters are visible.
    /// </summary>
    private int lastUpdateCharCount = -1;

    private System.Action mOnFinish;

    private List<s_castle_serif.Record> mSerifText;
    /// <summary>
    /// IDs of the present conditions that are reached but not yet received; they are sent in the
    /// claim request and marked as received in OnNetworkCallback.
    /// </summary>
    private List<int> mRewardIndexs;

    private int m_SerifIndex = 0;
    private int m_AssetResultIndex = 0;

    private SoundManager.BGM_IDS m_before_bgm = SoundManager.BGM_IDS.NONE;

    /// <summary>
    /// 城キャラクターに派生してはいけない
    /// なぜなら場面場面で生成されるわけじゃないので
    /// </summary>
    /// <param name="_onFinish"></param>
    /// <returns></returns>
    public bool Init(System.Action _onFinish = null)
    {
        mOnFinish = _onFinish;

        GameObjectUtil.SetActiveWhenNeeded(mObjEgg, false);

        mRewardIndexs = new List<int>();
        // Only UnitGet conditions are considered, sorted by required amount in ascending order so
        // the loop can stop at the first one not yet reached.
        var reward = new List<SystemData.PresentCondition>(DB.mPresentCondition).FindAll(x => x.type == GameClass.eConditionPresentType.UnitGet);
        reward.Sort((a, b) => {
            return a.amount - b.amount;
        });
        int unit = (DB.mUserUnit != null) ? DB.mUserUnit.Length : 0;
        int reward_amount = 0;
        int next_amount = reward.Count > 0 ? reward[0].amount : 0;
        // Example: amounts 5, 10 and 20, 12 units owned, only the 5 reward received. The 5 is
        // skipped as received and next becomes 10; the 10 is reached and unreceived, so its id is
        // added, reward_amount becomes 10 and next becomes 20; the 20 exceeds 12 and ends the
        // loop. The result is Reward with next_count 20.
        for (int i = 0; i < reward.Count; i++)
        {
            if (reward[i].amount > unit)
            {
                break;
            }

            if (reward[i].isReceived == false)
            {
                mRewardIndexs.Add(reward[i].id);
                reward_amount = reward[i].amount;
            }

            // 次がある場合
            if (reward.Count > i + 1)
            {
                next_amount = reward[i+1].amount;
            }
        }
        // Reward when something can be claimed now, RewardWait when nothing is claimable but a
        // threshold amount is known, and NotReward otherwise, for example when there are no
        // UnitGet conditions.
        m_eSerifType = eSerifType.NotReward;
        if (mRewardIndexs.Count > 0) {
            m_eSerifType = eSerifType.Reward;
        }
        else if (next_amount > 0) {
            m_eSerifType = eSerifType.RewardWait;
        }

        List<s_castle_serif.Record> serifs = StaticTextLoader.GetCastleSerifTexts((int)m_eSerifType);

        mSerifText = new List<s_castle_serif.Record>();
        // Each record is cloned, and its placeholders are replaced on the Clone() result with the
        // nickname, the owned unit count, the reward amount and the next amount.
        for (int i = 0; i < serifs.Count; i++)
        {
            mSerifText.Add(serifs[i].Clone());
            // %nickname%
            mSerifText[i].serif = mSerifText[i].serif.Replace("nickname", DB.mUser.nickName);
            mSerifText[i].serif = mSerifText[i].serif.Replace("have_count", unit.ToString());
            mSerifText[i].serif = mSerifText[i].serif.Replace("reward_count", reward_amount.ToString());
            mSerifText[i].serif = mSerifText[i].serif.Replace("next_count", next_amount.ToString());
        }

        m_eCastleState = eCastleState.Init;

        // Returns true when at least one reward can be claimed.
        return (mRewardIndexs.Count > 0);
    }



    private IEnumerator PlayBgm()
    {
        // Remembers the BGM playing before the castle so the Finish state can restore it.
        this.m_before_bgm = Singleton<SoundManager>.Instance.GetCurrentBgmId();

        SoundManager.LoadBgm(SoundManager.BGM_IDS.CASTLE);

        // 音源のロードが終わるのを待つ
        yield return new WaitUntil(() => SoundManager.IsLoadedAll);

        SoundManager.PlayBgmWithIntro(SoundManager.BGM_IDS.CASTLE);
    }

    public void ReceiveRequest()
    {
        var req = new ConnectionRequest(CONNECTION_TYPE.PRESENT_CONDITION, true);
        req.postAction = POST_ACTION_TYPE.CALLBACK;
        req.postTarget = transform;
        // The claimable ids go in as a single JSON array string.
        req.input.Add(MiniJSON.Json.Serialize(mRewardIndexs));
        Singleton<NetManager>.Instance.RequestConnection(req, false);
    }

    private void OnNetworkCallback(ConnectionRequest req)
    {
        // Marks every condition whose id was claimed as received in the local data, then shows one
        // popup per entry of DB.mAssetData, starting from the first.
        if (mRewardIndexs != null && DB.mPresentCondition != null)
        {
            for (int j = 0; j < DB.mPresentCondition.Length; j++)
            {
                if(DB.mPresentCondition[j].isReceived == true)
                {
                    continue;
                }

                if (mRewardIndexs.Contains(DB.mPresentCondition[j].id))
                {
                    DB.mPresentCondition[j].isReceived = true;
                }
            }
        }
        m_AssetResultIndex = 0;
        StartCoroutine(CreateResultPopup());
        m_eCastleState = eCastleState.Result;
    }

    /// <summary>
    /// Each popup's close callback restarts this coroutine with the next index, so the popups
    /// appear one after another, 0.2 seconds after each close. Once the index passes the end, the
    /// state becomes SerifNext and the player can continue the dialogue.
    /// </summary>
    private IEnumerator CreateResultPopup()
    {
        yield return new WaitForSeconds(0.2f);

        // アセットが無くなっているので終了
        if (DB.mAssetData == null || DB.mAssetData.Length <= m_AssetResultIndex)
        {
            m_eCastleState = eCastleState.SerifWait;
            m_eCastleState = eCastleState.SerifNext;
            yield break;
        }

        GetPopupOpenner.Open(DB.mAssetData[m_AssetResultIndex], PopupClose);
        m_AssetResultIndex++;
    }

    private void PopupClose()
    {
        StartCoroutine(CreateResultPopup());
    }

    void Update()
    {
        switch (m_eCastleState)
        {
            // Both coroutines start in the same frame; StartSerif sets the state to Serif after
            // half a second, so Standby only holds until then.
            case eCastleState.Init:
                StartCoroutine(PlayBgm());
                StartCoroutine(StartSerif());
                m_eCastleState = eCastleState.Standby;
                break;
            case eCastleState.Serif:
                UpdateSerif();
                break;
            // Switching to Standby at once makes the request go out only once; the state then
            // waits for the response handling.
            case eCastleState.Request:
                ReceiveRequest();
                m_eCastleState = eCastleState.Standby;
                break;
            // The state moves to Standby before the callback runs, so Finish is handled in a
            // single frame.
            case eCastleState.Finish:
                m_eCastleState = eCastleState.Standby;
                if (mOnFinish != null) {
                    NullCheckUtil.Execute_Action(mOnFinish);
                }
                if (m_before_bgm != SoundManager.BGM_IDS.NONE) {
                    SoundManager.PlayBgmWithIntro(m_before_bgm);
                }
                break;
            case eCastleState.Standby:
                break;
        }
    }

    public void UpdateSerif()
    {
        // With no line left, the dialogue just waits in Standby.
        if (mSerifText.Count <= 0 || mSerifText.Count <= m_SerifIndex)
        {
            m_eCastleState = eCastleState.Standby;
            return;
        }
        // Reveal a piece of the target text based on the amount of time passed
        int visibleCharacters = (int)(Mathf.Clamp01((Time.time - timeBeganDisplay) / timeUntilDisplay) * mSerifText[m_SerifIndex].serif.Length);

        // Returns if the same number of characters are displayed
        if (visibleCharacters != lastUpdateCharCount) {
            lastUpdateCharCount = visibleCharacters;

            mTxtSerif.text = mSerifText[m_SerifIndex].serif.Substring(0, visibleCharacters);
            // All characters have been displayed
            if (lastUpdateCharCount == mSerifText[m_SerifIndex].serif.Length) {
                if (mSerifText[m_SerifIndex].is_reward_request > 0) {
                    m_eCastleState = eCastleState.Request;
                }
                else {
                m_eCastleState = eCastleState.SerifNext;
                }
            }
        }
    }

    private IEnumerator StartSerif()
    {
        // The text starts only after the open animation has had half a second.
        mSerifWindow.SetTrigger("Open");
        yield return new WaitForSeconds(0.5f);
        m_SerifIndex = 0;
        m_eCastleState = eCastleState.Serif;

        if (mSerifText.Count <= m_SerifIndex)
        {
            m_eCastleState = eCastleState.Standby;
            yield break;
        }
        SetTextSettingInit();
    }


    /// <summary>
    /// Ignores input unless the current line is fully shown and no request or popup is pending.
    /// After the last line it closes the window and moves to Finish.
    /// </summary>
    public void OnPressUpdateSerif()
    {
        if (m_eCastleState != eCastleState.SerifNext)
        {
            return;
        }
        m_SerifIndex++;

        if (mSerifText.Count <= m_SerifIndex)
        {
            mSerifWindow.SetTrigger("Close");
            m_eCastleState = eCastleState.Finish;
            SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
            return;
        }
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
        SetTextSettingInit();
    }


    /// <summary>
    /// 決定ボタンを押してから、新テキスト表示になるtrigger
    /// テキストの表示アニメーションを設定
    /// </summary>
    private void SetTextSettingInit()
    {
        mTxtName.text = mSerifText[m_SerifIndex].name;
        mTxtSerif.text = string.Empty;
        timeBeganDisplay = Time.time;
        // Resetting the start time, the duration and lastUpdateCharCount together restarts the
        // reveal for the new line.
        timeUntilDisplay = mSerifText[m_SerifIndex].serif.Length * intervalForCharDisplay;
        lastUpdateCharCount = -1;
        m_eCastleState = eCastleState.Serif;
    }

    void OnEnable()
    {
        AddBackButton(false);
    }

    void OnDisable()
    {
        RemoveBackButton();
    }

    /// <summary>
    /// The back button acts like the advance button and returns false.
    /// </summary>
    protected override bool OnPushBackButton()
    {
        OnPressUpdateSerif();
        return false;
    }
}
