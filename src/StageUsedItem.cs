/*
 * Tallies the item amounts used on a stage, with one entry per item id.
 */
using System.Collections.Generic;
using System.Linq;

public class StageUsedItem
{
    // Key : ItemId Value : Amount
    private readonly Dictionary<int, UIIcon.IconItem.IconItemData> m_usedItemDic = new Dictionary<int, UIIcon.IconItem.IconItemData>();

    public StageUsedItem()
    {
    }

    public void Add(int _itemId, int _amount)
    {
        // An item's first Add creates its entry with count 0 before the amount is added; later
        // Adds for the same id add up.
        UIIcon.IconItem.IconItemData _value;
        bool isContain = m_usedItemDic.TryGetValue(_itemId, out _value);

        if (!isContain)
        {
            _value = new UIIcon.IconItem.IconItemData { itemId = _itemId, itemCount = 0 };
            m_usedItemDic.Add(_itemId, _value);
        }

        _value.itemCount += _amount;
    }

    public int Get(int _itemId)
    {
        UIIcon.IconItem.IconItemData _value;
        bool isContain = m_usedItemDic.TryGetValue(_itemId, out _value);
        if (!isContain)
        {
            // Unknown item ids count as 0.
            return 0;
        }

        return _value.itemCount;
    }

    public UIIcon.IconItem.IconItemData[] GetArray()
    {
        // Holds one entry per item id added since the last Clear.
        return m_usedItemDic.Values.ToArray();
    }

    public void Clear()
    {
        m_usedItemDic.Clear();
    }

}
