/*
 * Builds a TileMapData from per-layer CSV text. For every eLayer it parses that layer's string,
 * converts it for that layer and stores it, so each of the nine grids is assigned.
 */
using UnityEngine;
using System;

/// <summary>
/// Tiledから出力したCSVデータの解析器
/// </summary>
public class TiledDataAnalyzer
{
    /// <summary>
    /// 解析
    /// </summary>
    /// <param name="_tip_csv_data"></param>
    /// <returns></returns>
    public static TileMapData Analyze(TipCsvData _tip_csv_data)
    {
        TileMapData ret = new TileMapData();

        // A null input returns a TileMapData whose grids are all unset.
        if (_tip_csv_data == null) return ret;

        // データ検索＆設定
        foreach (MapTip_Static.eLayer l in System.Enum.GetValues(typeof(MapTip_Static.eLayer)))
        {
            var load_from_file = TiledCSVParser.Analyze(_tip_csv_data[l]);

            var converted = TiledCSVConverter.Convert(load_from_file, l);
            ret.SetData(l, converted);
        }

        return ret;
    }
}
