/*
 * Combines speed requests into Time.timeScale. Add returns a key from a rising counter, and Change
 * and RemoveAt take that key. Each of the three calls Apply, which first drops entries whose owner
 * was destroyed and then multiplies the rest. With nothing registered the scale is 1.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 時間の速さ(Time.timeScale)を複数の要求から決める
/// 登録されたすべての倍率の積を Time.timeScale にする(どれかが0なら止まる)
/// 持ち主の GameObject が破棄された倍率は外す
/// </summary>
public static class TimerScaler
{
	class ScaleData
	{
		public float scale;
		public GameObject owner;
		/// <summary>
		/// Records whether an owner was given. A destroyed GameObject compares equal to null, so
		/// this tells "no owner" apart from "owner destroyed".
		/// </summary>
		public bool hasOwner;
	}

	static readonly Dictionary<int, ScaleData> s_scales = new Dictionary<int, ScaleData>();
	static int s_nextKey = 0;

	/// <summary>
	/// 倍率を登録する
	/// </summary>
	/// <param name="_scale">倍率</param>
	/// <param name="_owner">持ち主(破棄されたら倍率も外れる)</param>
	/// <returns>変更・削除に使うキー(0以上)</returns>
	public static int Add(float _scale, GameObject _owner)
	{
		int key = s_nextKey++;
		s_scales.Add(key, new ScaleData { scale = Mathf.Max(0f, _scale), owner = _owner, hasOwner = _owner != null });
		Apply();
		return key;
	}

	/// <summary>
	/// 登録済みの倍率を変える(未登録のキーは無視)
	/// </summary>
	public static void Change(float _scale, int _key)
	{
		ScaleData data;
		if (!s_scales.TryGetValue(_key, out data))
		{
			return;
		}
		data.scale = Mathf.Max(0f, _scale);
		Apply();
	}

	/// <summary>
	/// 倍率を外す(未登録のキーは無視)
	/// </summary>
	public static void RemoveAt(int _key)
	{
		s_scales.Remove(_key);
		Apply();
	}

	static void Apply()
	{
		// Takes the keys into an array before removing, because the dictionary cannot change while
		// it is being enumerated. Destroyed owners are only dropped on the next Add, Change or
		// RemoveAt.
		foreach (var key in s_scales.Where(_item => _item.Value.hasOwner && _item.Value.owner == null).Select(_item => _item.Key).ToArray())
		{
			s_scales.Remove(key);
		}

		// Example: 2 and 0.5 give 1. Any 0 stops time, since negative inputs are clamped to 0.
		float scale = 1f;
		foreach (var data in s_scales.Values)
		{
			scale *= data.scale;
		}
		Time.timeScale = scale;
	}
}
