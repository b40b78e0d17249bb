/*
 * Drives a three-level stage picker: area list, then chapter view, then stage list. The current
 * level is held in m_selectState, and each step swaps the visible child view, the title and back
 * labels, and the callbacks that fire. Initialize must run first. It wires the child views'
 * callbacks to this component, reads each panel's starting top anchor as its open height, and
 * seeds the two smoothers. OnPressBack, called directly or through the base class's back hook
 * while enabled, steps up one level, and from the area level hands off to cb_backToHome. Each
 * frame, Update eases the chapter and stage panels' top anchors toward their targets.
 */
using UnityEngine;
using TMPro;
using System;
using UnityEngine.Assertions;

public class StageSelectUI : BackButtonBaseComponent
{
	/// <summary>
	/// None is set only after leaving for home, and OnPressBack handles it the same as Area.
	/// </summary>
	private enum eSelectState
	{
		None,
		Area,
		Chapter,
		Stage,
	}

	/// <summary>
	/// Outgoing events for the owner, each raised through NullCheckUtil.Execute_Action.
	/// </summary>
	public Action<int, int, int, int> cb_onSelectStage { get; set; }
	public Action<int, int, int, int> cb_onDetailStage { get; set; }
	public Action<int, int, int> cb_onSelectChapter { get; set; }
	public Action<int, int, int> cb_onDetailChapter { get; set; }
	public Action<int, int> cb_onSelectArea { get; set; }
	public Action cb_onAreaSnap { get; set; }

	public Action cb_backToHome { get; set; }
	public Action cb_backToSelectArea { get; set; }
	public Action cb_backToSelectChapter { get; set; }

	[SerializeField]
	private RectTransform m_safeArea;
	[SerializeField]
	private AreaSelectListView m_areaSelectListView;
	[SerializeField]
	private AreaSelectView m_chapterSelectView;

	[SerializeField]
	private StageSelectView m_stageSelectView;
	[SerializeField]
	private TextMeshProUGUI m_titleText;
	[SerializeField]
	private TextMeshProUGUI m_backButtonText;
	[SerializeField]
	private RectTransform m_mapCenterTrans;

	/// <summary>
	/// Each back label names where the next press leads: home from the area list, the area list
	/// from chapter select, and chapter select from stage select.
	/// </summary>
	readonly string BACK_HOME_TEXT = "もどる";
	readonly string BACK_AREA_SELECT_TEXT = "もどる";
	readonly string BACK_CHAPTER_SELECT_TEXT = "もどる";

	readonly string AREA_SELECT_TEXT = "エリア選択";
	readonly string CHAPTER_SELECT_TEXT = "章選択";
	readonly string STAGE_SELECT_TEXT = "ステージ選択";

	/// <summary>
	/// Collapsed height, added to a panel's bottom anchor. With anchorMin.y at 0.2, the chapter
	/// panel collapses to a top anchor of 0.268.
	/// </summary>
	readonly float MIN_SELECT_AREA_ANCHOR_Y_OFFSET = 0.068f;
	readonly float MIN_SELECT_STAGE_ANCHOR_Y_OFFSET = 0.075f;

	/// <summary>
	/// Open top anchors. Initialize replaces these defaults with each panel's laid-out anchorMax.y,
	/// and both the open targets and the open/closed tests compare against them.
	/// </summary>
	float m_maxStageSelectYAnchor = 1.0f;
	float m_maxAreaSelectYAnchor = 1.0f;

	/// <summary>
	/// Each smoother eases one panel's anchorMax.y, and UpdateSizeSmooth reads smoothNormalize from
	/// it every frame.
	/// </summary>
	SmoothNormalize m_areaSizeSmooth = new SmoothNormalize();
	SmoothNormalize m_stageSizeSmooth = new SmoothNormalize();

	/// <summary>
	/// Cached in Initialize and null when the matching view is missing; UpdateSizeSmooth checks
	/// them before writing.
	/// </summary>
	RectTransform m_stageSelectViewTrans;
	RectTransform m_areaSelectViewTrans;

	// 最初はエリア
	int m_worldId = 1;
	eSelectState m_selectState = eSelectState.Area;

	public void Initialize()
	{
		// The area list starts visible while the chapter and stage views start hidden, matching
		// the Area state set at the end.
		if (m_areaSelectListView)
		{
			m_areaSelectListView.cb_onSelectArea = OnSelectAreaFromList;
			m_areaSelectListView.worldId = m_worldId;
			m_areaSelectListView.SetViewActive(true);
		}
		if (m_chapterSelectView)
		{
			m_areaSelectViewTrans = m_chapterSelectView.transform as RectTransform;
			m_chapterSelectView.Initialize();
			m_chapterSelectView.cb_onSnapStart = OnAreaStartSnap;
			m_chapterSelectView.cb_onSelectArea = OnSelectAreaFromChapterSelect;
			m_chapterSelectView.cb_onSelectChapter = OnSelectChapter;
			m_chapterSelectView.cb_onDetailChapter = OnDetailChapter;
			m_chapterSelectView.worldId = m_worldId;
			m_chapterSelectView.SetViewActive(false);
			// The panel's laid-out height is taken as its fully open height.
			m_maxAreaSelectYAnchor = ((RectTransform)m_chapterSelectView.transform).anchorMax.y;
		}
		if (m_stageSelectView)
		{
			m_stageSelectViewTrans = m_stageSelectView.transform as RectTransform;
			m_stageSelectView.cb_onSelectStage = OnSelectStage;
			m_stageSelectView.cb_onDetailStage = OnDetailStage;
			m_stageSelectView.SetViewActive(false);
			m_maxStageSelectYAnchor = ((RectTransform)m_stageSelectView.transform).anchorMax.y;
		}
		if (m_titleText)
		{
			m_titleText.text = AREA_SELECT_TEXT;
		}

		// This must follow the anchor reads, because it seeds both smoothers with the open
		// heights; until it runs, Update moves nothing.
		InitSizeSmooth();

		m_selectState = eSelectState.Area;
	}

	public void UpdateWorldData()
	{
		if (m_areaSelectListView)
		{
			// Pushes m_worldId to the area list and has the chapter view refresh its world data.
			m_areaSelectListView.SelectWorld(m_worldId);
		}
		if (m_chapterSelectView)
		{
			m_chapterSelectView.UpdateWorldData();
		}
	}

	// 見る物を初期状態に戻す
	public void ResetView()
	{
		// Unlike Initialize, this does not check the child views for null, so all three must be
		// assigned. The panel anchors and the back label keep their current values.
		m_selectState = eSelectState.Area;
		m_areaSelectListView.SetViewActive(true);
		m_chapterSelectView.SetViewActive(false);
		m_stageSelectView.SetViewActive(false);
		m_areaSelectListView.worldId = m_worldId;
		if (m_titleText)
		{
			m_titleText.text = AREA_SELECT_TEXT;
		}
	}

	// !!_areaId エリアを選択した状態にする
	public void Select_Area(int _areaId)
	{
		// 本当は章の表示で選択状態にするべきだが、範囲が限られている為ここでやる
		m_chapterSelectView.SelectArea(m_chapterSelectView.worldId, _areaId);
		// Selects the area in the chapter view and raises cb_onSelectArea with the chapter view's
		// world id; the level and visible views stay the same.
		OnSelectArea(m_chapterSelectView.worldId, _areaId);
	}

	// !!_chapterId の章を選択した状態にする
	public void Select_Chapter(int _areaId, int _chapterId)
	{
		// The chapter's first stage is looked up to check that the chapter exists and to take its
		// ids. If none is found, nothing changes.
		var stageData = DB.FindFirstChapterStageData(m_worldId, _areaId, _chapterId);
		if (stageData == null)
		{
			return;
		}
		OnSelectChapter(stageData.worldId, stageData.areaId, stageData.chapterId);
	}

	public Vector3 GetWorldPos_UiMapCenter()
	{
		if (!m_mapCenterTrans)
		{
			// Zero when no map centre is assigned.
			return Vector3.zero;
		}
		return m_mapCenterTrans.position;
	}

	// エリアを選択した時、章の選択ビューに移行する
	private void OnSelectAreaFromList(int _worldId, int _areaId)
	{
		// Entering chapter select: the back label now leads to the area list.
		m_selectState = eSelectState.Chapter;
		if (m_backButtonText)
		{
			m_backButtonText.text = BACK_AREA_SELECT_TEXT;
		}
		if (m_titleText)
		{
			m_titleText.text = CHAPTER_SELECT_TEXT;
		}
		m_chapterSelectView.SelectArea(_worldId, _areaId);
		m_chapterSelectView.SetViewActive(true);
		m_areaSelectListView.SetViewActive(false);
	}

	// 章選択の状態でエリアを変えた時
	private void OnSelectAreaFromChapterSelect(int _worldId, int _areaId)
	{
		// Area changes from the chapter view are forwarded only while the chapter level is
		// showing.
		if (m_selectState != eSelectState.Chapter)
		{
			return;
		}

		OnSelectArea(_worldId, _areaId);
	}

	public void OnSelectArea(int _worldId, int _areaId)
	{
		NullCheckUtil.Execute_Action(cb_onSelectArea, _worldId, _areaId);
	}

	public void OnSelectChapter(int _worldId, int _areaId, int _chapterId)
	{
		// Order: sync the area in the chapter view, raise cb_onSelectChapter, fill the stage list,
		// then switch to the stage level. Select_Chapter can reach this from any level. It hides
		// only the chapter view, so the area list keeps whatever visibility it had.
		m_chapterSelectView.SelectArea(_worldId, _areaId);
		NullCheckUtil.Execute_Action(cb_onSelectChapter, _worldId, _areaId, _chapterId);
		m_stageSelectView.SetWorldAndAreaId(_worldId, _areaId, _chapterId);

		// ステージ選択に変える
		m_selectState = eSelectState.Stage;
		m_chapterSelectView.SetViewActive(false);
		m_stageSelectView.SetViewActive(true);
		if (m_titleText)
		{
			m_titleText.text = STAGE_SELECT_TEXT;
		}
		if (m_backButtonText)
		{
			m_backButtonText.text = BACK_CHAPTER_SELECT_TEXT;
		}

		// ステージ選択を開く
		OpenStageSelect(true);
	}

	public void OnDetailChapter(int _worldId, int _areaId, int _chapterId)
	{
		NullCheckUtil.Execute_Action(cb_onDetailChapter, _worldId, _areaId, _chapterId);
	}

	public void OnSelectStage(int _worldId, int _areaId, int _chapterId, int _stageId)
	{
		NullCheckUtil.Execute_Action(cb_onSelectStage, _worldId, _areaId, _chapterId, _stageId);
	}

	public void OnDetailStage(int _worldId, int _areaId, int _chapterId, int _stageId)
	{
		NullCheckUtil.Execute_Action(cb_onDetailStage, _worldId, _areaId, _chapterId, _stageId);
	}

	// 戻るボタンで呼ぶ
	public void OnPressBack()
	{
		// The cancel sound plays on every back step, including one coming from the base class.
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
		switch (m_selectState)
		{
			case eSelectState.Area:
				{
					OnPressBackHome();
				}
				break;
			case eSelectState.Chapter:
				{
					OnPressBackAreaSelect();
				}
				break;
			case eSelectState.Stage:
				{
					OnPressBackChapterSelect();
				}
				break;
			default:
				{
					OnPressBackHome();
				}
				break;
		}
	}

	public void OnPressAreaName()
	{
		// This tests the target, not the current anchor, so a press during an opening animation
		// already counts as open and starts closing.
		if (m_areaSizeSmooth.target_normal >= m_maxAreaSelectYAnchor)
		{
			CloseAreaSelect(false);
		}
		else
		{
			OpenAreaSelect(false);
		}
		return;
	}

	public void CloseAreaSelect(bool _skip = false)
	{
		if (!m_chapterSelectView)
		{
			return;
		}

		// Skip sets the ease time to 0 seconds; otherwise it is 0.1 seconds.
		if (_skip)
		{
			m_areaSizeSmooth.m_move_sec = 0f;
		}
		else
		{
			m_areaSizeSmooth.m_move_sec = 0.1f;
		}

		// Starting from the current anchor lets a reversed animation continue from where the panel
		// is.
		m_areaSizeSmooth.SetStartNormal(m_areaSelectViewTrans.anchorMax.y);
		m_areaSizeSmooth.SetTargetNormal(m_areaSelectViewTrans.anchorMin.y + MIN_SELECT_AREA_ANCHOR_Y_OFFSET);
	}

	public void OpenAreaSelect(bool _skip = false)
	{
		if (!m_chapterSelectView)
		{
			return;
		}

		if (_skip)
		{
			m_areaSizeSmooth.m_move_sec = 0f;
		}
		else
		{
			m_areaSizeSmooth.m_move_sec = 0.1f;
		}

		m_areaSizeSmooth.SetStartNormal(m_areaSelectViewTrans.anchorMax.y);
		m_areaSizeSmooth.SetTargetNormal(m_maxAreaSelectYAnchor);
	}

	public void OnPressChapterName()
	{
		// This tests the target as OnPressAreaName does, but for the stage panel.
		if (m_stageSizeSmooth.target_normal >= m_maxStageSelectYAnchor)
		{
			CloseStageSelect(false);
		}
		else
		{
			OpenStageSelect(false);
		}
		return;
	}

	public void CloseStageSelect(bool _skip = false)
	{
		if (!m_stageSelectView)
		{
			return;
		}

		if (_skip)
		{
			m_stageSizeSmooth.m_move_sec = 0f;
		}
		else
		{
			m_stageSizeSmooth.m_move_sec = 0.1f;
		}

		// Starting from the current anchor lets a reversed animation continue from where the panel
		// is.
		m_stageSizeSmooth.SetStartNormal(m_stageSelectViewTrans.anchorMax.y);
		m_stageSizeSmooth.SetTargetNormal(m_stageSelectViewTrans.anchorMin.y + MIN_SELECT_STAGE_ANCHOR_Y_OFFSET);
	}

	public void OpenStageSelect(bool _skip = false)
	{
		if (!m_stageSelectView)
		{
			return;
		}

		if (_skip)
		{
			m_stageSizeSmooth.m_move_sec = 0f;
		}
		else
		{
			m_stageSizeSmooth.m_move_sec = 0.1f;
		}

		m_stageSizeSmooth.SetStartNormal(m_stageSelectViewTrans.anchorMax.y);
		m_stageSizeSmooth.SetTargetNormal(m_maxStageSelectYAnchor);
	}

	#region アンカー変更の処理

	private void InitSizeSmooth()
	{
		m_areaSizeSmooth.m_move_sec = 0.1f;
		m_areaSizeSmooth.m_wait_sec = 0.0f;
		// Start and target both equal the open anchor, so both panels begin open and still.
		m_areaSizeSmooth.SetTargetNormal(m_maxAreaSelectYAnchor);
		m_areaSizeSmooth.SetStartNormal(m_maxAreaSelectYAnchor);

		m_stageSizeSmooth.m_move_sec = 0.1f;
		m_stageSizeSmooth.m_wait_sec = 0.0f;
		m_stageSizeSmooth.SetTargetNormal(m_maxStageSelectYAnchor);
		m_stageSizeSmooth.SetStartNormal(m_maxStageSelectYAnchor);

		// From here on, Update starts writing the panel anchors.
		m_isInitializedSmooth = true;
	}

	private void UpdateSizeSmooth()
	{
		if (!m_isInitializedSmooth)
		{
			return;
		}

		m_areaSizeSmooth.Update();
		m_stageSizeSmooth.Update();

		if (m_areaSelectViewTrans)
		{
			// Only y of anchorMax changes; x keeps its laid-out value.
			m_areaSelectViewTrans.anchorMax = new Vector2(m_areaSelectViewTrans.anchorMax.x, m_areaSizeSmooth.smoothNormalize);
		}
		if (m_stageSelectViewTrans)
		{
			m_stageSelectViewTrans.anchorMax = new Vector2(m_stageSelectViewTrans.anchorMax.x, m_stageSizeSmooth.smoothNormalize);
		}
	}

	private void Update()
	{
		UpdateSizeSmooth();
	}
	#endregion

	/// <summary>
	/// This flag stops Update from moving anchors before Initialize has read the open heights.
	/// </summary>
	bool m_isInitializedSmooth = false;

	private void OnPressBackHome()
	{
		m_selectState = eSelectState.None;
		NullCheckUtil.Execute_Action(cb_backToHome);
	}

	// 戻ると章選択の表示にする
	private void OnPressBackChapterSelect()
	{
		// Back to chapter select: the back label again leads to the area list.
		m_selectState = eSelectState.Chapter;
		if (m_backButtonText)
		{
			m_backButtonText.text = BACK_AREA_SELECT_TEXT;
		}
		if (m_titleText)
		{
			m_titleText.text = CHAPTER_SELECT_TEXT;
		}
		m_chapterSelectView.SetViewActive(true);
		m_stageSelectView.SetViewActive(false);
		NullCheckUtil.Execute_Action(cb_backToSelectChapter);
	}

	// 戻るとエリア選択の表示にする
	private void OnPressBackAreaSelect()
	{
		if (m_backButtonText)
		{
			m_backButtonText.text = BACK_HOME_TEXT;
		}
		if (m_titleText)
		{
			m_titleText.text = AREA_SELECT_TEXT;
		}
		// The id -1 is what cb_onSelectArea receives when the view returns to the area list.
		OnSelectArea(m_worldId, -1);
		m_selectState = eSelectState.Area;
		m_chapterSelectView.SetViewActive(false);
		m_areaSelectListView.SetViewActive(true);
		NullCheckUtil.Execute_Action(cb_backToSelectArea);
	}

	// エリアのスライドを開始した際に呼ばれる
	private void OnAreaStartSnap()
	{
		NullCheckUtil.Execute_Action(cb_onAreaSnap);
	}

	/// <summary>
	/// ビューがアクティブになった時に呼ばれる
	/// </summary>
	private void OnEnable()
	{
		// Registering while enabled and removing the registration in OnDisable means
		// OnPushBackButton fires only for an active view.
		AddBackButton(false);
	}

	/// <summary>
	/// ビューが非アクティブになった時に呼ばれる
	/// </summary>
	private void OnDisable()
	{
		RemoveBackButton();
	}

	/// <summary>
	/// 戻るボタンが押された
	/// </summary>
	/// <returns>すべてのイベントを停止するか falseの場合次のイベントへ処理を継続</returns>
	protected override bool OnPushBackButton()
	{
		OnPressBack();
		// The view steps back one level, then returns false so the back event also reaches later
		// handlers.
		return false;
	}
}
