/*
 * Lists the shown stages of one chapter in a data scroll, sets the chapter title, and passes stage
 * taps out through its two callbacks. SetWorldAndAreaId builds one cell per stage that DB reports
 * as shown. Each cell is 120 units tall, carries the ids, and is wired to this view's select and
 * detail handlers, which log and then forward the ids. SetViewActive shows or hides the view
 * through its CanvasGroup, so the GameObject stays active.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using System;
using UnityEngine.Assertions;


public class StageSelectView : MonoBehaviour
{
	public Action<int, int, int, int> cb_onSelectStage { get; set; }
	public Action<int, int, int, int> cb_onDetailStage { get; set; }

	private CanvasGroup m_canvasGroup;
	/// <summary>
	/// The CanvasGroup is fetched on first use and cached. If the object has none, the field stays
	/// null, the lookup repeats on each use, and SetViewActive does nothing.
	/// </summary>
	private CanvasGroup canvasGroup
	{
		get
		{
			if (m_canvasGroup == null)
			{
				m_canvasGroup = GetComponent<CanvasGroup>();
			}
			return m_canvasGroup;
		}
		set
		{
			m_canvasGroup = value;
		}
	}

	[SerializeField]
	private TextMeshProUGUI m_chapterTitle;
	[SerializeField]
	private DataScroll m_dataScroll;

	public void SetWorldAndAreaId(int _worldId, int _areaId, int _chapterId)
	{
		List<CellData> cellDatas = new List<CellData>();

		// 該当するワールド・エリア・章のステージを取ってくる
		var chapterStageDatas = DB.GetChapterStages(_worldId, _areaId, _chapterId).Where(_stage => DB.IsShowedStage(_stage.stageId));

		foreach (var chapterStage in chapterStageDatas)
		{
			StageScrollCellData cellData = new StageScrollCellData();
			// A fixed height, which the scroll can use to lay out the rows.
			cellData.height = 120;
			cellData.onDetail = OnDetailStage;
			cellData.onSelect = OnSelectStage;
			cellData.worldId = _worldId;
			cellData.areaId = _areaId;
			cellData.chapterId = _chapterId;
			cellData.stageId = chapterStage.stageId;
			cellDatas.Add(cellData);
		}

		if (m_dataScroll != null)
		{
			m_dataScroll.Init(cellDatas);
			m_dataScroll.normalizedPosition = Vector2.one;
		}

		// 章名を更新
		if (m_chapterTitle != null)
		{
			var chapterText = StaticTextLoader.GetChapterText(_chapterId);
			// A null name shows as empty text.
			m_chapterTitle.text = chapterText.name ?? string.Empty;
		}
	}

	// Update is called once per frame
	void Update()
	{

	}

	// !!_active アクティブ表示用
	public void SetViewActive(bool _active)
	{
		if (canvasGroup == null)
		{
			return;
		}
		// Alpha, interactable and blocksRaycasts change together, so a hidden view neither shows
		// nor takes taps. Each is written only when its value differs.
		if (_active)
		{
			if (canvasGroup.alpha < 1f)
			{
				canvasGroup.alpha = 1f;
			}
			if (!canvasGroup.interactable)
			{
				canvasGroup.interactable = true;
			}
			if (!canvasGroup.blocksRaycasts)
			{
				canvasGroup.blocksRaycasts = true;
			}
		}
		else
		{
			if (canvasGroup.alpha > 0f)
			{
				canvasGroup.alpha = 0f;
			}
			if (canvasGroup.interactable)
			{
				canvasGroup.interactable = false;
			}
			if (canvasGroup.blocksRaycasts)
			{
				canvasGroup.blocksRaycasts = false;
			}
		}
	}

	private void OnSelectStage(int _worldId, int _areaId, int _chapterId, int _stageId)
	{
		Debug.Log("ステージ選択");
		NullCheckUtil.Execute_Action(cb_onSelectStage, _worldId, _areaId, _chapterId, _stageId);
	}

	private void OnDetailStage(int _worldId, int _areaId, int _chapterId, int _stageId)
	{
		Debug.Log("ステージ詳細");
		NullCheckUtil.Execute_Action(cb_onDetailStage, _worldId, _areaId, _chapterId, _stageId);
	}
}
