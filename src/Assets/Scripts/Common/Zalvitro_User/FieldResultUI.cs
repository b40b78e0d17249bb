/*
 * Shows the stage-clear result panel and passes the player's choice on to onSelectEnd. Load must
 * run first: it creates two FieldClear prefabs under this transform, wires their onPress to
 * OnSelectEnd, and leaves them hidden and not selecting. Init records the stage and checks whether
 * it has neither a next nor a previous stage; only when it has one of them does it pre-set the
 * normal panel. OpenGoal then shows the matching panel, starts the clear BGM and the open
 * animation, and OnOpened enables selection. Update drives the animator player and plays a clear
 * voice one second after the BGM starts.
 */
using UnityEngine;

public class FieldResultUI : MonoBehaviour
{
    /// <summary>
    /// Seconds between starting the clear BGM and playing the voice; PlaySound loads it into
    /// m_voice_play_delay_time.
    /// </summary>
    const float VOICE_PLAY_DELAY_TIME = 1.0f;

    public System.Action<FieldClear.eSelectType> onSelectEnd;

    public bool BlockInput
    {
        get
        {
            return m_blockInput;
        }
        set
        {
            m_blockInput = value;
            // Applied straight away, so the blocker object follows the flag as soon as it changes.
            UpdateActiveInputBlocker();
        }
    }

    [SerializeField]
    private GameObject m_inputBlocker;

    private FieldClear m_fieldClear;
    private FieldClear m_fieldNoRootStage;
    private bool m_blockInput = false;
    private int m_stageId;
    private readonly AnimatorPlayer m_animatorPlayer = new AnimatorPlayer();
	private bool m_isNoRoot;
	private float m_voice_play_delay_time;
	private SerifVoice m_system_voice = new SerifVoice();

    private void OnEnable()
    {
        // Re-applies the flag when the component is enabled, so the blocker matches a value set
        // earlier.
        UpdateActiveInputBlocker();
    }

    public System.Collections.IEnumerator Load()
    {
        m_fieldClear = Instantiate(Resources.Load<FieldClear>("Prefabs/Goal"), transform);
        m_fieldClear.onPress = OnSelectEnd;
        m_fieldClear.Init();
        m_fieldClear.StopSelect();
        GameObjectUtil.SetActiveWhenNeeded(m_fieldClear.gameObject, false);

		m_fieldNoRootStage = Instantiate(Resources.Load<FieldClear>("Prefabs/Goal_TreasureMap"), transform);
        m_fieldNoRootStage.onPress = OnSelectEnd;
        m_fieldNoRootStage.Init();
        m_fieldNoRootStage.StopSelect();
        GameObjectUtil.SetActiveWhenNeeded(m_fieldNoRootStage.gameObject, false);

        yield break;
    }

    public System.Collections.IEnumerator Init(int _stageId)
    {
        m_stageId = _stageId;
        
        // Both panels start hidden here; Load must have run, or these references are null.
        GameObjectUtil.SetActiveWhenNeeded(m_fieldClear.gameObject, false);
		GameObjectUtil.SetActiveWhenNeeded(m_fieldNoRootStage.gameObject, false);
        GameData.StageData nextStage = DB.GetNextStageData(_stageId);
        GameData.StageData prevStage = DB.GetPrevStageData(_stageId);
        // A stage with neither a next nor a previous stage uses the Goal_TreasureMap panel instead
        // of the normal one.
        m_isNoRoot = (nextStage == null && prevStage == null);

        if (!m_isNoRoot)
        {
            yield return m_fieldClear.PreSetStageId(m_stageId, this);
        }
        if (m_fieldClear)
        {
            m_fieldClear.StopSelect();
        }
        if (m_fieldNoRootStage)
        {
            m_fieldNoRootStage.StopSelect();
        }
    }

    public void OpenGoal()
    {
        StartCoroutine(_OpenGoal());
    }

    private System.Collections.IEnumerator _OpenGoal()
    {
        if(m_isNoRoot)
        {
            yield return OpenNoRootGoal();
        }
        else
        {
            yield return OpenNormalGoal();
        }
    }

	private void PlaySound()
	{
		//クリアBGMを再生する。
		SoundManager.PlayBgmWithIntro(SoundManager.BGM_IDS.CLEAR_STAGE);
		m_voice_play_delay_time = VOICE_PLAY_DELAY_TIME;
	}
	private System.Collections.IEnumerator OpenNormalGoal()
    {
        yield return m_fieldClear.SetStageId(m_stageId, this);
        // Waits one more frame after SetStageId before playing the sound and showing the panel.
        yield return null;
        PlaySound();

        GameObjectUtil.SetActiveWhenNeeded(m_fieldClear.gameObject, true);
        m_animatorPlayer.Play(new AnimatorPlayer.PlayInfo()
        {
            animator = m_fieldClear.getAnimator,
            layer = 0,
            state_name = m_fieldClear.OpenAnimName,
            call_back = OnOpened,
            normalize_call_point = 1
        });
    }

    private System.Collections.IEnumerator OpenNoRootGoal()
    {
        PlaySound();
        GameObjectUtil.SetActiveWhenNeeded(m_fieldNoRootStage.gameObject, true);
        m_animatorPlayer.Play(new AnimatorPlayer.PlayInfo()
        {
            animator = m_fieldNoRootStage.getAnimator,
            layer = 0,
            state_name = m_fieldClear.OpenAnimName,
            call_back = OnOpened,
            normalize_call_point = 1
        });
        yield break;
    }

    private void Update()
    {
        m_animatorPlayer.Update();

		// Counts down each frame. Starting at 1.0 with a deltaTime of 0.02, it reaches zero on the
		// 50th frame and the voice plays once. The value then stays 0, so this branch is skipped
		// until PlaySound runs again.
		if(m_voice_play_delay_time > 0.0f)
		{
			m_voice_play_delay_time -= Time.deltaTime;
			if(m_voice_play_delay_time <= 0.0f)
			{
				m_voice_play_delay_time = 0.0f;
				m_system_voice.PlayRandom(new System.Collections.Generic.List<SoundManager.VOICE_IDS>()
				{
					SoundManager.VOICE_IDS.VOICE_SYSTEM_STAGE_CLEAR1,
					SoundManager.VOICE_IDS.VOICE_SYSTEM_STAGE_CLEAR2,
				}, SerifVoice.VoiceType.system_voice);
			}
		}
	}

    private void OnOpened()
    {
        m_fieldClear.StartSelect();
        m_fieldNoRootStage.StartSelect();
    }

    private void UpdateActiveInputBlocker()
    {
        if (!m_inputBlocker)
        {
            return;
        }

        // Skips SetActive when the blocker already has the wanted state.
        if (m_inputBlocker.activeSelf == m_blockInput)
        {
            return;
        }

        m_inputBlocker.SetActive(m_blockInput);
    }

    private void OnSelectEnd(FieldClear.eSelectType _type)
    {
        onSelectEnd.Execute_Action(_type);
    }

    private void OnDestroy()
    {
        // Clears the subscribers when this object is destroyed.
        onSelectEnd = null;
    }
}
