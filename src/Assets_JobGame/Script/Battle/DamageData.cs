/// <summary>
/// DamageManager が計算したダメージ1回分の結果
/// </summary>
public class DamageData
{
	/// <summary>
	/// ダメージ量(盾で防いだときは0)
	/// </summary>
	public int point;

	/// <summary>
	/// クリティカルか
	/// </summary>
	public bool isCritical;

	/// <summary>
	/// 盾で防いだか
	/// </summary>
	public bool isBlocked;

	/// <summary>
	/// 味方(プレイヤー)へのダメージか(false:敵へのダメージ)
	/// </summary>
	public bool isDamageToPlayer;
}
