/*
 * Vertical scroll controller whose cell update only defers to its base class.
 */
using UnityEngine.UI;

public class UnitChangeListCellController : DataScrollController_Vertical
{
    protected override void UpdateCellContent(DataScrollCell _cell, CellData _cellData)
    {
        base.UpdateCellContent(_cell,_cellData);
    }
}
