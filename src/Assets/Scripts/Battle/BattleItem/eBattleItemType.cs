/// <summary>
/// バトルでドロップするアイテムの種類 (s_battle_drop の item_type)
/// </summary>
public enum eBattleItemType
{
	None = 0,
	Shield,
	SkillOrb,
}
