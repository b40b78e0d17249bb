// =====================================================================================================================
// ステージクリア
// =====================================================================================================================
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;

/// <summary>
/// Stage-clear panel whose Map, Next, Prev and Retry buttons are handled by MultiSelectViewBase.
/// SetStageId decides which buttons show and loads the unit icons. OnPress intercepts Next so it
/// can show either a no-next-stage popup or an optional warning before the press reaches the base
/// class.
/// </summary>
public class FieldClear : MultiSelectViewBase<FieldClear.eSelectType>
{
	// MultiSelectViewBase
	[System.Serializable]
	public class MultiSelectFieldClearData : MultiSelectData { }

	/// <summary>
	/// These values are the selections passed to OnPress. Map is also what the back button triggers
	/// through OnPushBackButton.
	/// </summary>
	public enum eSelectType : int
	{
		Map = 0,
		Next = 1,
		Prev = 2,
		Retry = 3,
	}

	/// <summary>
	/// Animation names exposed through OpenAnimName and CloseAnimName for whoever plays them on the
	/// animator returned by getAnimator.
	/// </summary>
	public static readonly string OPEN_ANIM_NAME = "Eff_Goal_Open";
	public static readonly string CLOSE_ANIM_NAME = "Eff_Goal_Close";

	/// <summary>
	/// Paths given to StaticTextLoader.GetBranchText to pick the icon list title, one for town
	/// stages and one for the rest.
	/// </summary>
	private static readonly string[] ICON_TITLE_IS_TOWN_PATH = new string[] { "StageClearIconTitle", "IsTown" };
	private static readonly string[] ICON_TITLE_NOT_TOWN_PATH = new string[] { "StageClearIconTitle", "NotTown" };

	/// <summary>
	/// Text key for the bottom warning line and window key for the title and body of the next-stage
	/// warning popup.
	/// </summary>
	private static readonly string[] POPUP_WARING_TEXT_KEY = new string[] { "StageClearNextWarning" };
	private static readonly string POPUP_WARING_CONTENT_KEY = "StageClearNextWarningWindow";

	[SerializeField]
	private List<MultiSelectFieldClearData> m_dataList = null;

	[SerializeField]
	private Animator m_animator = null;

	[SerializeField]
	private GameObject m_nextMaskObject = null;

	[SerializeField]
	private GameObject m_retryObject = null;

	[SerializeField]
	private GameObject m_prevObject = null;

	[SerializeField]
	private GameObject m_recommendedObject = null;

	[SerializeField]
	private TextMeshProUGUI m_iconListTitle = null;

	[SerializeField]
	private StageUnitIconList m_unitIconList = null;

	//--------------------------------------------------
	private List<MultiSelectData> m_buttonData = null;
	/// <summary>
	/// Set by SetStageId when DB returns no next stage for the given id. OnPress reads it so Next
	/// opens the no-next-stage popup instead. It stays false until SetStageId has run.
	/// </summary>
	private bool m_isNoNextStage = false;

	//--------------------------------------------------
	private bool m_havingOver
	{
		// With no icon list assigned this reports false, so the recommended marker shows and the
		// next-stage warning is not suppressed by it.
		get
		{
			if (!m_unitIconList)
			{
				return false;
			}

			return m_unitIconList.HavingOver;
		}
	}

	public string OpenAnimName { get { return OPEN_ANIM_NAME; } }

	public string CloseAnimName { get { return CLOSE_ANIM_NAME; } }

	public Animator getAnimator { get { return m_animator; } }

	//--------------------------------------------------
	public IEnumerator PreSetStageId(int _stageId, MonoBehaviour _coroutineOwner)
	{
		// Only preloads the icons (preload flag true) and leaves buttons, marker and title
		// untouched. A missing or destroyed owner ends the coroutine at once with nothing done.
		if (!_coroutineOwner)
		{
			yield break;
		}

		var stageText = StaticTextLoader.GetStageText(_stageId);
		var isTown = StaticTextLoader.IsTownStage(stageText);

		yield return StartSetupIcons(_stageId, _coroutineOwner, isTown, true);
	}

	public IEnumerator SetStageId(int _stageId, MonoBehaviour _coroutineOwner)
	{
		if (!_coroutineOwner)
		{
			yield break;
		}

		// 次ステージがないかのチェック
		m_isNoNextStage = (DB.GetNextStageData(_stageId) == null);

		// ステージの種類を判別する
		var stageText = StaticTextLoader.GetStageText(_stageId);
		var isTown = StaticTextLoader.IsTownStage(stageText);

		// リトライボタンを町以外で表示にする
		if (m_retryObject)
		{
			// Retry shows only outside towns and Prev only in towns, so the two are never active
			// together.
			GameObjectUtil.SetActiveWhenNeeded(m_retryObject, !isTown);
		}

		//前へボタンを町のみ表示にする
		if (m_prevObject)
		{
			GameObjectUtil.SetActiveWhenNeeded(m_prevObject, isTown);
		}

		// Icons are set up before the recommended marker, because m_havingOver reads the icon
		// list, which must already hold this stage's data.
		yield return StartSetupIcons(_stageId, _coroutineOwner, isTown, false);

		// おすすめの表示/非表示
		if (m_recommendedObject)
		{
			GameObjectUtil.SetActiveWhenNeeded(m_recommendedObject, !m_havingOver);
		}

		// アタッカーリストのタイトル
		if (m_iconListTitle)
		{
			m_iconListTitle.text = StaticTextLoader.GetBranchText(isTown ? ICON_TITLE_IS_TOWN_PATH : ICON_TITLE_NOT_TOWN_PATH);
		}

		// The final yield makes the coroutine finish one frame after the last setup step.
		yield return null;
	}

	public override void Init()
	{
		base.Init();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	/// <summary>
	/// Forwards the owner's enable and disable to the icon list; does nothing when no list is
	/// assigned.
	/// </summary>
	public void OnOwnerEnable()
	{
		if (m_unitIconList)
		{
			m_unitIconList.OnOwnerEnable();
		}
	}

	public void OnOwnerDisable()
	{
		if (m_unitIconList)
		{
			m_unitIconList.OnOwnerDisable();
		}
	}

	protected override void OnPress(eSelectType _select)
	{
		// The confirm sound plays for every press, including presses that only open a popup.
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		// 次ステージが無いかの判定
		if (_select == eSelectType.Next && m_isNoNextStage)
		{
			// With no next stage, Next never reaches the base handler; the popup only informs the
			// player.
			OpenNoNextStagePopup();
			return;
		}

		// 次ステージに進んだ時の注意ポップ
		if (_select == eSelectType.Next &&
			!m_havingOver && !StaticMainGameInputData.stopNextStageWarning)
		{
			// base.OnPress is deferred into the OK callback, so Next proceeds only on
			// confirmation. The warning appears only when the icon list does not report HavingOver
			// and the player has not switched the warning off.
			OpenWaring(() => { base.OnPress(_select); });

			return;
		}

		base.OnPress(_select);
	}

	private IEnumerator StartSetupIcons(int _stageId, MonoBehaviour _coroutineOwner, bool _isTown, bool _isPreLoad)
	{
		// Passes the stage, owner, town flag and preload flag straight to the icon list's own
		// coroutine.
		yield return m_unitIconList.StartSetupIcons(_stageId, _coroutineOwner, _isTown, _isPreLoad);
	}

	/// <summary>
	/// Both buttons store the toggle value in StaticMainGameInputData.stopNextStageWarning, so the
	/// warning is silenced even when the player cancels. Only OK runs _onPressOk, and it does so
	/// after the popup is closed.
	/// </summary>
	private void OpenWaring(System.Action _onPressOk)
	{
		var content = StaticTextLoader.GetWindowText(POPUP_WARING_CONTENT_KEY);

		// The handler exists before the callbacks so they can close the popup through it.
		// OverrideQue then attaches the queue entry returned by Open.
		var handler = new PopupQueHander();
		var param = new Popup_CommonWithToggle.PopupParam
		{
			bottomWarningContent = StaticTextLoader.GetBranchText(POPUP_WARING_TEXT_KEY),
			enableWarningIcon = true,

			title = content.title,
			content = content.content,

			buttonType = Popup_CommonWithToggle.eButtonType.OkCancel,

			// キャンセルも処理は同じ
			onPressCancel = (bool _stopWarning) =>
			{
				StaticMainGameInputData.stopNextStageWarning = _stopWarning;
				PopupManager.Instance.Close(handler);
			},
			onPressOk = (bool _stopWarning) =>
			{
				StaticMainGameInputData.stopNextStageWarning = _stopWarning;
				PopupManager.Instance.Close(handler);
				NullCheckUtil.Execute_Action(_onPressOk);
			},

			toggleText = StaticTextLoader.GetCommonText("StageClearNextWarningToggle"),
			toggleOnText = StaticTextLoader.GetCommonText("StageClearNextWarningOn"),
			toggleOffText = StaticTextLoader.GetCommonText("StageClearNextWarningOff"),
			defaultToggleValue = false
		};

		handler.OverrideQue(
			PopupManager.Instance.Open<Popup_CommonWithToggle>(param)
		);
	}

	/// <summary>
	/// 次のステージがなかったときのポップ
	/// </summary>
	private void OpenNoNextStagePopup()
	{
		var content = StaticTextLoader.GetWindowText("NoNextStage");
		var handler = new PopupQueHander();
		// A null title or body is replaced with an empty string before it reaches the popup.
		var param = new Popup_Common.PopupCommonParam
		{
			title = (content.title == null) ? string.Empty : content.title,
			content = (content.content == null) ? string.Empty : content.content,
			buttonType = Popup_Common.eButtonType.OkOnly,

			onPressOk = () =>
			{
				// The popup's own OK plays the confirm sound again and just closes; nothing else
				// follows.
				SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
				PopupManager.Instance.Close(handler);
			},
		};
	
		handler.OverrideQue(
		PopupManager.Instance.Open<Popup_Common>(param)
		);
	}

	private void OnEnable()
	{
		// The back button is registered only while this panel is enabled and removed again in
		// OnDisable.
		AddBackButton( false );
	}

	private void OnDisable()
	{
		RemoveBackButton();
	}

	protected override bool OnPushBackButton()
	{
		// Back behaves exactly like pressing Map, including the sound.
		OnPress(eSelectType.Map);
		return false;
	}

	protected override List<MultiSelectData> ButtonData
	{
		get
		{
			if (m_buttonData == null)
			{
				// Built once from the serialized list on first access and cached, so later edits
				// to m_dataList are not reflected.
				m_buttonData = m_dataList.Cast<MultiSelectData>().ToList();
			}

			return m_buttonData;
		}
	}
}
