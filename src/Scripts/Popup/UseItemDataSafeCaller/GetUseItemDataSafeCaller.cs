/// <summary>
/// Extension methods for an IUseBattleItemCheck that may be null. Each forwards to the matching
/// member; when the receiver is null it returns 0 or sets both out values to 0. Calling an
/// extension method on a null reference is legal in C#, so the call reaches the null check instead
/// of throwing. The out values are set to zero first, so they are assigned on every path.
/// </summary>
public static class GetUseItemDataSafeCaller
{
    public static void Safe_GetPreResult_UseHealItem(this IUseBattleItemCheck _iUseBattle, int _itemId, int _itemCount, out int _before, out int _after)
    {
        _before = _after = 0;
        if(_iUseBattle == null)
        {
            return;
        }
        _iUseBattle.GetPreResult_UseHealItem(_itemId, _itemCount, out _before, out _after);
    }

    public static void Safe_GetPreResult_UseShieldHealItem(this IUseBattleItemCheck _iUseBattle, int _itemId, int _itemCount, out int _before, out int _after)
    {
        _before = _after = 0;
        if(_iUseBattle == null)
        {
            return;
        }
        _iUseBattle.GetPreResult_UseShieldHealItem(_itemId, _itemCount, out _before, out _after);
    }

    public static int Safe_ItemCount_MaxUse(this IUseBattleItemCheck _iUseBattle, int _itemId)
    {
        if(_iUseBattle == null)
        {
            return 0;
        }

        return _iUseBattle.ItemCount_MaxUse(_itemId);
    }

    public static int Safe_MaxHp(this IUseBattleItemCheck _iUseBattle)
    {
        if(_iUseBattle == null)
        {
            return 0;
        }

        return _iUseBattle.MaxHp;
    }

    public static int Safe_MaxShield(this IUseBattleItemCheck _iUseBattle)
    {
        if(_iUseBattle == null)
        {
            return 0;
        }

        return _iUseBattle.MaxShield;
    }
}
