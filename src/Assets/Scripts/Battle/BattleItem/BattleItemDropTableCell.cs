/// <summary>
/// One weighted entry of a drop lottery table, linking a table ID to a drop ID with its weight,
/// copied from an s_battle_drop_table.Record or set to all zeros when the record is omitted or
/// null.
/// </summary>
public struct BattleItemDropTableCell
{
    /// <summary>
    /// 抽選テーブルのId
    /// </summary>
    public int table_id;

    /// <summary>
    /// 抽選対象のアイテムID
    /// </summary>
    public int battle_drop_id;

    /// <summary>
    /// 重み
    /// </summary>
    public int weight;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public BattleItemDropTableCell(s_battle_drop_table.Record _table = null)
    {
        if (_table == null)
        {
            table_id = 0;
            battle_drop_id = 0;
            weight = 0;
        }
        else
        {
            table_id = _table.table_id;
            battle_drop_id = _table.battle_drop_id;
            weight = _table.weight;
        }
    }
}
