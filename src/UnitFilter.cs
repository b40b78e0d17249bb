/*
 * LINQ extensions that sort and group unit data for the unit list. GroupBy yields the groups in
 * the order their keys first appear, and keeps the sorted order inside each group. The int-keyed
 * variants cast the enum key to int for the list.
 */
using System.Collections.Generic;
using System.Linq;
using static GameData;
using static DB;

public static class UnitFilter
{
    /// <summary>
    /// No順
    /// </summary>
    public static IEnumerable<IGrouping<int, UnitData>> Sort_OrderNumGroup(this IEnumerable<UnitData> _source,int _countGroup)
    {
        // A bucket size of 100 puts ID 245 in group 2; a bucket size of 0 puts every unit in group
        // 0.
        var grouping = _source.OrderBy(_item => _item.unitId)
            .GroupBy(_item => _countGroup == 0 ? 0 : _item.unitId / _countGroup);
        return grouping;
    }
    
    /// <summary>
    /// 補正値(大)順
    /// </summary>
    public static IEnumerable<IGrouping<GameClass.eUnitCorrectionType,UnitData>> Sort_OrderCorrectionValue(this IEnumerable<UnitData> _source)
    {
        var grouping = _source.OrderByDescending(UnitDataUtil.GetUnitCorrectionValue)
            .GroupBy(UnitDataUtil.GetUnitCorrectionType);
        return grouping;
    }

    /// <summary>
    /// 補正値(大)順
    /// </summary>
    public static IEnumerable<IGrouping<int, UnitData>> Sort_OrderCorrectionIntValue(this IEnumerable<UnitData> _source)
    {
        // Units that IsHavingUnit accepts come first, then units by correction value, highest
        // first; the grouping keeps that order within each type.
        var grouping = _source.OrderBy(_item => IsHavingUnit(_item.unitId) ? 0 : 1)
            .ThenByDescending(UnitDataUtil.GetUnitCorrectionValue)
            .GroupBy(_item => (int)UnitDataUtil.GetUnitCorrectionType(_item));
        return grouping;
    }

    /// <summary>
    /// スキル種類順
    /// </summary>
    public static IEnumerable<IGrouping<GameClass.eTypeSkillCategory, UnitData>> Sort_OrderSkillColor(this IEnumerable<UnitData> _source)
    {
        var grouping = _source.OrderBy(_item => _item.unitId)
            .GroupBy(UnitDataUtil.GroupSkillColor);
        return grouping;
    }

    /// <summary>
    /// スキル種類順
    /// </summary>
    public static IEnumerable<IGrouping<int, UnitData>> Sort_OrderSkillColorInt(this IEnumerable<UnitData> _source)
    {
        // Units that IsHavingUnit accepts come first, then units by ascending ID, grouped by skill
        // category.
        var grouping = _source.OrderBy(_item => IsHavingUnit(_item.unitId) ? 0 : 1)
            .ThenBy(_item => _item.unitId)
            .GroupBy(_item => (int)UnitDataUtil.GroupSkillColor(_item));
        return grouping;
    }
}
