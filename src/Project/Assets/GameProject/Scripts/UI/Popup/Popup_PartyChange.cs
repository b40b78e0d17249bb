/*
 * Lets the player edit a deck in a popup built around a PartyChange prefab, which Load fetches
 * asynchronously and waits for. Job and unit slots open list popups. A picked positive id the
 * player owns then goes through a decision popup before it is written to PartyChange, while a
 * non-positive id is written at once. The PopupQueHander fields remember open sub-popups so each
 * kind opens only once, and they are closed and cleared when a choice is applied. On closing, the
 * edited deck is read back and passed to the caller's callback, and the BGM volume halved on
 * opening is restored.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class Popup_PartyChange : PopupBase
{
	const string PARTY_CHANGE_PREFAB_CATEGORY = "prefabs";
	const string PARTY_CHANGE_PREFAB_KEY = "PartyChange";

    [SerializeField] Transform m_partyChangeParent = null;

	PartyChange m_partyChange = null;
	UserData.DeckData m_deck = null;
    /// <summary>
    /// Receives the edited deck when the popup starts closing.
    /// </summary>
    System.Action<UserData.DeckData> m_onDecisionDeck = null;

    PopupQueHander m_jobSelectHandler = null;
    PopupQueHander m_jobDecisionHandler = null;
    PopupQueHander m_unitSelectHandler = null;
    PopupQueHander m_unitDecisionHandler = null;

    // ボイス再生用
    SerifVoice m_unit_voice = new SerifVoice();
    SerifVoice m_job_voice = new SerifVoice();

    /// <summary>
    /// BGM master volume saved on opening and restored on closing.
    /// </summary>
    float m_before_bgm_vol = 1f;
    
    public override void PopupAwake()
	{
		base.PopupAwake ();
	}

	/// <summary>
	/// Parameters are the decision callback and an optional deck; with no deck, the player's
	/// current DB.mDeckData is edited.
	/// </summary>
	public override IEnumerator Load (params object[] _param)
	{
        m_onDecisionDeck = NullCheckUtil.GetDataFromObjectArray<System.Action<UserData.DeckData>>(_param, 0);
        m_deck = NullCheckUtil.GetDataFromObjectArray<UserData.DeckData>(_param, 1);

		bool createdPartyChange = false;

		//	パーティ編成プレハブの読み込みと生成
        StaticResourcePool.GetAsync_GameObject(PARTY_CHANGE_PREFAB_CATEGORY, PARTY_CHANGE_PREFAB_KEY, (GameObject _asset) => {
			CreatePartyChange (_asset, () => {
				createdPartyChange = true;
			});
		});

		//	生成待機
		yield return new WaitUntil (() => {
			return createdPartyChange;
		});

		m_partyChange.onPressJobChange = OnPressJobChange;
		m_partyChange.onPressUnitChange = OnPressUnitChange;
		m_partyChange.gameObject.SetActive (true);
        m_partyChange.Init(m_deck == null ? DB.mDeckData : m_deck);

		yield return base.Load (_param);
	}

	/// <summary>
	/// On a null asset it returns without running _onEnded, so the flag Load waits on stays false.
	/// </summary>
	void CreatePartyChange(GameObject _partyChangeResource, System.Action _onEnded)
	{
		if (_partyChangeResource == null) 
		{
			return;
		}

		m_partyChange = Instantiate<GameObject> (_partyChangeResource, m_partyChangeParent).GetComponent<PartyChange>();

		NullCheckUtil.Execute_Action (_onEnded);
	}

	public override void PopupStart ()
	{
		base.PopupStart ();
	}

	public override void PopupUpdate()
	{
		base.PopupUpdate ();
	}

	public override void OnPopupOpenBegin ()
	{
		base.OnPopupOpenBegin ();

        // Halves the current volume, so 0.8 becomes 0.4, and keeps the old value for
        // OnPopupCloseBegin.
        m_before_bgm_vol = SoundManager.Instance.bgmMasterVolume;
        SoundManager.Instance.bgmMasterVolume = m_before_bgm_vol * 0.5f;
    }

    public override void OnPopupOpenEnd()
    {
        base.OnPopupOpenEnd();
    }

    protected override void Update ()
	{
		base.Update ();
	}

	public override void OnPopupCloseBegin ()
	{
        // The deck is taken from PartyChange before the base close handling runs, starting from
        // m_deck as given to Load, which may be null.
        m_deck = m_partyChange.DecisionDeck(m_deck);
        NullCheckUtil.Execute_Action(m_onDecisionDeck, m_deck);

        base.OnPopupCloseBegin ();
        SoundManager.Instance.bgmMasterVolume = m_before_bgm_vol;
    }

	public override void OnPopupCloseEnd ()
	{
		base.OnPopupCloseEnd ();
	}

	protected override bool OnPushBackButton ()
	{
		return base.OnPushBackButton ();
	}

	public override IEnumerator Dispose()
	{
		return base.Dispose ();
	}
		
	/// <summary>
	/// Unloads both voice holders that are handed to the decision popups before closing.
	/// </summary>
	public void OnPressClose()
	{
        m_unit_voice.UnloadAll();
        m_job_voice.UnloadAll();

        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
		PopupManager.Instance.Close(this);
	}

	/// <summary>
	/// Ignored while a job list popup is still running; the list gets a selection callback and the
	/// current job.
	/// </summary>
	void OnPressJobChange()
	{
        if(IsRunningPopup(m_jobSelectHandler)) return;

        SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_OK );
        m_jobSelectHandler = PopupManager.Instance.Open<Popup_JobListChange>(
            new System.Action<int>(OnSelectJobFromList),
            m_partyChange.GetJob());
	}

	/// <summary>
	/// The index is copied into a local captured by the lambda, so the chosen unit goes to the slot
	/// that was pressed.
	/// </summary>
	void OnPressUnitChange(int _index)
	{
        int index = _index;
        if(IsRunningPopup(m_unitSelectHandler)) return;

		SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_OK );
        m_unitSelectHandler = PopupManager.Instance.Open<Popup_UnitListChange>(
            new System.Action<int>((int _unitId) => { OnSelectUnitFromList(index, _unitId); }),
            m_partyChange.GetUnits());
	}

    /// <summary>
    /// Ignored while a job decision popup is running. A positive id must be owned before the
    /// decision popup opens; zero or less is applied straight away.
    /// </summary>
    void OnSelectJobFromList(int _jobId)
    {
        int JobID = _jobId;
        if(IsRunningPopup(m_jobDecisionHandler)) return;

        if (JobID > 0)
        {
            if (!DB.IsHavingJob(_jobId)) return;    //所持してないジョブには変更不可
            m_jobDecisionHandler = PopupManager.Instance.Open<Popup_JobChangeDecision>(
                JobID,
                new System.Action<int>(OnSelectJob),
                new System.Action(OnCloseStartJobDecision),
                m_job_voice
                );
        }
        else
        {
            OnSelectJob(JobID);
        }
    }

    /// <summary>
    /// Follows the same flow as for jobs, carrying the slot index alongside the unit id.
    /// </summary>
    void OnSelectUnitFromList(int _index, int _unitId)
    {
        int UnitID = _unitId;
        int Index = _index;
        if(IsRunningPopup(m_unitDecisionHandler)) return;

        if (UnitID > 0)
        {
            if (!DB.IsHavingUnit(UnitID)) return;    //所持してない仲間には変更不可
            m_unitDecisionHandler = PopupManager.Instance.Open<Popup_UnitChangeDecision>(
                Index,
                UnitID,
                new System.Action<int, int>(OnSelectUnit),
                new System.Action(OnCloseStartJobDecision),
                m_unit_voice
                );
        }
        else
        {
            OnSelectUnit(Index, UnitID);
        }
    }

    /// <summary>
    /// Writes the job, then closes whichever of the list and decision popups is still running and
    /// clears their handlers so new ones can open.
    /// </summary>
    void OnSelectJob(int _jobId)
    {
        m_partyChange.SetJob(_jobId);
        if (IsRunningPopup(m_jobSelectHandler))
        {
            PopupManager.Instance.Close(m_jobSelectHandler);
            m_jobSelectHandler = null;
        }
        if (IsRunningPopup(m_jobDecisionHandler))
        {
            PopupManager.Instance.Close(m_jobDecisionHandler);
            m_jobDecisionHandler = null;
        }
    }

    /// <summary>
    /// Clears the job decision handler when a decision popup invokes this close callback, so
    /// another one may open.
    /// </summary>
    void OnCloseStartJobDecision()
    {
        m_jobDecisionHandler = null;
    }

    void OnSelectUnit(int _index, int _unitId)
    {
        m_partyChange.SetUnit(_index, _unitId);
        if (IsRunningPopup(m_unitSelectHandler))
        {
            PopupManager.Instance.Close(m_unitSelectHandler);
            m_unitSelectHandler = null;
        }
        if (IsRunningPopup(m_unitDecisionHandler))
        {
            PopupManager.Instance.Close(m_unitDecisionHandler);
            m_unitDecisionHandler = null;
        }
    }

    /// <summary>
    /// A handler counts as running only while it exists and its popup still reports updates
    /// enabled.
    /// </summary>
    bool IsRunningPopup(PopupQueHander _handler)
    {
        return _handler != null && _handler.GetIsEnableUpdate();
    }
}
