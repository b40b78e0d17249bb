/*
 * Holds one integer grid per map layer and answers position queries on them. TiledDataAnalyzer
 * fills the grids one layer at a time through SetData. GetTile gathers one cell from seven of the
 * grids into a Tile. The road helpers find the Start cell in the road-event grid and then follow
 * the direction codes in the road-trigger grid. The trigger helpers map between positions and IDs
 * in the event-trigger grid. All grids are indexed [row, col], and each query needs the grids it
 * reads to be set and large enough for the indexes it uses.
 */
using UnityEngine;
using System;

/// <summary>
/// Tileマップデータ
/// </summary>
public class TileMapData
{
    public int bonded_id { get; set; }

    /// <summary>
    /// Filled from the event_object layer, as the SetData switch shows.
    /// </summary>
    public int[,] npc_tiles { get; set; }
    public int[,] road_event_tiles { get; set; }
    public int[,] road_trigger_tiles { get; set; }
    public int[,] event_trigger_tiles { get; set; }
    public int[,] static_tiles_2 { get; set; }
    public int[,] static_tiles { get; set; }
    public int[,] road_tiles { get; set; }
    public int[,] ground_tiles { get; set; }
    public int[,] liquid_base_tiles { get; set; }

    /// <summary>
    /// 切り替えIDの設定
    /// </summary>
    /// <param name="_bondId"></param>
    public void SetData_BondId(int _bondId)
    {
        bonded_id = _bondId;
    }

    /// <summary>
    /// セット
    /// </summary>
    /// <param name="_layer">レイヤー識別子</param>
    /// <param name="_data">データ</param>
    public void SetData(MapTip_Static.eLayer _layer, int[,] _data)
    {
        // Each layer maps to exactly one property, so a second call for the same layer replaces
        // the earlier array; the default branch is reached only for an integer cast to eLayer
        // outside its nine members.
        switch (_layer)
        {
            case MapTip_Static.eLayer.liquid_base: this.liquid_base_tiles = _data; break;
            case MapTip_Static.eLayer.ground: this.ground_tiles = _data; break;
            case MapTip_Static.eLayer.road: this.road_tiles = _data; break;
            case MapTip_Static.eLayer.static_object: this.static_tiles = _data; break;
            case MapTip_Static.eLayer.static_object_2: this.static_tiles_2 = _data; break;
            case MapTip_Static.eLayer.road_trigger: this.road_trigger_tiles = _data; break;
            case MapTip_Static.eLayer.road_event: this.road_event_tiles = _data; break;
            case MapTip_Static.eLayer.event_trigger: this.event_trigger_tiles = _data; break;
            case MapTip_Static.eLayer.event_object: this.npc_tiles = _data; break;
            default: UnityEngine.Debug.LogError("未定義の自動変数設定処理"); break;
        }
    }

    /// <summary>
    /// 行列が指す Tileデータを取得
    /// </summary>
    /// <param name="_row"></param>
    /// <param name="_col"></param>
    /// <returns></returns>
    public Tile GetTile(int _row, int _col)
    {
        // Reads seven grids at the same cell; static_tiles_2 and event_trigger_tiles are not part
        // of a Tile. An index beyond any grid throws IndexOutOfRangeException, and an unset grid
        // throws NullReferenceException. The two enum casts rely on the converter having stored
        // eRoadEvent and eDirection integers.
        Tile ret = new Tile(
            (Tile.eRoadEvent)this.road_event_tiles[_row, _col],
            (Tile.eDirection)this.road_trigger_tiles[_row, _col],
            this.static_tiles[_row, _col],
            this.road_tiles[_row, _col],
            this.ground_tiles[_row, _col],
            this.liquid_base_tiles[_row, _col],
            this.npc_tiles[_row, _col]
            );

        return ret;
    }
    /// <summary>
    /// 指定したロードイベントの要素を見つけて位置データを返す。
    /// </summary>
    /// <param name="_event">指定するロードイベント</param>
    /// <returns>指定したロードイベントの位置データ</returns>
    public int[] GetFirstRowCol_LoadEvent(Tile.eRoadEvent _event)
    {
        // Stays {-1, -1} when no cell holds the requested event.
        int[] ret = new int[] { -1, -1 };

        int rowMax = this.road_event_tiles.GetLength(0);
        int colMax = this.road_event_tiles.GetLength(1);

        for (int r = 0; r < rowMax; r++)
        {
            for (int c = 0; c < colMax; c++)
            {
                if (this.road_event_tiles[r, c] == (int)_event)
                {
                    ret[0] = r;
                    ret[1] = c;
                    break;
                }
            }
        }

        return ret;
    }
    /// <summary>
    /// 道の数を返す。
    /// </summary>
    /// <returns>道の数</returns>
    public int GetRoadCount()
    {
        int count = 0;
        int rowMax = this.road_trigger_tiles.GetLength(0);
        int colMax = this.road_trigger_tiles.GetLength(1);

        for (int r = 0; r < rowMax; r++)
        {
            for (int c = 0; c < colMax; c++)
            {
                // After conversion, None is stored as 0, so this counts the cells that carry a
                // direction.
                if (this.road_trigger_tiles[r, c] != 0) count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Start地点から道の方向と特定の数を進んだ道のデータを返す。
    /// </summary>
    /// <param name="_stepCount">ステップ数</param>
    /// <returns>指定ステップ数後の道データ</returns>
    public int[] GetMovedRoadDataFromStart(int _stepCount)
    {
        // Starts from the Start cell; if none exists, ret is {-1, -1} and the first read below
        // throws. Each step moves one cell in the direction stored at the current cell, for
        // example Start (3,0) with Right and then Right gives (3,2) after two steps. A None cell
        // leaves the position unchanged, so the remaining steps stay there.
        int[] ret = GetFirstRowCol_LoadEvent(Tile.eRoadEvent.Start);
        for (int i = 0; i < _stepCount; i++)
        {
            switch ((Tile.eDirection)this.road_trigger_tiles[ret[0], ret[1]])
            {
                case Tile.eDirection.None: break;
                case Tile.eDirection.Up: ret[0]--; break;
                case Tile.eDirection.Right: ret[1]++; break;
                case Tile.eDirection.Down: ret[0]++; break;
                case Tile.eDirection.Left: ret[1]--; break;
                // Only the stored values 0 to 4 are valid; any other value stops the walk with an
                // exception.
                default: throw new ArgumentOutOfRangeException();
            }
        }
        return ret;
    }

    /// <summary>
    /// 引数地点のID取得
    /// </summary>
    /// <param name="_row">行番号</param>
    /// <param name="_col">列番号</param>
    /// <returns>IDもしくは取得不可なら-1</returns>
    public int GetTriggerId(int _row , int _col)
    {
        // Reads the cell directly, so indexes outside the grid throw IndexOutOfRangeException
        // rather than yielding a value.
        return event_trigger_tiles[_row, _col];
    }

    /// <summary>
    /// ID番号から位置の取得
    /// </summary>
    /// <param name="_triggerId"></param>
    /// <param name="_row"></param>
    /// <param name="_col"></param>
    public void GetPointFromTriggerId(int _triggerId, out int _row, out int _col)
    {
        int rowMax = event_trigger_tiles.GetLength(0);
        int colMax = event_trigger_tiles.GetLength(1);

        // r and c are declared outside the loops so their values after the loops show where the
        // scan stopped.
        int r = 0, c = 0;
        for (r = 0; r < rowMax; r++)
        {
            for (c = 0; c < colMax; c++)
            {
                int id = event_trigger_tiles[r, c];
                if (id == _triggerId) break;
            }
            // The inner loop leaves c below colMax only when it broke on a match, so this passes
            // the match on to the outer loop.
            if (c < colMax) break;
        }

        // Without a match, r ends at rowMax and c at colMax, and both become -1. A match at (1,2)
        // in a 3x4 grid leaves r = 1 and c = 2 unchanged.
        if (c >= colMax) c = -1;
        if (r >= rowMax) r = -1;

        _col = c;
        _row = r;
    }

    /// <summary>
    /// タイル
    /// </summary>
    public class Tile
    {
        /// <summary>
        /// Leaves both enums at None and all tile numbers at 0.
        /// </summary>
        public Tile() { }

        public Tile(
            Tile.eRoadEvent road_event,
            Tile.eDirection road_direction,
            int static_tile ,
            int road_tile ,
            int base_tile ,
            int liquid_base_tile, 
            int npc_tile)
        {
            this.road_event = road_event;
            this.road_direction = road_direction;
            this.static_tile = static_tile;
            this.road_tile = road_tile;
            this.base_tile = base_tile;
            this.liquid_base_tile = liquid_base_tile;
            this.npc_tile = npc_tile;
        }

        /// <summary>
        /// Stored in road_event_tiles as 0 to 2 by TiledCSVConverter.
        /// </summary>
        public enum eRoadEvent
        {
            None,
            Start,
            End
        }

        /// <summary>
        /// Stored in road_trigger_tiles as 0 to 4; GetMovedRoadDataFromStart moves by one row or
        /// column for each value other than None.
        /// </summary>
        public enum eDirection
        {
            None,
            Up,
            Right,
            Down,
            Left,
        }

        public eRoadEvent road_event;
        public eDirection road_direction;
        public int static_tile;
        public int road_tile;
        public int base_tile;
        public int liquid_base_tile;
        public int npc_tile;
    }   // public class Tile
}
