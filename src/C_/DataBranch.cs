using System.Collections.Generic;

/// <summary>
/// キーの並び (パス) で値を引ける木構造
/// 各節は値をひとつと、キーごとの子の枝を持つ (操作は DataBranchUtil)
/// </summary>
public class DataBranch<TKey, TValue>
{
	/// <summary>
	/// この節の値
	/// </summary>
	public TValue value;

	/// <summary>
	/// キーごとの子の枝
	/// </summary>
	public Dictionary<TKey, DataBranch<TKey, TValue>> branches = new Dictionary<TKey, DataBranch<TKey, TValue>>();

	/// <summary>
	/// パスの先の値を返す (無ければ default)
	/// </summary>
	public TValue Get( params TKey[] _path )
	{
		return DataBranchUtil.Get( this, _path );
	}

	/// <summary>
	/// 値を持つ節をすべて、パスと値の組にして返す
	/// </summary>
	public List<KeyValuePair<TKey[], TValue>> ToList()
	{
		return DataBranchUtil.ToList( this );
	}
}
