/*
 * Lays out one row of unit icons in a scroll list. UpdateContent reads the row's CellData, sizes
 * the row to its height, fills the row's icons from the shared unit list, and then runs the base
 * class update.
 */
using UnityEngine;
using System.Collections.Generic;
using static GameData;
using static UserData;

/// <summary>
/// ユニット図鑑スクロールセル
/// </summary>
public class BookUnitScrollCell : DataScrollCell
{
	#region --- SerializeField ---
	[SerializeField] private BookContoroller m_bookContoroller;
	[SerializeField] private BookUnitIcon m_unitIcon;
	#endregion

	#region --- Member ---
	private CellData m_cellData;

	private RectTransform m_rectTransform;

	private List<BookUnitIcon> m_icon_list = new List<BookUnitIcon>();
	#endregion

	//--------------------------------------
	private RectTransform rectTransform
	{
		get
		{
			if (m_rectTransform == null)
				m_rectTransform = transform as RectTransform;

			return m_rectTransform;
		}
	}

	//--------------------------------------
	public override void UpdateContent(params object[] _objects)
	{
		m_cellData = NullCheckUtil.GetDataFromObjectArray<CellData>(_objects, 0);

		// セルのサイズ更新
		rectTransform.sizeDelta = new Vector2(0, m_cellData.height);

		// 中身生成
		CreateCellDatas();

		// 積みデータ処理
		base.UpdateContent(_objects);
	}

	public void CreateCellDatas()
	{
		List<UnitData> view_list = (List<UnitData>)m_cellData.data; //表示用リスト

		// Icons are built only on the first fill, count of them, and are reused when the cell is
		// recycled for another row.
		if (m_icon_list.Count <= 0)
		{
			for (int i = 0; i < m_cellData.count; ++i)
			{
				BookUnitIcon unit = Instantiate(m_unitIcon, transform);
				m_icon_list.Add(unit);
			}
		}

		// The row index selects a window of the list: with count 4 and offset 2, the row shows
		// entries 8 to 11.
		int offset_ = m_cellData.count * m_cellData.offset;
		for (int i = offset_ ; i < offset_ + m_cellData.count ; ++i)
		{
			// Skips slots that have no icon, which happens if count is larger now than on the
			// first fill.
			if (i - offset_ >= m_icon_list.Count) { continue; }

			// Slots past the end of the list are hidden, as in a short last row.
			if (view_list.Count <= i)
			{
				GameObjectUtil.SetActiveWhenNeeded(m_icon_list[i - offset_].gameObject, false);
			}
			else if (m_icon_list[i - offset_].GetUnitId != view_list[i].unitId)
			{
				// Init runs only when the slot holds a different unit, so a row shown again keeps
				// its icons as they are.
				m_icon_list[i - offset_].Init(i, view_list[i]);
				GameObjectUtil.SetActiveWhenNeeded(m_icon_list[i - offset_].gameObject, true);
			}
			else
			{
				GameObjectUtil.SetActiveWhenNeeded(m_icon_list[i - offset_].gameObject, true);
			}
		}
	}
}
