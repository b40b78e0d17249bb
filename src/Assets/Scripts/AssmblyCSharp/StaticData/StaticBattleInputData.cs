/// <summary>
/// Static holders for the stage enemy and one StageUsedItem instance, which is created once and
/// never replaced.
/// </summary>
public static class StaticBattleInputData
{
    // 敵情報別管理
    public static UserData.StageEnemy StageEnemy { get; set; }
   
    // ステージのアイテム情報
    private static readonly StageUsedItem BATTLE_USED_ITEM = new StageUsedItem();
    public static StageUsedItem BattleUsedItem => BATTLE_USED_ITEM;
}
