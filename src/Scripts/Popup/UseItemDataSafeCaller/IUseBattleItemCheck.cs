/// <summary>
/// バトルでのアイテム使用前の確認 (使ったらどうなるか)
/// </summary>
public interface IUseBattleItemCheck
{
	/// <summary>
	/// 回復アイテムを使った時の使用前後の HP
	/// </summary>
	void GetPreResult_UseHealItem( int _itemId, int _itemCount, out int _before, out int _after );

	/// <summary>
	/// シールド回復アイテムを使った時の使用前後のシールド
	/// </summary>
	void GetPreResult_UseShieldHealItem( int _itemId, int _itemCount, out int _before, out int _after );

	/// <summary>
	/// 今使える最大の個数
	/// </summary>
	int ItemCount_MaxUse( int _itemId );

	/// <summary>
	/// Maximum HP, alongside the before and after HP values from the heal preview.
	/// </summary>
	int MaxHp { get; }
	/// <summary>
	/// Maximum shield, alongside the shield heal preview.
	/// </summary>
	int MaxShield { get; }
}
