/*
 * Turns Tiled CSV text into an int grid indexed row then column: Analyze splits the text into
 * lines and commas, and GetCellData maps each cell, giving -1 for empty or non-numeric cells.
 */
using UnityEngine;

/// Tiled出力CSV解析処理を提供する。
public static class TiledCSVParser
{
    // CSV表記に従ってデータを二次元配列に変換する。
    public static int[,] Analyze(string _csv)
    {
        if (string.IsNullOrEmpty(_csv)) return new int[0, 0];

        string[] lines = _csv.Split(LINE_STRING, System.StringSplitOptions.None);
        int[,] ret = new int[0, 0];
        // iMax is one less than the split count, so the last piece is never read; for "1,2\n3,4\n"
        // the pieces are "1,2", "3,4" and "", giving a 2x2 grid.
        for (int i = 0, iMax = lines.Length - 1; i < iMax; i++)
        {
            string[] cols = lines[i].Split(COL_STRING, System.StringSplitOptions.None);
            if(i==0)
                ret = new int[iMax, cols.Length];
            for (int j = 0; j < cols.Length; j++)
            {
                string cell_str = cols.GetDataFromList (j);
                ret[i, j] = GetCellData(cell_str);
            }
        }

        return ret;
    }

    static int GetCellData(string cell_str)
    {
        if (string.IsNullOrEmpty(cell_str)) return -1;

        int value = 0;
        bool canParse = int.TryParse(cell_str, out value);
        if (canParse == false) return -1;

        return value;
    }

    private static readonly string[] LINE_STRING = { "\r\n", "\n" };
    private static readonly string[] COL_STRING = { "," };

}
