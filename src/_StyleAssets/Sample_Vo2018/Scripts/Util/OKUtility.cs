/*
 * Holds shared constants (colors, links, limits and footer sizes) along with helpers that join
 * path segments and compute the footer height from screen density.
 */
using System;
using UnityEngine;
using static GameDataWarehouse;
using System.Linq;
using System.Text;

public class OKUtility : MonoBehaviour
{
    public const string FORTUNE_RATE_COLOR_ALL = "#ADE3FFFF";
    public const string FORTUNE_RATE_COLOR_LOVE = "#FFA9C6FF";
    public const string FORTUNE_RATE_COLOR_JOB = "#ADFFB9FF";
    public const string FORTUNE_RATE_COLOR_MONEY = "#E7D016FF";

    public static string STORE_URL = "https://play.google.com/store/apps/details?id=com.example.app";
    public static string HELP_URL = "http://support.example/help";

    public const int MAX_FRIEND_COUNT = 20;

    public const int FOOTER_SIZE = 180;

    /// <summary>
    /// フッター固定高さを算出するために画面高さ基準から算出したい。
    /// mmにしているのは分かり易くするため。
    /// </summary>
    public const int FOOTER_SIZE_MM = 10;
    /// <summary>
    /// Footer height in dp, which GetConstantFooterHeight turns into pixels.
    /// </summary>
    public const int FOOTER_SIZE_DP = 71;

    /// <summary>
    /// mm変換係数
    /// </summary>
    private const float mmToInch = 0.03937f;

    /// <summary>
    /// エクスポートエクスポートパスワードの最短文字数.
    /// </summary>
    public const int MIN_EXPORT_PASSWORD_LENGTH = 6;

    /// <summary>
    /// エクスポートエクスポートパスワードの最長文字数.
    /// </summary>
    public const int MAX_EXPORT_PASSWORD_LENGTH = 16;

    /// <summary>
    /// パスを結合する
    /// </summary>
    /// <returns>The combine.</returns>
    /// <param name="_pathParams">Path params.</param>
    public static string PathCombine(params string[] _pathParams)
    {
        // Joins segments with "/", skipping null or empty ones, and adds no separator after the
        // last segment or after one that already ends in "/"; for example, ("a/", "b", "c") gives
        // "a/b/c". A trailing empty segment still leaves a separator, so ("a", "") gives "a/", and
        // leading slashes in later segments are kept, so ("a", "/b") gives "a//b".
        var separator = "/";
        var builder = new StringBuilder();
        foreach (var item in _pathParams.Select((path, index) => new { path = path, index = index }))
        {
            if (string.IsNullOrEmpty(item.path))
            {
                continue;
            }
            // 連結
            builder.Append(item.path);
            // 入力された最後の文字列か判定する.
            if ((item.index) >= (_pathParams.Length - 1))
            {
                continue;
            }
            // 入力された文字列が "/" で終了しているか判定する.
            if (item.path.LastIndexOf('/') == (item.path.Length - 1))
            {
                continue;
            }
            builder.Append(separator);
        }
        return builder.ToString();
    }

    /// <summary>
    /// 定数固定のフッター高さを取得する。
    /// </summary>
    /// <returns>The fixed foot height.</returns>
    public static float GetConstantFooterHeight()
    {
        // Footer height in pixels is 71 dp times the density plus the safe area's y offset; for
        // example, density 3 with offset 0 gives 213.
        return (OKUtility.FOOTER_SIZE_DP * OKUtility.GetScreenDP()) + SafeAreaBounds.GetSafeArea().position.y;
    }

    /// <summary>
    /// 画面の解像度密度を取得する。
    /// </summary>
    /// <returns>The screen density.</returns>
    public static float GetScreenDP()
    {
        // The density comes from DisplayMetricsAndroid and is logged on every call, including each
        // call from GetConstantFooterHeight.
        float dp = 0f;
        dp =DisplayMetricsAndroid.Density;
        Debug.Log("ScreenDp:" + dp);
        return dp;
    }
}
