/*
 * Loads five effect prefabs through a resource pool, places a copy of each under this object, and
 * then plays their animations one at a time from a queue. Init hides the Canvas and starts an
 * async load for each animator that is still missing, then waits until every one is present.
 * Callers queue animation types with AddQue. Update takes the head of the queue, and
 * StartAnimation maps that type to an animator and a state name and shows the Canvas. Update then
 * polls that state until it finishes and reports the type through OnAnimationEnd. Dispose destroys
 * the copies and unloads the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// MainGameSceneのEff管理クラス.
/// </summary>
public class MainGameSceneEff : MonoBehaviour
{
	/// <summary>
	/// アニメーションの種類
	/// </summary>
	public enum eAnimationType
	{
		None,//何もしない
		Start_Before,//開始時アニメーション 暗転開始
		Start_End,//開始時アニメーション おわり
		Clear_Before,//クリア アニメーション 暗転開始
		Clear_End,//クリア アニメーション 暗転終了
		Lose_Before,//敗北 アニメーション 暗転開始
		Lose_End,//敗北 アニメーション 暗転終了
		ScoutSelect_Start,//偵察をしますかアニメーション開始
		ScoutSelect_End,//偵察をしますか終了
		RouletteStart_Start,//ルーレットスタートエフェクト開始
		RouletteStart_End,//ルーレットスタートエフェクト終了
		BlackFade_Start,//暗転開始
		BlackFade_End,//暗転終了
		Escape_Success_Start,//逃走成功開始
		Escape_Success_End,//逃走成功終了
		Escape_Fail_Start,//逃走失敗開始
		Escape_Fail_End,//逃走失敗終了
		Field_Clear,//ジャンルクリア
		Field_Out,//エリア遷移
		Start_MainGame,//ゲーム開始
	}

	/// <summary>
	/// アニメーションが終了したら呼ばれる.
	/// </summary>
	public Action<eAnimationType> OnAnimationEnd;

	/// <summary>
	/// 開始アニメーター.
	/// </summary>
	private Animator m_start_animator = null;

	/// <summary>
	/// ルーレットフェードアニメーター
	/// </summary>
	private Animator m_roulette_fade_animator = null;

	/// <summary>
	/// フェードアニメーター.
	/// </summary>
	private Animator m_black_fade_animator = null;

	/// <summary>
	/// 逃走アニメーター.
	/// </summary>
	private Animator m_escape_animator = null;

	/// <summary>
	/// 冒険開始
	/// </summary>
	private Animator m_start_main_game_animator = null;

	/// <summary>
	/// Cached Canvas of this GameObject, filled lazily by getCanvas.
	/// </summary>
	private Canvas m_canvas = null;

	/// <summary>
	/// リソースプール.
	/// </summary>
	private ResourcePool<string, Animator> m_effResourcePool = new ResourcePool<string, Animator>();

	/// <summary>
	/// Canvasの取得.
	/// </summary>
	private Canvas getCanvas
	{
		get
		{
			// Unity's bool conversion treats a destroyed Canvas as false, so the lookup is
			// repeated in that case as well as on first use.
			if (!m_canvas)
			{
				m_canvas = GetComponent<Canvas>();
			}
			return m_canvas;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <returns>The init.</returns>
	public IEnumerator Init()
	{
		//隠蔽
		if (getCanvas)
		{
			// The Canvas stays hidden until StartAnimation enables it for the first queued
			// animation.
			getCanvas.enabled = false;
		}

        //ロード
        bool createdStart = m_start_animator != null;
        // Each flag starts true when its animator already exists, so a repeated Init loads only
        // what is missing and the final WaitUntil does not wait on the rest.
        if (m_start_animator == null)
		{
			m_effResourcePool.Load_Add("Start", "Prefabs", "Start");
			m_effResourcePool.GetAsync("Start", (_animator) => 
			{ 
				// The callback may run after this component or its GameObject is gone; these early
				// returns skip instantiation and leave the flag unset.
				if (!this) return;
				if (!this.gameObject) return;
                // If the field was filled in the meantime, no second copy is made.
                if (m_start_animator) return;
				// The scene copy is parented under this transform, so its UI is drawn by this
				// object's Canvas hierarchy, while the loaded prefab stays in the pool.
				m_start_animator = UnityEngine.Object.Instantiate(_animator, this.transform);
                createdStart = true;
			});

		}

        //フェードのロード
        bool createdFade = m_black_fade_animator != null;
        if (m_black_fade_animator == null)
		{
			
			m_effResourcePool.Load_Add("BlackOut", "Prefabs", "BlackOut");
			m_effResourcePool.GetAsync("BlackOut", (_animator) => 
			{
                if (!this) return;
                if (!this.gameObject) return;
                if (m_black_fade_animator) return;
                m_black_fade_animator = UnityEngine.Object.Instantiate(_animator, this.transform);
                createdFade = true;
			}
			);
		}

        //ルーレット
        bool createdRouletteFade = m_roulette_fade_animator != null;
        if (m_roulette_fade_animator == null)
		{
			// Unlike the other prefabs, this one is loaded from the Roulette subfolder.
			m_effResourcePool.Load_Add("Roulette_ScoutChance", "Prefabs/Roulette", "Roulette_ScoutChance");
			m_effResourcePool.GetAsync("Roulette_ScoutChance", (_animator) => 
			{ 
				if (!this) return;
				if (!this.gameObject) return;
                if (m_roulette_fade_animator) return;
				m_roulette_fade_animator = UnityEngine.Object.Instantiate(_animator, this.transform);
                createdRouletteFade = true;
			});
		}

        //逃走
        bool createdEacape = m_escape_animator != null;
        if (m_escape_animator == null)
		{
			m_effResourcePool.Load_Add("Escape", "Prefabs", "Escape");
			m_effResourcePool.GetAsync("Escape", (_animator) => 
			{ 
				if (!this) return;
				if (!this.gameObject) return;
                if (m_escape_animator) return;
				m_escape_animator = UnityEngine.Object.Instantiate(_animator, this.transform);
                createdEacape = true;
			});

		}

        //ゲーム開始
        bool createdStartStage = m_start_main_game_animator != null;
        if (m_start_main_game_animator == null)
		{
			m_effResourcePool.Load_Add("Eff_StageStart", "Prefabs", "Eff_StageStart");
			m_effResourcePool.GetAsync("Eff_StageStart", (_animator) => 
			{ 
				if (!this) return;
				if (!this.gameObject) return;
                if (m_start_main_game_animator) return;
				m_start_main_game_animator = UnityEngine.Object.Instantiate(_animator, this.transform);
                createdStartStage = true;
			});
		}

        // Polled once per frame; Init finishes only when all five animators have been created or
        // were already present.
        yield return new WaitUntil(()=>(createdStart&&createdFade&&createdRouletteFade&&createdEacape&&createdStartStage));

    }

    /// <summary>
    /// Passes the stage records to the StartStageEffect on the stage-start copy; it does nothing
    /// before Init has created that copy, or if the component is missing.
    /// </summary>
    public void SetStageDatas(GameData.StageData _stageData, s_area_text.Record _areaText, s_chapter_text.Record _chapterText, s_stage_text.Record _stageText)
    {
        if (!m_start_main_game_animator) return;
        StartStageEffect start_Stage_Effect = m_start_main_game_animator.gameObject.GetComponent<StartStageEffect>();
        if (start_Stage_Effect == null) return;
        start_Stage_Effect.Init(_stageData, _areaText, _chapterText, _stageText);
    }

	/// <summary>
	/// 再生キュー.
	/// </summary>
	private List<eAnimationType> mAnimationQues = new List<eAnimationType>();
	/// <summary>
	/// オープンアニメーションを追加.
	/// </summary>
	/// <param name="_animationType"></param>
	public void AddQue(eAnimationType _animationType)
	{
		// Types play in the order added, and duplicates are kept and played twice.
		mAnimationQues.Add(_animationType);
	}

	/// <summary>
	/// アニメーションタイプ.
	/// </summary>
	private eAnimationType mAnimationType = eAnimationType.None;

	/// <summary>
	/// 再生中のアニメーター.
	/// </summary>
	private Animator mRunningAnimator = null;

	/// <summary>
	/// アニメーションステート
	/// </summary>
	private string mAnimationStateName = string.Empty;

	/// <summary>
	/// 更新.
	/// </summary>
	private void Update()
	{
        // Nothing is dequeued until the Start prefab has been instantiated, so types queued before
        // Init completes wait here.
        if (m_start_animator == null)
        {
            return;
        }
		// While an animation runs, the queue is left alone, and at most one effect plays at a
		// time.
		if (mRunningAnimator != null && mAnimationType != eAnimationType.None)
		{
			AnimatorStateInfo animatorStateInfo = mRunningAnimator.GetCurrentAnimatorStateInfo(0);

			// Right after Play, the state info can still describe the previous state, so only the
			// requested state's normalizedTime counts; 1 means one full pass, so a state at 0.5 is
			// halfway and keeps waiting.
			if (animatorStateInfo.IsName(mAnimationStateName))
			{
				//新アニメーションなら.
				if (animatorStateInfo.normalizedTime >= 1)
				{
					//Execute
					NullCheckUtil.Execute_Action(OnAnimationEnd, mAnimationType);
					// These are reset after the callback, so a handler still sees the old type;
					// the next queued item starts on the following frame at the earliest.
					mRunningAnimator = null;
					mAnimationType = eAnimationType.None;
					mAnimationStateName = string.Empty;
				}
			}
			return;
		}

		// A None entry returns a null animator, so it is consumed without any callback; for
		// example, the queue [None, BlackFade_Start] starts the fade one frame later.
		if (mAnimationQues.Count > 0)
		{
			mAnimationType = mAnimationQues[0];

			mRunningAnimator = StartAnimation(mAnimationType);
			mAnimationQues.RemoveAt(0);
		}
	}

	/// <summary>
	/// アニメーション再生開始.
	/// </summary>
	/// <param name="_animationType"></param>
	private Animator StartAnimation(eAnimationType animationType)
	{
		Animator rtAnimator = null;
		if(getCanvas)
		{
			getCanvas.enabled = true;
		}

		// The requested type is kept even when another type's state is played, so OnAnimationEnd
		// reports what was queued (Clear_Before, not BlackFade_Start).
		mAnimationType = animationType;
		switch (animationType)
		{
			case eAnimationType.None:
				break;

			case eAnimationType.Start_Before:
			case eAnimationType.Start_End:
				// Enum names double as Animator state names here, so renaming these members breaks
				// the lookup.
				mAnimationStateName = animationType.ToString();
					m_start_animator.Play(
						mAnimationStateName,
						0,
						0f);
				rtAnimator = m_start_animator;
				
				break;

			// The Clear, Lose, ScoutSelect, Field_Clear and Field_Out types reuse the generic
			// black fade states.
			case eAnimationType.Clear_Before:
				
					mAnimationStateName = eAnimationType.BlackFade_Start.ToString();
					m_black_fade_animator.Play(
		                mAnimationStateName,
		                0,
		                0f);
				
				rtAnimator = m_black_fade_animator;
				break;
			case eAnimationType.Clear_End:
				
					mAnimationStateName = eAnimationType.BlackFade_End.ToString();
					m_black_fade_animator.Play(
		                mAnimationStateName,
		                0,
		                0f);
				
				rtAnimator = m_black_fade_animator;
				break;

			case eAnimationType.Lose_Before:
				mAnimationStateName = eAnimationType.BlackFade_Start.ToString();
					m_black_fade_animator.Play(
		                mAnimationStateName,
		                0,
		                0f);
				
				rtAnimator = m_black_fade_animator;
				break;
			case eAnimationType.Lose_End:
				mAnimationStateName = eAnimationType.BlackFade_End.ToString();
					m_black_fade_animator.Play(
		                mAnimationStateName,
		                0,
		                0f);
				
				rtAnimator = m_black_fade_animator;
				break;

			case eAnimationType.ScoutSelect_Start:
				mAnimationStateName = eAnimationType.BlackFade_Start.ToString();
					m_black_fade_animator.Play(
		                mAnimationStateName,
		                0,
		                0f);
				
				rtAnimator = m_black_fade_animator;
				break;
			case eAnimationType.ScoutSelect_End:
				mAnimationStateName = eAnimationType.BlackFade_End.ToString();
					m_black_fade_animator.Play(
		                mAnimationStateName,
		                0,
		                0f);
				
				rtAnimator = m_black_fade_animator;
				break;

			case eAnimationType.RouletteStart_Start:
			case eAnimationType.RouletteStart_End:
				mAnimationStateName = animationType.ToString();
					m_roulette_fade_animator.Play(
					mAnimationStateName,
					0,
					0f);
				rtAnimator = m_roulette_fade_animator;
				break;

			case eAnimationType.BlackFade_Start:
			case eAnimationType.BlackFade_End:
				mAnimationStateName = animationType.ToString();
					m_black_fade_animator.Play(
		                mAnimationStateName,
		                0,
		                0f);

				rtAnimator = m_black_fade_animator;
					break;

			case eAnimationType.Escape_Success_Start:
			case eAnimationType.Escape_Fail_Start:
				// Both escape results share one opening state and differ only in their end states.
				mAnimationStateName = "Escape_Start";
					m_escape_animator.Play(
		                mAnimationStateName,
		                0,
		                0f);
				
				rtAnimator = m_escape_animator;
				break;

			case eAnimationType.Escape_Success_End:
				mAnimationStateName = animationType.ToString();
					m_escape_animator.Play(
		                mAnimationStateName,
		                0,
		                0f);
				
				rtAnimator = m_escape_animator;
				break;
			case eAnimationType.Escape_Fail_End:
				mAnimationStateName =  animationType.ToString();
				m_escape_animator.Play(
					mAnimationStateName,
					0,
					0f);

				rtAnimator = m_escape_animator;
				break;

			case eAnimationType.Field_Clear:
				mAnimationStateName = eAnimationType.BlackFade_Start.ToString();
					m_black_fade_animator.Play(
		                mAnimationStateName,
		                0,
		                0f);
				rtAnimator = m_black_fade_animator;
				break;
			case eAnimationType.Field_Out:
				mAnimationStateName = eAnimationType.BlackFade_Start.ToString();
					m_black_fade_animator.Play(
		                mAnimationStateName,
		                0,
		                0f);
				rtAnimator = m_black_fade_animator;
				break;
			case eAnimationType.Start_MainGame:
				// The stage-start effect uses a fixed state name rather than an enum name.
				mAnimationStateName = "Open";
					m_start_main_game_animator.Play(
		                mAnimationStateName,
		                0,
		                0f);
				rtAnimator = m_start_main_game_animator;
				break;
		}

		// Null only for None, which leaves Update idle and fires no callback.
		return rtAnimator;
	}

	/// <summary>
	/// クリア.
	/// </summary>
	public void Clear()
	{
		// Only pending entries are dropped; a running animation continues and still reports its
		// end.
		mAnimationQues.Clear();
	}

	/// <summary>
	/// Dispose.
	/// </summary>
	public void Dispose()
	{
		// Destroy takes effect at the end of the frame; after that, Unity's equality treats these
		// fields as null, so a later Init would load and create them again.
		if(m_start_animator)
		{
			GameObject.Destroy(m_start_animator.gameObject);
		}

        if(m_roulette_fade_animator)
        {
            GameObject.Destroy(m_roulette_fade_animator.gameObject);
        }

		if(m_black_fade_animator)
		{
			GameObject.Destroy(m_black_fade_animator.gameObject);
		}

		if(m_escape_animator)
		{
			GameObject.Destroy(m_escape_animator.gameObject);
		}

		if(m_start_main_game_animator)
		{
			GameObject.Destroy(m_start_main_game_animator.gameObject);
		}

		// The pool is unloaded only after the scene copies have been scheduled for destruction.
		m_effResourcePool.UnLoad();
	}
}
