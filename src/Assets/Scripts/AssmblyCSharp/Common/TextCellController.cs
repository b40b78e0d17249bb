/*
 * Keeps a fixed pool of cloned text cells and places them over a list of cell data, centred on one
 * chosen data index. InitCells builds the pool from a hidden template and SetData copies in the
 * data; both must run before UpdateCells does anything. UpdateCells fills pool cells outward from
 * the target index, one entry before and one after per pass, until the pool slots run out, and
 * then hides every pool cell it did not use. Each filled cell gets its text and a vertical
 * position from the summed heights of the entries before it, shifted by paddingTop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TextCellContoller : MonoBehaviour, IScrollCellController
{
	public class TextCellData : CellData
	{
		public string text;
	}

	/// <summary>
	/// Pool size: InitCells clones this many cells, and one update fills at most this many.
	/// </summary>
	[SerializeField]
	public int max;

	[SerializeField]
	private TextScrollCell m_originalCell;
	[SerializeField]
	private RectTransform m_cellParent;

	protected float paddingTop;
	protected float paddingBottom;

	/// <summary>
	/// This is a separate list, so later changes to the caller's list do not reach it, though the
	/// element objects are shared.
	/// </summary>
	private List<CellData> mCellDatas = new List<CellData>();
	private List<TextScrollCell> m_cells = new List<TextScrollCell>();

	public void InitCells()
	{
		// The template stays hidden so it never shows as an extra row.
		m_originalCell.gameObject.SetActive(false);
		// Clones from an earlier call are destroyed first, so calling InitCells again rebuilds the
		// pool instead of adding to it.
		foreach (var cell in m_cells)
		{
			Destroy(cell.gameObject);
		}
		m_cells.Clear();

		for (int i = 0; i < max; i++)
		{
			m_cells.Add(Instantiate<TextScrollCell>(m_originalCell, m_cellParent));
			m_cells[i].gameObject.SetActive(false);
		}
	}

	public void SetData(List<CellData> _cellDatas)
	{
		mCellDatas.Clear();
		// Null or empty input leaves the list empty, and UpdateCells then returns without touching
		// the cells.
		if (NullCheckUtil.IsNullOrEmpty_Collection(_cellDatas))
		{
			return;
		}

		mCellDatas.AddRange(_cellDatas);
	}

	public void UpdateCells(int _count)
	{
		if (m_cells.Count <= 0)
		{
			return;
		}
		if (mCellDatas.Count <= 0)
		{
			return;
		}

		var mainTarget = _count;
		var targets = new List<int>();
		var activeCellIndexies = new List<int>();

		UpdateCellDatas(mainTarget, targets, activeCellIndexies);

		// Cells filled in this pass were already activated by InitCellContent; this loop hides
		// every other pool cell, including ones an earlier update showed.
		for (int i = 0; i < m_cells.Count; i++)
		{
			m_cells[i].gameObject.SetActive(activeCellIndexies.Contains(i));
		}
	}

	private float GetAnchordPosY(int target)
	{
		int pos = 0;
		for (int i = 0; i < target; i++)
		{
			if (i < mCellDatas.Count)
			{
				pos += mCellDatas[i].height;
			}
		}
		// This is the top of the target row plus half its height, negated because rows go
		// downward. With heights of 120, target 2 gives (240 + 60) * -1 = -300, the centre of that
		// row.
		return (pos + mCellDatas[target].height / 2f) * -1f;
	}

	private void UpdateCellDatas(int mainTarget, List<int> targets, List<int> activeCellIndexies)
	{
		var remainingSlot = max;
		var cellCount		= m_cells.Count();
		var cellDataCount	= mCellDatas.Count();
		// Input out of range hides the whole pool and fills nothing.
		bool isErrorInput = mainTarget < 0 || cellCount <= 0 || cellDataCount <= 0 || cellDataCount < mainTarget;
		if (isErrorInput)
		{
			for (int i = 0; i < cellCount; i++)
			{
				if (m_cells[i] == null)
				{
					continue;
				}
				m_cells[i].gameObject.SetActive(false);
			}
			return;
		}
			

		// Pass 0 fills the target itself and pass i fills the entries i before and i after it.
		// With max 3, ten entries and target 5, cell 0 shows entry 5, cell 1 entry 4 and cell 2
		// entry 6, then the slots run out.
		for (int i = 0; i < m_cells.Count; i++)
		{
			int cellIndex = 0;
			bool IsCorrectTarget = false;
			if (i == 0)
			{
				IsCorrectTarget = UpdateCell(remainingSlot, mainTarget, cellCount, cellDataCount, out cellIndex);
				if (IsCorrectTarget)
				{
					targets.Add(mainTarget);
					activeCellIndexies.Add(cellIndex);
					remainingSlot -= 1;
				}
			}
			else
			{
				// headers
				int target = mainTarget - i;
				IsCorrectTarget = UpdateCell(remainingSlot, target, cellCount, cellDataCount, out cellIndex);
				if (IsCorrectTarget)
				{
					targets.Add(target);
					activeCellIndexies.Add(cellIndex);
					remainingSlot -= 1;
				}

				// footers
				target = mainTarget + i;
				IsCorrectTarget = UpdateCell(remainingSlot, target, cellCount, cellDataCount, out cellIndex);
				if (IsCorrectTarget)
				{
					targets.Add(target);
					activeCellIndexies.Add(cellIndex);
					remainingSlot -= 1;
				}
				if (remainingSlot <= 0)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// 表示位置に依存した情報を生成する
	/// </summary>
	private void InitCellContent(int _cellIndex, int _dataIndex)
	{
		m_cells[_cellIndex].gameObject.SetActive(true);
		// The cast needs every entry to be a TextCellData.
		m_cells[_cellIndex].UpdateContent(((TextCellData)mCellDatas[_dataIndex]).text);

		RectTransform cellTrans = m_cells[_cellIndex].transform as RectTransform;
		cellTrans.localPosition = new Vector2(cellTrans.localPosition.x, GetAnchordPosY(_dataIndex) - paddingTop);
	}

	/// <summary>
	/// 利用するセルと利用しないセルの切り替えを行う
	/// 条件
	///		スロットの余りがあり、データの要素数よりも大きく、かつ0以上
	/// </summary>
	/// <param name="_remainingSlot"></param>
	/// <param name="_target"></param>
	/// <param name="_cellDataCount"></param>
	/// <returns></returns>
	private bool UpdateCell(int _remainingSlot, int _targetIndex, int _cellCount, int _cellDataCount, out int _cellIndex)
	{
		// Pool slots are handed out in order. The index is the number of slots already used, so it
		// only grows when a fill succeeds, and a skipped target takes no cell.
		_cellIndex = (max - _remainingSlot);
		if (_cellIndex < _cellCount && _targetIndex < _cellDataCount && _remainingSlot > 0 && _targetIndex >= 0)
		{
			this.InitCellContent(_cellIndex, _targetIndex);
			return true;
		}
		return false;
	}

	public void SetPaddingVertical(float _paddingTop, float _paddingBottom)
	{
		paddingTop = _paddingTop;
		paddingBottom = _paddingBottom;
	}

	public void SetPaddingHorizontal(float _paddingLeft, float _paddingRight)
	{

	}
}
