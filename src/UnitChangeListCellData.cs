/*
 * Row data: optional label, slot unit IDs, in-use IDs, press callback.
 */
using System;

public class UnitChangeListCellData : CellData
{
    public string label;
    public int unitIconCount; 
    public int[] unitIds;
    public int[] usingUnitIds;
    public Action<int> onPressIcon;
}
