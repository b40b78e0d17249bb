/// <summary>
/// マップタイル静的データ
/// </summary>
public class MapTip_Static
{
    /// <summary>
    /// Holds nine names, the same count as eLayer has members, though several differ from the enum
    /// names, such as "base" beside ground.
    /// </summary>
    public static readonly string[] TILE_LAYER_NAMES = {
        "liquid_base",
        "base",
        "road",
        "static1",
        "static2",
        "event_no",
        "road_trigger",
        "road_event",
        "event"
    };

    /// <summary>
    /// Members run from 0 to 8 in this order; TipCsvData uses the integer value as an array index
    /// and TiledDataAnalyzer visits every member.
    /// </summary>
    public enum eLayer
    {
        liquid_base,
        ground,
        road,
        static_object,
        static_object_2,
        event_trigger,
        road_trigger,
        road_event,
        event_object
    }
}
