/*
 * Lays out a horizontal list with a fixed pool of max reused cells instead of one per item.
 * SetData stores the items, builds running width totals and sizes the content parent. InitCells
 * builds the pool from a hidden template. UpdateCells then centres the pool on one data index and
 * binds and positions each cell from those totals. Call SetData and InitCells first, because
 * UpdateCells returns early until the pool exists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DataScrollController_Horizontal : MonoBehaviour, IScrollCellController
{
	[SerializeField] private DataScrollCell m_originalScrollCell;
	[SerializeField] RectTransform m_cellParent;
	[SerializeField] public int max;

	private List<CellData> m_cellDatas;
	private int m_cellDataCount;
	private int m_cellSumWidth;
	private int m_cellCount;
	private float	m_cellOnceWidth;

	private List<DataScrollCell> m_cells = new List<DataScrollCell>();
	/// <summary>
	/// Entry i is the total width of items 0 to i; m_cellSumWidth is the last entry.
	/// </summary>
	private List<int> m_cellSumWidths = new List<int>();

	/// <summary>
	/// 横の左右余白
	/// </summary>
	protected float paddingRight = 0;
	protected float paddingLeft  = 0;

	public void SetData(List<CellData> _cellDatas)
	{
		m_cellDatas = _cellDatas;
		m_cellSumWidths.Clear();

		if (m_cellDatas == null)
		{
			m_cellDataCount = 0;
			m_cellSumWidth = 0;
			m_cellOnceWidth = 0;
			return;
		}

		m_cellDataCount = m_cellDatas.Count();

		CreateCellWidthData();	

		// This is integer division, so the average is truncated: widths 100, 200 and 50 give 350 /
		// 3 = 116. Every cell is later resized to this average, not to its own width.
		m_cellOnceWidth = m_cellDataCount <= 0 ? 0 : m_cellSumWidth / m_cellDataCount;     

		m_cellParent.sizeDelta = new Vector2(m_cellSumWidth, m_cellParent.sizeDelta.y);
	}

	private void CreateCellWidthData()
	{
		int length = 0;
		for (int i = 0, m = m_cellDataCount; i < m; ++i)
		{
			int cellWidth = (m_cellDatas == null ? 0 : m_cellDatas[i].width);
			length += cellWidth;
			this.m_cellSumWidths.Add(length);
		}
		m_cellSumWidth = length;
	}

	public void InitCells()
	{
		// Earlier clones are destroyed and max inactive copies of the hidden template are made, so
		// m_cellCount ends up equal to max.
		m_originalScrollCell.gameObject.SetActive(false);
		foreach (DataScrollCell cell in m_cells)
		{
			Destroy(cell.gameObject);
		}
		m_cells.Clear();
		m_cellCount = 0;
		for (int i = 0; i < max; ++i)
		{
			m_cells.Add(Instantiate(m_originalScrollCell, m_cellParent));
			m_cells[i].gameObject.SetActive(false);
			m_cellCount++;
		}
	}

	public void UpdateCells(int _count)
	{
		if (m_cells.Count <= 0)
		{
			return;
		}

		UpdateCellView(_count);
	}

	private void UpdateCellView(int _mainTarget)
	{
		bool IsNothingData = max <= 0 && !(m_cellCount > 0);

		if (IsNothingData)
		{
			return;
		}

		_mainTarget = Mathf.Clamp( _mainTarget, 0, m_cellDataCount - 1 );

		int TopCount = 0;
		int BottomCount = 0;
		GetCellCountWithDataLength(_mainTarget, out TopCount, out BottomCount);

		MoveCellAndUpdateView( _mainTarget, TopCount, BottomCount);
	}

	/// <summary>
	/// 中央にブロックを配置して、上方向と下方向にブロックを移動して行く。
	/// </summary>
	/// <param name="_mainTarget">The main target.</param>
	/// <param name="_cellTopCount">The cell top count.</param>
	/// <param name="_cellBottomCount">The cell bottom count.</param>
	private void MoveCellAndUpdateView(int _mainTarget, int _cellTopCount, int _cellBottomCount)
	{
		int topCount = 1;
		int bottomCount = 1;

		// Slot 0 always shows the centre item, slots 1 onward take the items above it and then
		// those below, and leftover slots are hidden, so slot order does not follow data order.
		InitCellContent(0, _mainTarget);

		for (int i = 1; i < m_cellCount; i++) 
		{
			if (topCount <= _cellTopCount)
			{
				InitCellContent(i, _mainTarget - topCount);
				topCount++;
			}
			else if (bottomCount <= _cellBottomCount)
			{
				InitCellContent(i, _mainTarget + bottomCount);
				bottomCount++;
			}
			else
			{
				if (m_cells[i].gameObject.activeSelf)
				{
					m_cells[i].gameObject.SetActive(false);
				}
			}
		}
	}

	private void GetCellCountWithDataLength(int _mainTarget, out int _topCellCount, out int _bottomCellCount)
	{
		int topDataLength = Mathf.Max(0, _mainTarget);
		int bottomDataLength = m_cellDataCount - (_mainTarget + 1);

		// -1　大本のセルを抜いた数
		float NumPerSaidc = (m_cellCount - 1 ) / 2.0f;
        //切り捨て
		int initTop = Mathf.FloorToInt(NumPerSaidc);
        //切り上げ
		int initBottom = Mathf.CeilToInt(NumPerSaidc);

		// The m_cellCount - 1 non-centre cells are split between the two sides, and the surplus of
		// a side that runs out of data moves to the other. Example: 5 cells, 10 items, centre 1
		// starts at 2 and 2, but only 1 item lies above, so the split becomes 1 above and 3 below.
		// Nothing moves when both sides are short.
		int addOrSubtractValue_Top = initTop - topDataLength;
		int addOrSubtractValue_Bottom = initBottom - bottomDataLength;

		if (addOrSubtractValue_Top < 0 && addOrSubtractValue_Bottom > 0) 
		{
			initTop = initTop + addOrSubtractValue_Bottom;
			initBottom = initBottom - addOrSubtractValue_Bottom;
		}
		else if (addOrSubtractValue_Top > 0 && addOrSubtractValue_Bottom < 0) 
		{
			initTop = initTop - addOrSubtractValue_Top;
			initBottom = initBottom + addOrSubtractValue_Top;
		}

		_topCellCount = initTop;
		_bottomCellCount = initBottom;
	}

	private void InitCellContent(int _cellIndex, int _dataIndex)
	{
		// Slots whose lookup yields no item are hidden instead of bound.
		var data = m_cellDatas.GetDataFromList(_dataIndex);
		if (data == null)
		{
			if (m_cells[_cellIndex].gameObject.activeSelf)
			{
				m_cells[_cellIndex].gameObject.SetActive(false);
			}
			return;
		}

		UpdateCellContent(m_cells[_cellIndex], data);

		//位置の更新
		var rt = m_cells[_cellIndex].transform as RectTransform;
		if (rt == null) { return; }

		//左側
		rt.localPosition = new Vector2(GetAnchoredPosX(_dataIndex) - paddingLeft, rt.localPosition.y );
		//サイズの更新
		rt.sizeDelta = new Vector2(m_cellOnceWidth, rt.sizeDelta.y);

		if (!m_cells[_cellIndex].gameObject.activeSelf)
		{
			m_cells[_cellIndex].gameObject.SetActive(true);
		}
	}

	protected virtual void UpdateCellContent(DataScrollCell _cell, CellData _cellData)
	{
		_cell.UpdateContent(_cellData);
	}

	private float GetAnchoredPosX(int _target)
	{
		// The index is mirrored, so item 0 sits farthest right. Widths 100, 200, 50 give totals
		// 100, 300, 350: item 0 maps to index 2 and lands at 300 + 25 = 325, and item 1 at 100 +
		// 100 = 200.
		int index = (m_cellDataCount - 1) - _target;

		float moveWidth = 1.0f;

		return (m_cellSumWidths.GetDataFromList(index - 1) + (m_cellDatas[index].width / 2.0f)) * moveWidth;
	}

 	public void SetPaddingVertical( float _paddingTop, float _paddingBottom )
	  {
		  // Padding Not Use Vertical
	  }

	public void SetPaddingHorizontal(float _paddingLeft, float _paddingRight)
	{
		paddingRight = _paddingRight;
		paddingLeft = _paddingLeft;
  	}
}
