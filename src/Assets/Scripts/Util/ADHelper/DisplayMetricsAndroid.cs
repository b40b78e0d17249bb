using UnityEngine;

/// <summary>
/// Android の DisplayMetrics（画面の密度）
/// ネイティブ側に問い合わせられないため、画面の短辺を標準の幅 360dp とみなして密度を求める
/// (1080px 幅なら 3.0 = xxhdpi)
/// </summary>
public static class DisplayMetricsAndroid
{
	/// <summary>
	/// 標準とみなす画面短辺の幅 (dp)
	/// </summary>
	private const float BASE_SHORT_SIDE_DP = 360.0f;

	/// <summary>
	/// 論理密度（1dp あたりのピクセル数）
	/// </summary>
	public static float Density
	{
		get
		{
			int short_side = Mathf.Min(Screen.width, Screen.height);
			if (short_side <= 0)
			{
				return 1.0f;
			}
			return short_side / BASE_SHORT_SIDE_DP;
		}
	}
}
