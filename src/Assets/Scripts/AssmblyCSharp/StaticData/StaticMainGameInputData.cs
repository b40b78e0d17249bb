/// <summary>
/// Static world, area, chapter and stage ids plus one flag, kept for the program's lifetime so the
/// values outlive scene loads.
/// </summary>
public static class StaticMainGameInputData
{
    public static int worldId { get; set; }
    public static int areaId { get; set; }
    public static int chapterId { get; set; }
    public static int stageId { get; set; }
    // true:次のステージへの参照を禁止する
    public static bool stopNextStageWarning { get; set; }
}
