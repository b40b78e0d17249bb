/*
 * Weighted draw over int keys. SetTable keeps only pairs with positive weight. Lottery picks a
 * point in [0, sum) and adds weights in table order until the point falls below the running total.
 */
using System.Collections.Generic;

/// <summary>
/// 重み付き抽選
/// キーと重みの表を渡し、重みに比例した確率でキーを引く
/// </summary>
public class WeightLottery
{
	private readonly List<KeyValuePair<int, int>> m_table = new List<KeyValuePair<int, int>>();

	/// <summary>
	/// 抽選表をセットする (キー, 重み)。重みが 0 以下のものは当たらない
	/// </summary>
	public void SetTable( Dictionary<int, int> _table )
	{
		m_table.Clear();
		if( _table == null )
		{
			return;
		}

		foreach( KeyValuePair<int, int> pair in _table )
		{
			if( pair.Value <= 0 )
			{
				continue;
			}
			m_table.Add( pair );
		}
	}

	/// <summary>
	/// 抽選する
	/// </summary>
	/// <returns>当たったキー。表が空か重みの合計が 0 なら -1</returns>
	public int Lottery()
	{
		int sum = 0;
		foreach( KeyValuePair<int, int> pair in m_table )
		{
			sum += pair.Value;
		}
		if( sum <= 0 )
		{
			return -1;
		}

		// Example: weights {A:1, B:3} give sum 4 and points 0–3; 0 returns A and 1–3 return B, so
		// B wins 3 times in 4.
		int point = UnityEngine.Random.Range( 0, sum );
		int total = 0;
		foreach( KeyValuePair<int, int> pair in m_table )
		{
			total += pair.Value;
			if( point < total )
			{
				return pair.Key;
			}
		}
		return m_table[m_table.Count - 1].Key;
	}
}
