/*
 * Holds the battle's drop table and the drops currently on the field. RequestDrop merges the
 * party's bonus weights into the table and runs a weighted lottery that includes a no-drop entry.
 * It then resolves the winning id to a BattleDrop through callback_getBattleItem and stores it
 * under a running key reported by callback_onAdded. Drops leave through RemoveDrop, which calls
 * callback_onRemove first, or through ClearDrop, which raises no callback. Skill-orb drops can
 * also be given a companion target for counting.
 */
using GameClass;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BattleItemDropModel
{
    /// <summary>
    /// Resolves a drop id to its BattleDrop; RequestDrop and GetDropTableArray depend on it.
    /// </summary>
    public Func<int, BattleDrop> callback_getBattleItem;
    public Action<int> callback_onAdded;
    public Action<int> callback_onRemove;

    private List<BattleItemDropTableCell> m_battle_item_dropdata = new List<BattleItemDropTableCell>();

    /// <summary>
    /// Next key to hand out; it restarts at 0 whenever no drops are held.
    /// </summary>
    private int m_index = 0;

    WeightLottery m_lottery = new WeightLottery();
    
    private Dictionary<int, BattleDrop> m_drop_battle_item = new Dictionary<int, BattleDrop>();
    Dictionary<int, int> m_drop_orb_targets = new Dictionary<int, int>();

    /// <summary>
    /// A null table falls back to table 0 from StaticTextLoader, and then to its default table if
    /// that is missing too.
    /// </summary>
    public void SetDropDatas(IEnumerable<BattleItemDropTableCell> _drop_table)
    {
        m_battle_item_dropdata.Clear();
        if (_drop_table != null)
        {
            m_battle_item_dropdata.AddRange(_drop_table);
        }
        else
        {
            var drop_table_data = StaticTextLoader.GetBattleDropTableData(0);
            if (drop_table_data == null)
            {
                m_battle_item_dropdata.AddRange(StaticTextLoader.DEFAULT_DROP_TABLE);
            }
            else
            {
                m_battle_item_dropdata.AddRange(drop_table_data);
            }
        }
    }

    /// <summary>
    /// Returns the new drop's key, or -1 when there is no party, the lottery lands on the miss
    /// entry or the lookup fails.
    /// </summary>
    public int RequestDrop(BattlePartyData _party_data)
    {
        if(_party_data == null)
        {
            return -1;
        }

        var lotteryTable = GetTable(_party_data.jobAddDropChance);

        m_lottery.SetTable(lotteryTable);

        var dropItemid = m_lottery.Lottery();
        if (dropItemid < 0)
        {
            return -1;
        }

        BattleDrop dropItem = default(BattleDrop);
        var getSuccess = NullCheckUtil.Execute_Func(callback_getBattleItem, dropItemid, out dropItem);
        if (!getSuccess)
        {
            Debug.LogError("ドロップアイテム情報の取得に失敗しました。");
            return -1;
        }
        return _AddDrop(dropItem);
    }

    /// <summary>
    /// Weights are out of 10000: base weights of 3000 and 2000 with no bonus leave a miss weight of
    /// 5000, so a roll gives the first item 30% of the time, the second 20% and no drop 50%.
    /// </summary>
    Dictionary<int, int> GetTable(BattleItemDropTableCell[] _dropAddTableCell)
    {
        List<BattleItemDropTableCell> tableCell = new List<BattleItemDropTableCell>();

        tableCell.AddRange(m_battle_item_dropdata);

        if(_dropAddTableCell != null)
        {
            foreach(var drop_item in _dropAddTableCell)
            {
                // Bonus rows add weight only to ids already in the base table; other ids are
                // ignored.
                int index = tableCell.FindIndex((_item) => {
                    return _item.battle_drop_id == drop_item.battle_drop_id;
                });

                if(index < 0)
                {
                    continue;
                }

                BattleItemDropTableCell tableItem = tableCell[index];
                tableItem.weight += drop_item.weight;
                // The cell is written back so the change holds even when the cell type is a value
                // type.
                tableCell[index] = tableItem;
            }
        }

        // 重みの合計（ドロップが起きずに、ハズレが出てしまった場合は今回ドロップはしない）
        int hazureWeight = 10000 - tableCell.Sum((_item) => { return (_item.weight < 0) ? 0 : _item.weight; });
        // ドロップしないパターン用のハズレのデータ
        if (hazureWeight > 0)
        {
            // The miss entry, id -1, takes whatever weight the table leaves below 10000. Negative
            // weights count as 0 in that total, and a total of 10000 or more adds no miss entry,
            // so every roll drops something.
            BattleItemDropTableCell data = new BattleItemDropTableCell();
            data.battle_drop_id = -1;
            data.weight = hazureWeight;
            tableCell.Add(data);
        }

        // Ids must be unique, since ToDictionary throws on a repeated key.
        Dictionary<int, int> dic = tableCell.ToDictionary((_item) => {
            return (int)_item.battle_drop_id;
        }, (_item) => {
            return _item.weight;
        });

        return dic;
    }

    /// <summary>
    /// Ids of 0 or below are refused. Keys run 0, 1, 2 and upward while drops are held, and once
    /// all are removed the next drop gets 0 again; because the counter only grows while drops
    /// remain, Add never meets a key still in use.
    /// </summary>
    int _AddDrop(BattleDrop _battleDrop)
    {
        if(_battleDrop.id <= 0)
        {
            return -1;
        }

        if (m_drop_battle_item.Count <= 0)
        {
            m_index = 0;
        }
        int drop_index = m_index;

        m_drop_battle_item.Add(drop_index, _battleDrop);

        // Listeners are told after the drop is stored, so GetDrop already finds it.
        NullCheckUtil.Execute_Action(callback_onAdded, drop_index);
        m_index++;

        return drop_index;
    }

    public BattleDrop[] GetDropTableArray()
    {
        var datas = new List<BattleDrop>();
        foreach(var drop_data in m_battle_item_dropdata)
        {
            BattleDrop battleDrop;
            // The call's result is ignored, so a failed lookup still adds whatever value it left
            // in battleDrop.
            NullCheckUtil.Execute_Func(callback_getBattleItem, drop_data.battle_drop_id, out battleDrop);
            datas.Add(battleDrop);
        }

        return datas.ToArray();
    }

    /// <summary>
    /// A missing key returns a new, empty BattleDrop rather than an error.
    /// </summary>
    public BattleDrop GetDrop(int _dropkey)
    {
        BattleDrop result = default(BattleDrop);
        var check = NullCheckUtil.GetDataFromDictionary(m_drop_battle_item, _dropkey, out result);
        if(!check)
        {
            return new BattleDrop();
        }

        return result;
    }

    public void RemoveDrop(int _dropkey)
    {
        if (!m_drop_battle_item.ContainsKey(_dropkey))
        {
            return;
        }
        // Called before removal so that listeners can still read the drop.
        NullCheckUtil.Execute_Action(callback_onRemove, _dropkey);

        m_drop_battle_item.Remove(_dropkey);
        m_drop_orb_targets.Remove(_dropkey);
    }

    public void RemoveDropAll()
    {
        // Keys are copied first, since RemoveDrop changes the dictionary being iterated.
        var dropKeyValueList = new List<int>(m_drop_battle_item.Keys);
        foreach (var key in dropKeyValueList)
        {
            RemoveDrop(key);
        }
    }

    /// <summary>
    /// Unlike RemoveDropAll, this raises no callback_onRemove.
    /// </summary>
    public void ClearDrop()
    {
        m_drop_battle_item.Clear();
        m_drop_orb_targets.Clear();
    }

    public int AddDrop(BattleDrop _drop)
    {
        return _AddDrop(_drop);
    }

    public void SetDropOrbTarget(int _dropkey, int _num)
    {
        // Add throws if the key already has a target.
        m_drop_orb_targets.Add(_dropkey, _num);
    }

    public int GetDropOrbTarget(int _dropkey)
    {
        if(m_drop_orb_targets.ContainsKey(_dropkey))
        {
            return m_drop_orb_targets[_dropkey];
        }
        return -1;
    }

    /// <summary>
    /// Counts skill-orb drops of the given orb type that target _companion, visiting keys in
    /// ascending order and stopping at the first key not below _max_dropkey: with keys 0, 1 and 2
    /// and a limit of 2, only keys 0 and 1 are checked.
    /// </summary>
    public int GetDropOrbCountTargetCompanion(int _companion, GameClass.eSkillCostKey _orb_type, int _max_dropkey)
    {
        int count = 0;
        foreach (var drop in m_drop_battle_item.OrderBy((_item) =>
        {
            return _item.Key;
        }))
        {
            if(drop.Key >= _max_dropkey)
            {
                break;
            }
            if(drop.Value.item_type != eBattleItemType.SkillOrb)
            {
                continue;
            }
            if(drop.Value.orb_type != _orb_type)
            {
                continue;
            }

            int target = GetDropOrbTarget(drop.Key);
            if (_companion != target)
            {
                continue;
            }
            count++;
        }
        return count;
    }
}
