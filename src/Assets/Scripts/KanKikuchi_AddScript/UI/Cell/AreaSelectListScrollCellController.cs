/*
 * Hands each AreaSelectListScrollCellData to its cell as the only array element, which
 * AreaSelectListCell.UpdateContent reads at index 0; other CellData types are skipped.
 */
using UnityEngine;
using System;

public class AreaSelectListScrollCellController : DataScrollController_Vertical {
  protected override void UpdateCellContent(DataScrollCell _cell, CellData _cellData) {
    AreaSelectListScrollCellData entryChapterCellData = _cellData as AreaSelectListScrollCellData;
    if (entryChapterCellData == null) {
      return;
    }
    _cell.UpdateContent(new object[] { entryChapterCellData });
  }
}

public class AreaSelectListScrollCellData : CellData {
  public int worldId;
  public int areaId;

  public Action<int, int> onSelect;
  public Action<int, int> onDetail;
}
