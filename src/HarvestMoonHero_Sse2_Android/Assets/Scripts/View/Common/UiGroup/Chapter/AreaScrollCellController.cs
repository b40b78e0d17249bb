/// <summary>
/// Horizontal scroll controller that forwards AreaScrollCellData to each cell's UpdateContent and
/// ignores data of any other type.
/// </summary>
public class AreaScrollCellController : DataScrollController_Horizontal
{
    protected override void UpdateCellContent(DataScrollCell _cell, CellData _cellData)
    {
        var areaScrollCellData = _cellData as AreaScrollCellData;
        if (areaScrollCellData == null) {
            return;
        }

        _cell.UpdateContent(areaScrollCellData);
    }
}
