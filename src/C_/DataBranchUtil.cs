/*
 * Static helpers for DataBranch trees, where each node holds one value and a dictionary of
 * children by key. Add walks the path, creates missing nodes, and writes the value at the end.
 * GetBranchData walks the same way but returns null at the first missing node or null key. Get
 * reads that node's value or the default. ToList collects the whole tree depth-first, and Clear
 * empties one node in place.
 */
using System.Collections.Generic;

/// <summary>
/// DataBranch の操作
/// </summary>
public static class DataBranchUtil
{
	/// <summary>
	/// パスの先に値を置く (途中の枝は作る。既に値があれば上書き)
	/// </summary>
	public static void Add<TKey, TValue>( DataBranch<TKey, TValue> _branch, TValue _value, params TKey[] _path )
	{
		if( _branch == null )
		{
			return;
		}

		DataBranch<TKey, TValue> branch = _branch;
		// A null or empty path writes the value to _branch itself.
		if( _path != null )
		{
			foreach( TKey key in _path )
			{
				// A null key ends Add early, and any nodes already made for earlier keys stay in
				// the tree.
				if( key == null )
				{
					return;
				}

				if( branch.branches == null )
				{
					branch.branches = new Dictionary<TKey, DataBranch<TKey, TValue>>();
				}

				DataBranch<TKey, TValue> next;
				if( !branch.branches.TryGetValue( key, out next ) || next == null )
				{
					next = new DataBranch<TKey, TValue>();
					branch.branches[key] = next;
				}
				branch = next;
			}
		}
		branch.value = _value;
	}

	/// <summary>
	/// パスの先の値を返す (無ければ default)
	/// </summary>
	public static TValue Get<TKey, TValue>( DataBranch<TKey, TValue> _branch, params TKey[] _path )
	{
		DataBranch<TKey, TValue> branch = GetBranchData( _branch, _path );
		return branch == null ? default( TValue ) : branch.value;
	}

	/// <summary>
	/// パスの先の枝を返す (無ければ null)
	/// </summary>
	public static DataBranch<TKey, TValue> GetBranchData<TKey, TValue>( DataBranch<TKey, TValue> _branch, params TKey[] _path )
	{
		DataBranch<TKey, TValue> branch = _branch;
		// A null path returns the start node, the same result an empty path gives.
		if( branch == null || _path == null )
		{
			return branch;
		}

		foreach( TKey key in _path )
		{
			if( key == null || branch.branches == null )
			{
				return null;
			}

			DataBranch<TKey, TValue> next;
			if( !branch.branches.TryGetValue( key, out next ) || next == null )
			{
				return null;
			}
			branch = next;
		}
		return branch;
	}

	/// <summary>
	/// 値を持つ節をすべて、パスと値の組にして返す
	/// </summary>
	public static List<KeyValuePair<TKey[], TValue>> ToList<TKey, TValue>( DataBranch<TKey, TValue> _branch )
	{
		List<KeyValuePair<TKey[], TValue>> result = new List<KeyValuePair<TKey[], TValue>>();
		Collect( _branch, new List<TKey>(), result );
		return result;
	}

	private static void Collect<TKey, TValue>( DataBranch<TKey, TValue> _branch, List<TKey> _path, List<KeyValuePair<TKey[], TValue>> _result )
	{
		if( _branch == null )
		{
			return;
		}

		// For a value-type TValue this check is always true, so every node is listed, including
		// in-between nodes with the default value. For reference types, null values are skipped.
		if( _branch.value != null )
		{
			// _path is one shared list, so each entry takes its own copy. The Add/RemoveAt pair
			// below restores the list after each child; for example, a → b with value x gives
			// (["a","b"], x).
			_result.Add( new KeyValuePair<TKey[], TValue>( _path.ToArray(), _branch.value ) );
		}

		if( _branch.branches == null )
		{
			return;
		}

		foreach( KeyValuePair<TKey, DataBranch<TKey, TValue>> pair in _branch.branches )
		{
			_path.Add( pair.Key );
			Collect( pair.Value, _path, _result );
			_path.RemoveAt( _path.Count - 1 );
		}
	}

	/// <summary>
	/// 値と枝をすべて消す
	/// </summary>
	public static void Clear<TKey, TValue>( DataBranch<TKey, TValue> _branch )
	{
		if( _branch == null )
		{
			return;
		}

		_branch.value = default( TValue );
		if( _branch.branches == null )
		{
			_branch.branches = new Dictionary<TKey, DataBranch<TKey, TValue>>();
			return;
		}
		// Only this node's value and its child references are dropped. Other holders of the child
		// nodes keep them.
		_branch.branches.Clear();
	}
}
