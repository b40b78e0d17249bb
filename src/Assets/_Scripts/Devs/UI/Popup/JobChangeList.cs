/*
 * Builds the rows of the job-change list. Job IDs from DB.mJobUnitData are filtered by type,
 * sorted by ID and packed jobLineCount (4) to a row as JobChangeListCellData, with unused slots
 * set to -1. Init stores the in-use job ID and the row height, builds the rows and hands the list
 * to DataScroll. An icon press in any row calls back into OnPressIcon, which passes the job ID on
 * to onSelectJob.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 仕事一覧（仕事変更ポップアップ）
/// 仕事タイプで絞り込んだ仕事を ID 順に1行 jobLineCount 個ずつ並べる
/// </summary>
public class JobChangeList : MonoBehaviour
{
	[SerializeField] private DataScroll m_dataScroll;
	[SerializeField] private ScrollRect m_scrollRect;
	[SerializeField] private RectTransform m_widthGetTarget;

	/// <summary>
	/// 仕事が選ばれたとき（引数は仕事ID）
	/// </summary>
	public Action<int> onSelectJob { get; set; }

	private static readonly int jobLineCount = 4;

	private int m_usingJobId;
	private int m_onceSize;
	private List<CellData> m_cellDatas = new List<CellData>();

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="_jobSortType">表示する仕事タイプ（None なら全て）</param>
	/// <param name="_usingJobId">使用中の仕事ID</param>
	public void Init(GameClass.eJobType _jobSortType, int _usingJobId)
	{
		m_usingJobId = _usingJobId;

		// Row height is the target's width divided by the icons per row, e.g. 600 / 4 = 150.
		// Without a target it is 0.
		m_onceSize = m_widthGetTarget ? (int)(m_widthGetTarget.rect.width / jobLineCount) : 0;

		UpdateViewData(_jobSortType);
		if (m_dataScroll)
		{
			m_dataScroll.Init(m_cellDatas);
		}
	}

	/// <summary>
	/// スクロール位置を先頭に戻す
	/// </summary>
	public void ResetScrollPosition()
	{
		if (!m_scrollRect)
		{
			return;
		}

		// A y of 1 is the top of a vertical ScrollRect.
		m_scrollRect.normalizedPosition = new Vector2(1, 1);
	}

	private void UpdateViewData(GameClass.eJobType _jobSortType)
	{
		m_cellDatas.Clear();

		int[] jobIds = GetFilteredJobIds(_jobSortType);

		var changeIds = new int[jobLineCount];
		ResetChangeIds(changeIds);

		// changeIds is one reused buffer: each full row is copied out and the buffer is reset to
		// -1. With 6 jobs, the first row holds 4 and the loop ends with ids = 2.
		int ids = 0;
		foreach (int jobId in jobIds)
		{
			changeIds[ids] = jobId;
			ids++;
			if (ids < jobLineCount)
			{
				continue;
			}

			CreateAndSetCellDataAndResetIds(changeIds);
			ids = 0;
		}

		// Flushes a partial last row, e.g. [5th, 6th, -1, -1]. With no matching jobs it still adds
		// one row of four -1 slots, so the scroll always gets at least one row.
		if (ids > 0 || m_cellDatas.Count <= 0)
		{
			CreateAndSetCellDataAndResetIds(changeIds);
		}
	}

	private int[] GetFilteredJobIds(GameClass.eJobType _jobSortType)
	{
		if (DB.mJobUnitData == null)
		{
			return new int[0];
		}

		return DB.mJobUnitData
			.Where(_job => _job != null && _job.jobUnitId > 0)
			.Where(_job => _jobSortType == GameClass.eJobType.None || _job.jobType == _jobSortType)
			.OrderBy(_job => _job.jobUnitId)
			.Select(_job => _job.jobUnitId)
			.ToArray();
	}

	private void CreateAndSetCellDataAndResetIds(int[] _jobIds)
	{
		m_cellDatas.Add(CreateCellData(_jobIds, m_onceSize));
		ResetChangeIds(_jobIds);
	}

	private void ResetChangeIds(int[] _ids)
	{
		for (var i = 0; i < jobLineCount; i++)
		{
			_ids[i] = -1;
		}
	}

	private JobChangeListCellData CreateCellData(int[] _jobIds, int _height)
	{
		var ids = new int[jobLineCount];
		// The copy is needed because the caller resets _jobIds right after. Without it every row
		// would share, and show, the same array.
		Array.Copy(_jobIds, ids, jobLineCount);

		return new JobChangeListCellData
		{
			jobIds = ids, height = _height, jobIconCount = jobLineCount,
			usingJobId = m_usingJobId, onPressIcon = OnPressIcon
		};
	}

	private void OnPressIcon(int _jobId)
	{
		NullCheckUtil.Execute_Action(onSelectJob, _jobId);
	}
}
