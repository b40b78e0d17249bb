/*
 * Turns grids parsed from Tiled CSV into the values TileMapData stores. Road-trigger tile values
 * become eDirection integers through DIRECTION_DIC, and road-event values become eRoadEvent
 * integers through ROAD_EVENT_DIC. Every other layer is copied unchanged into a new array. For
 * example, a road-trigger cell of 524 becomes Right and is stored as 2.
 */
using System.Collections.Generic;

/// Tiled生出力CSVを変換する。
public static class TiledCSVConverter
{
    /// 解析済みのTiled出力CSVデータをレイヤーに応じて変換する。
    public static int[,] Convert(int[,] _parsed, MapTip_Static.eLayer _layer)
    {
        // Every branch replaces this initial value.
        int[,] ret = new int[0, 0];
        switch (_layer)
        {
            case MapTip_Static.eLayer.road_trigger: ret = Convert_RoadTriggerToDirection(_parsed); break;
            case MapTip_Static.eLayer.road_event: ret = Convert_ParsedEventRoadToRoadEvent(_parsed); break;
            default: ret = Convert_CopyOnly(_parsed); break;
        }
        return ret;
    }

    static int[,] Convert_CopyOnly(int[,] _parsed)
    {
        // A null grid yields an empty 0x0 array instead of null.
        if (_parsed == null) return new int[0, 0];

        int[,] ret = new int[_parsed.GetLength(0), _parsed.GetLength(1)];
        // Array.Copy walks a two-dimensional array in row-major order over Length = rows × cols
        // elements, so the copy has the same shape and the same contents.
        System.Array.Copy(_parsed, ret, _parsed.Length);
        return ret;
    }

    /// 解析済み二次元配列データ（CSVから解析したデータ）から
    /// 道二次元配列データを生成する。
    static int[,] Convert_RoadTriggerToDirection(int[,] _parsed_roadTrigger)
    {
        // A null grid yields an empty 0x0 array, like the copy converter.
        if (_parsed_roadTrigger == null) return new int[0, 0];

        int rowMax = _parsed_roadTrigger.GetLength(0);
        int colMax = _parsed_roadTrigger.GetLength(1);

        int[,] ret = new int[rowMax, colMax];
        for (int r = 0; r < rowMax; r++)
            for (int c = 0; c < colMax; c++)
                ret[r, c] = (int)ToDirection(_parsed_roadTrigger[r, c]);

        return ret;
    }

    // 辞書を参照して方向Enumを返す
    static TileMapData.Tile.eDirection ToDirection(int _value)
    {
        var ret = TileMapData.Tile.eDirection.None;
        // Whenever the lookup reports failure, for a value that has no entry, the result is forced
        // to None, which is stored as 0.
        var success = DIRECTION_DIC.GetDataFromDictionary(_value, out ret);
        if (!success) ret = TileMapData.Tile.eDirection.None;
        return ret;
    }

    /// 解析済み二次元配列データ（CSVから解析したデータ）から
    /// 道とイベントを表す二次元配列データを生成する。
    static int[,] Convert_ParsedEventRoadToRoadEvent(int[,] _parsed_roadEvent)
    {
        int rowMax = _parsed_roadEvent.GetLength(0);
        int colMax = _parsed_roadEvent.GetLength(1);

        int[,] ret = new int[rowMax, colMax];
        for (int r = 0; r < rowMax; r++)
            for (int c = 0; c < colMax; c++)
                ret[r, c] =  (int)ToRoadEvent(_parsed_roadEvent[r, c]);

        return ret;
    }
        
    // 辞書を参照して道イベント型Enumを返す
    static TileMapData.Tile.eRoadEvent ToRoadEvent(int _value)
    {
        var ret = TileMapData.Tile.eRoadEvent.None;
        // As with directions, any value that is not a key becomes None; only the two listed keys
        // produce Start or End.
        var success = ROAD_EVENT_DIC.GetDataFromDictionary(_value, out ret);
        if (!success) ret = TileMapData.Tile.eRoadEvent.None;
        return ret;
    }

    // 変換定数
    private static readonly Dictionary<int, TileMapData.Tile.eDirection> DIRECTION_DIC =
        new Dictionary<int, TileMapData.Tile.eDirection>(){
        {-1, TileMapData.Tile.eDirection.None },  // e_none
        {517, TileMapData.Tile.eDirection.Up },  // e_up
        {524, TileMapData.Tile.eDirection.Right }, // e_right
        {510, TileMapData.Tile.eDirection.Down },  // e_down
        {531, TileMapData.Tile.eDirection.Left }, // e_left
    };

    /// <summary>
    /// Keys are raw cell values from the road-event layer; -1 maps explicitly to None.
    /// </summary>
    private static readonly Dictionary<int, TileMapData.Tile.eRoadEvent> ROAD_EVENT_DIC =
        new Dictionary<int, TileMapData.Tile.eRoadEvent>(){
        {-1, TileMapData.Tile.eRoadEvent.None},
        {538, TileMapData.Tile.eRoadEvent.Start},
        {545, TileMapData.Tile.eRoadEvent.End }
    };
}
