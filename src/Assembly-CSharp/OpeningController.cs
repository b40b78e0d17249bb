/*
 * Runs the title-screen opening as a state machine. First comes a horizontally scrolling manga of
 * PAGE_MAX pages, then a fade into a castle scene where dialogue lines are typed out one character
 * at a time, and finally a fade-out that changes the scene to Home. Load and Init must run before
 * the page buttons respond: Load reads each page's sound info and readies its voices, and Init
 * copies the dialogue and starts loading talker sprites. Update advances whichever eState is
 * current, and the button handlers act only in particular states, so presses during scrolls or
 * fades are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/*
* タイトルでのOP制御.
*/
public class OpeningController : MonoBehaviour
{
	/// <summary>
	/// Seconds between a page turn and the playing of that page's SE or voice, counted down in
	/// Update.
	/// </summary>
	private const float PLAY_SOUND_DELAY = 0.25f;


	/// <summary>
	/// Flow: PageWait and PageScroll alternate, then FadeOut, FadeIn, Castle, then SerifWait and
	/// SerifTapWait per line, ending in CastleFinish; None holds until Init sets PageWait.
	/// </summary>
	enum eState
	{
		None,
		FadeOut,
		FadeIn,
		PageWait,
		PageScroll,
		Castle,
		SerifWait,
		SerifTapWait,
		CastleFinish,
	}

	[SerializeField]
	private Animator m_StartFadeIn = null;

	[SerializeField]
	private Animator m_anmFade = null;

	[SerializeField]
	private Transform m_pageRoot = null;

	[SerializeField]
	private TextMeshProUGUI m_nowPageCount = null;

	[SerializeField]
	private GameObject mObjPrevBtn = null;

	[SerializeField]
	private GameObject m_Castle = null;

	[SerializeField]
	private Animator m_anmSerifWindow = null;

	[SerializeField]
	private Image mImgSerifChara = null;

	[SerializeField]
	private TextMeshProUGUI mTxtName = null;

	[SerializeField]
	private TextMeshProUGUI mTxtSerif = null;
	[SerializeField]
	private GameObject m_objEgg = null;

	private float intervalForCharDisplay = 0.05f;    // １文字の表示にかかる時間
	private float timeBeganDisplay = 1f;    // 文字列の表示を開始った時間
	private float timeUntilDisplay = 0;        // 文字列の表示が完了するまでの時間
	/// <summary>
	/// Starting at -1 makes the first UpdateSerif call write the text even when zero characters are
	/// due.
	/// </summary>
	private int lastUpdateCharCount = -1;    // 前回Update時の文字数

	private List<s_opening_serif.Record> mSerifText;
	private int m_SerifIndex = 0;
	private ResourcePool<int, Sprite> m_talkerResource = new ResourcePool<int, Sprite>();
	private int m_SerifTalkerId = -1;
	private SerifVoice m_serifVoice = new SerifVoice();
	private List<s_manga_sound_info.Record> soundInfos;
	private float m_play_se_delay_time = 0f;

	private eState m_eState = eState.None;
	/// <summary>
	/// Horizontal offset per page: page n sits at x = n * -788, so page 2 ends at -1576.
	/// </summary>
	private readonly float MOVE_PIXEL = -788;
	private readonly int PAGE_MAX = 6;
	private readonly float m_moveTime = 0.25f;
	private Vector3 start_pos = Vector3.zero;
	private Vector3 end_pos = Vector3.zero;
	private float startTime = 0;

	private int m_pageNow = 0;

	/// <summary>
	/// 事前読み込み
	/// </summary>
	public IEnumerator Load()
	{
		GameObjectUtil.SetActiveWhenNeeded(m_Castle, false);
		m_StartFadeIn.enabled = false;

		this.soundInfos = StaticTextLoader.GetMangaSeInfos(0);
		List<string> playingVoices = new List<string>();
		for(int i = 0; i < this.soundInfos.Count; i++)
		{
			playingVoices.Add(this.soundInfos[i].playing_voice);
		}
		this.m_serifVoice.StartReadyScenarioVoices(playingVoices);

		yield break;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public IEnumerator Init()
	{
		List<int> loadTalkerIds = new List<int>();
		List<s_opening_serif.Record> _serifText = StaticTextLoader.GetOpeningSerifTexts();
		mSerifText = new List<s_opening_serif.Record>();
		for (int i = 0; i < _serifText.Count; i++)
		{
			mSerifText.Add(_serifText[i].Clone());
			// The nickname placeholder is replaced in the record returned by Clone, not in the
			// record list from the loader.
			mSerifText[i].serif = mSerifText[i].serif.Replace("nickname", DB.mUser.nickName);

			// Each talker's sprite load is requested only once; SetSerif later reads it with Get,
			// and this callback only checks that the object still exists.
			if (!loadTalkerIds.Contains(mSerifText[i].talker_id))
			{
				loadTalkerIds.Add(mSerifText[i].talker_id);
				var _record = StaticTextLoader.GetTalkerData(mSerifText[i].talker_id);
				m_talkerResource.Load_Add(_record.talker_id, _record.path, _record.name);
				m_talkerResource.GetAsync(_record.talker_id,
				   (_sp) => 
				   {
				   		if (!this) return;
						if (!this.gameObject) return;

				   }
			   );
			}
		}

		if (m_nowPageCount != null)
		{
			m_nowPageCount.text = (m_pageNow+ 1).ToString();
		}

		GameObjectUtil.SetActiveWhenNeeded(mObjPrevBtn, false);

		// PageWait is the only state in which OnPressNext and OnPressPre act.
		m_eState = eState.PageWait;

		yield break;
	}

    public void StartFadeIn()
    {
        m_StartFadeIn.enabled = true;
        // page_index in the sound data is one-based, so the first page plays index 1.
        this.PlayMangaSound(m_pageNow + 1);
    }

	private void Update()
	{
		// Each page turn resets this timer, so quick presses play only the page reached last, once
		// the delay runs out.
		if(this.m_play_se_delay_time > 0)
		{
			this.m_play_se_delay_time -= Time.deltaTime;

			if(this.m_play_se_delay_time <= 0)
			{
				this.m_play_se_delay_time = 0;
				this.PlayMangaSound(this.m_pageNow + 1);
			}
		}
		switch (m_eState)
		{
			case eState.PageScroll:
				{
					float targetTime = (Time.timeSinceLevelLoad - startTime);
					if(targetTime > m_moveTime)
					{
						m_eState = eState.PageWait;
						m_pageRoot.localPosition = end_pos;
					}
					// After 0.1 s of a 0.25 s scroll, lerpValue is 0.4; on the overshooting frame
					// it exceeds 1, which Vector3.Lerp clamps, leaving the root at end_pos.
					float lerpValue = targetTime / m_moveTime;

					m_pageRoot.localPosition = Vector3.Lerp(start_pos,end_pos, lerpValue);
				}
				break;
			case eState.FadeOut:
				// Waits until the animator has actually entered the fade-out state; normalizedTime
				// above 1 means one full play has finished.
				if (!m_anmFade.GetCurrentAnimatorStateInfo(0).IsName("Scenario_FadeOut"))
				{
					break;
				}

				if (m_anmFade.GetCurrentAnimatorStateInfo(0).normalizedTime > 1f)
				{
					// The fade-in and castle BGM also wait for the subspace SE started by
					// OnPressNext to stop.
					if (!SoundManager.Instance.IsSePlaying(SoundManager.SE_IDS.SE_SCENARIO_SUBSPACE))
					{
						m_anmFade.SetTrigger("Scenario_FadeIn");
						GameObjectUtil.SetActiveWhenNeeded(m_Castle, true);

						m_eState = eState.FadeIn;

						SoundManager.PlayBgmWithIntro(SoundManager.BGM_IDS.CASTLE);
					}
				}
				break;
			case eState.FadeIn:
				if (!m_anmFade.GetCurrentAnimatorStateInfo(0).IsName("Scenario_FadeIn"))
				{
					break;
				}

				if (m_anmFade.GetCurrentAnimatorStateInfo(0).normalizedTime > 1f)
				{
					m_eState = eState.Castle;
				}
				break;

			case eState.CastleFinish:
				if (!m_anmFade.GetCurrentAnimatorStateInfo(0).IsName("Scenario_FadeOut"))
				{
					break;
				}

				if (m_anmFade.GetCurrentAnimatorStateInfo(0).normalizedTime > 1f)
				{
					//フェードアウトが終わったのでChangeSceneします.
					SceneManager.Instance.ChangeScene(SceneManager.eScene.Home);
				}

				break;

			// Castle lasts one frame: SetSerif moves on to SerifWait, or to CastleFinish if no
			// lines remain.
			case eState.Castle:
				{
					SetSerif();
					m_anmSerifWindow.SetTrigger("Open");
				}
				break;

			case eState.SerifWait:
				{
					UpdateSerif();
				}
				break;

			case eState.SerifTapWait:
				break;
		}
	}

	private void MovePage()
	{
		if (m_nowPageCount != null)
		{
			m_nowPageCount.text = (m_pageNow + 1).ToString();
		}

		GameObjectUtil.SetActiveWhenNeeded(mObjPrevBtn, (m_pageNow > 0));

		startTime = Time.timeSinceLevelLoad;
		start_pos = m_pageRoot.localPosition;
		end_pos = new Vector3(m_pageNow * MOVE_PIXEL,0,0);
		m_eState = eState.PageScroll;
	}


	public void OnPressNext()
	{

		if (m_eState != eState.PageWait)
		{
			return;
		}
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
		m_pageNow += 1;
		// Pressing next on the last page (index 5, making it 6) fades out instead of scrolling.
		if(m_pageNow >= PAGE_MAX)
		{
			SoundManager.PlaySe(SoundManager.SE_IDS.SE_SCENARIO_SUBSPACE);

			GameObjectUtil.SetActiveWhenNeeded(m_anmFade.gameObject, true);
			m_eState = eState.FadeOut;

			// BGMフェードアウト
			SoundManager.StopBgm(3.0f);
			return;
		}

		this.m_play_se_delay_time = PLAY_SOUND_DELAY;

		MovePage();
	}

	public void OnPressPre()
	{
		Debug.LogWarning("m_eState : " + m_eState);

		if(m_eState != eState.PageWait)
		{
			return;
		}
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
		this.m_pageNow -= 1;
		// At page 0 the index is clamped and nothing scrolls, though the cancel SE has already
		// played.
		if (this.m_pageNow < 0)
		{
			this.m_pageNow = 0;
			return;
		}
		this.m_play_se_delay_time = PLAY_SOUND_DELAY;

		MovePage();
	}

	public void OnPressSkip()
	{
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
		switch (m_eState)
		{
			case eState.PageScroll:
			case eState.PageWait:
				// A skip during a scroll leaves the page root where the scroll stopped, because
				// the PageScroll case in Update no longer runs.
				GameObjectUtil.SetActiveWhenNeeded(m_anmFade.gameObject, true);
				m_eState = eState.FadeOut;
				break;
			case eState.Castle:
			case eState.SerifWait:
			case eState.SerifTapWait:
				// Turning the fade object off and then on restarts its Animator, so CastleFinish
				// waits for a fresh Scenario_FadeOut.
				GameObjectUtil.SetActiveWhenNeeded(m_anmFade.gameObject, false);
				GameObjectUtil.SetActiveWhenNeeded(m_anmFade.gameObject, true);
				m_eState = eState.CastleFinish;
				break;
		}
	}

	/// <summary>
	/// 端末の戻るボタン処理
	/// </summary>
	public void OnBackButton()
	{
		// Back presses during scrolls, fades or CastleFinish are ignored; on the first page, back
		// skips the opening.
		switch(m_eState)
		{
			case eState.PageWait:
				
				if(m_pageNow == 0)
				{
					this.OnPressSkip();
				} else
				{
					this.OnPressPre();
				}
			break;
			case eState.Castle:
			case eState.SerifWait:
			case eState.SerifTapWait:
				this.OnPressSkip();
				break;
		}
	}
	public void SetSerif()
	{
		// Running past the last line closes the window and fades out to finish.
		if (mSerifText.Count <= 0 || mSerifText.Count <= m_SerifIndex)
		{
			m_anmSerifWindow.SetTrigger("Close");
			GameObjectUtil.SetActiveWhenNeeded(m_anmFade.gameObject, false);
			GameObjectUtil.SetActiveWhenNeeded(m_anmFade.gameObject, true);
			m_eState = eState.CastleFinish;

			// BGMフェードアウト
			SoundManager.StopBgm(2.0f);
			return;
		}

		// The portrait changes only when the talker changes and its sprite has loaded; otherwise
		// m_SerifTalkerId stays the same, so a later line tries again.
		if (mImgSerifChara != null && m_SerifTalkerId != mSerifText[m_SerifIndex].talker_id)
		{
			Sprite _sprite = null;
			m_talkerResource.Get(mSerifText[m_SerifIndex].talker_id, out _sprite);
			if (_sprite != null)
			{
				m_SerifTalkerId = mSerifText[m_SerifIndex].talker_id;
				mImgSerifChara.sprite = _sprite;
			}
		}

		mTxtName.text = mSerifText[m_SerifIndex].name;
		mTxtSerif.text = string.Empty;

		timeBeganDisplay = Time.time;
		// A 40-character line at 0.05 s per character takes 2 s to display.
		timeUntilDisplay = mSerifText[m_SerifIndex].serif.Length * intervalForCharDisplay;
		lastUpdateCharCount = -1;
		GameObjectUtil.SetActiveWhenNeeded(this.m_objEgg, false);

		m_eState = eState.SerifWait;
	}

	public void UpdateSerif()
	{
		if (mSerifText.Count <= 0 || mSerifText.Count <= m_SerifIndex)
		{
			GameObjectUtil.SetActiveWhenNeeded(m_anmFade.gameObject, false);
			GameObjectUtil.SetActiveWhenNeeded(m_anmFade.gameObject, true);
			m_eState = eState.CastleFinish;
			return;
		}

		// One second into that 2 s line, 1/2 × 40 gives 20 characters shown.
		int _charCount = (int)(Mathf.Clamp01((Time.time - timeBeganDisplay) / timeUntilDisplay) * mSerifText[m_SerifIndex].serif.Length);
		if (_charCount != lastUpdateCharCount)
		{
			lastUpdateCharCount = _charCount;
			mTxtSerif.text = mSerifText[m_SerifIndex].serif.Substring(0, _charCount);

			// Taps for the next line are accepted only once the full text is shown.
			if (lastUpdateCharCount == mSerifText[m_SerifIndex].serif.Length)//終了処理.
			{
				m_eState = eState.SerifTapWait;
			}
		}
	}

	public void OnPressSerifNext()
	{
		// Taps while a line is still typing are ignored; there is no fast-forward.
		if (m_eState != eState.SerifTapWait)
		{
			return;
		}

		m_SerifIndex++;
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
		SetSerif();
	}

	private void OnDestroy()
	{
		// Frees talker sprites, every scenario-type SE and all prepared voices when the scene is
		// torn down.
		m_talkerResource.UnLoad();

		List<s_se_info.Record> se_infos = StaticTextLoader.GetSeTypeData(SoundManager.SE_TYPE.SE_TYPE_SCENARIO);

		foreach(var record in se_infos)
		{
			SoundManager.UnLoadSe((SoundManager.SE_IDS)record.id);
		}

		this.m_serifVoice.UnloadAll();
	}

	private void PlayMangaSound(int page_index)
	{
		// Only the first record with a matching page is used; a playing_se of 0 means no SE, and a
		// voice stops any voice already playing.
		foreach(var info in this.soundInfos)
		{
			if(info.page_index == page_index)
			{
				if(info.playing_se != 0)
				{
					SoundManager.PlaySe((SoundManager.SE_IDS)info.playing_se);
				}

				if(!StringUtil.IsNullOrEmptyOrWhiteSpace(info.playing_voice))
				{
					SoundManager.StopVoice();
					this.m_serifVoice.Play(info.playing_voice, false);
				}
				break;
			}
		}
	}
}
