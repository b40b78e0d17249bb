/*
 * Cell data carrying world and area ids, a saved chapter scroll position and the cell's callbacks.
 */
using System;

public class AreaScrollCellData : CellData
{
    public int worldId;
    public int areaId;
    public float scrollNormalize;

    public Action<int, int, int> onSelect;
    public Action<int, int, int> onDetail;

    public Action onPrev;
    public Action onNext;
}
