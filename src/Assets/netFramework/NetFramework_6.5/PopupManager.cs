/*
 * Fires timed callbacks by elapsed frame time. Add registers a group of CallData under a new
 * integer key. Update advances each group by the frame's delta in whole milliseconds and fires the
 * callbacks whose time has passed. onEnded runs once every entry in a group is a one-shot that has
 * fired. The task table and key counter are static, so every instance shares them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 経過時間を記録して呼び出す
/// </summary>
public class ElapsedTimeCaller
{
	public class CallData
	{
		/// <summary>
		/// Threshold in ms: an entry is considered only once elapsed time is strictly greater than
		/// this.
		/// </summary>
		public int ms;
		public bool is_loop;
		public System.Action<int, int> callback;
		/// <summary>
		/// When false, the callback runs on every Update after the threshold, and is_loop has no
		/// effect.
		/// </summary>
		public bool is_trigger = true;

		public CallData()
		{ }

		/// <summary>
		/// 呼び出しデータ
		/// </summary>
		public CallData(
			int _ms,
			bool _is_trigger,
			bool _is_loop,
			System.Action<int, int> _callback
		)
		{
			ms = _ms;
			is_trigger = _is_trigger;
			is_loop = _is_loop;
			callback = _callback;
		}

		/// <summary>
		/// 定時時に一度だけ呼ばれる
		/// </summary>
		public CallData(int _ms, System.Action<int, int> _callback)
		{
			ms = _ms;
			is_trigger = true;
			is_loop = false;
			callback = _callback;
		}
	}

	private class Task
	{
		public int elapsed_ms;
		/// <summary>
		/// Number of times each entry has fired, indexed in parallel with call_data.
		/// </summary>
		public int[] call_count;
		public CallData[] call_data;
		public System.Action<int> onEnded;
		public bool ended;

		public Task(
			CallData[] _call_data,
			System.Action<int> _on_ended
		)
		{
			call_data = _call_data;
			onEnded = _on_ended;
			if (_call_data != null)
				call_count = new int[_call_data.Length];
			else
				call_count = null;
			elapsed_ms = 0;
		}
	}

	// --------------------
	private static Dictionary<int, Task> m_task_dictionary = new Dictionary<int, Task>();
	private static int m_index = 0;

	/// <summary>
	/// 呼び出しデータを追加
	/// </summary>
	public int Add(
		CallData[] _call_data,
		System.Action<int> _on_ended
	)
	{
		// A null group is not stored and gets -1 instead of a key.
		if (_call_data == null)
			return -1;

		m_task_dictionary.Add(m_index, new Task(_call_data, _on_ended));

		int return_value = m_index;
		++m_index;

		return return_value;
	}

	/// <summary>
	/// 更新
	/// </summary>
	public void Update()
	{
		// Fractional milliseconds are dropped each frame, so a 16.9 ms frame counts as 16.
		int ms = (int)(Time.deltaTime * 1000.0f);
		var ended_tasks = new List<KeyValuePair<int, Task>>();

		foreach(var pair in m_task_dictionary)
		{
			if(pair.Value.ended)
				continue;

			pair.Value.elapsed_ms += ms;

			for(int i = 0, max = pair.Value.call_data.Length; i < max ; ++i)
			{
				if(pair.Value.elapsed_ms <= pair.Value.call_data[i].ms)
					continue;

				if( pair.Value.call_data[i].is_trigger == false)
				{
					NullCheckUtil.Execute_Action(pair.Value.call_data[i].callback, pair.Key, i);
					++pair.Value.call_count[i];

					continue;
				}

				// For loops, this is the number of whole intervals passed. With ms 500 and elapsed
				// 1200 it is 2, so the entry fires while call_count is below 2, at most once per
				// Update.
				int check_ms = 
					(pair.Value.call_data[i].ms <= 0)? pair.Value.call_count[i] : (pair.Value.elapsed_ms / pair.Value.call_data[i].ms);

				if( pair.Value.call_data[i].is_loop)
				{
					if(pair.Value.call_count[i] >= check_ms)
						continue;
				}
				else if(pair.Value.call_count[i] > 0)
				{
					continue;
				}

				NullCheckUtil.Execute_Action(pair.Value.call_data[i].callback, pair.Key, i);
				++pair.Value.call_count[i];
			}

			// ループしない呼び出しが全て済んだら終了
			pair.Value.ended = pair.Value.call_data.Select((_data, _i) => !_data.is_loop && pair.Value.call_count[_i] > 0).All(_called => _called);
			// A group with any looping entry never ends. Ended groups stay in the table but are
			// skipped.
			if(pair.Value.ended)
				ended_tasks.Add(pair);
		}

		// onEnded runs after the enumeration finishes, so a handler that removes its own key does
		// not change the dictionary while it is being iterated.
		foreach(var pair in ended_tasks)
			NullCheckUtil.Execute_Action(pair.Value.onEnded, pair.Key);
	}

	/// <summary>
	/// 呼び出しされる事を削除
	/// </summary>
	public void Remove(int _index)
	{
		m_task_dictionary.Remove(_index);

		IndexToMax();
	}

	/// <summary>
	/// 全て削除
	/// </summary>
	public void RemoveAll()
	{
		m_task_dictionary.Clear();

		IndexToMax();
	}

	/// <summary>
	/// クリア
	/// </summary>
	public void Clear()
	{
		m_task_dictionary.Clear();
	}

	/// <summary>
	/// リセット時インデックスが削除されるのでインデックスが重複しないように調整する
	/// </summary>
	private void IndexToMax()
	{
		if(m_task_dictionary.Count <= 0)
		{
			m_index = 0;
			return;
		}

		// The next key is one past the largest remaining key, so keys handed out later do not
		// collide with the ones kept.
		m_index = m_task_dictionary.Keys.Max() + 1;
	}

	/// <summary>
	/// 経過ミリ秒取得
	/// </summary>
	public int GetElapsedMs(int _index)
	{
		var retValue = NullCheckUtil.GetDataFromDictionary(m_task_dictionary, _index);

		// Returns -1 when the lookup yields no task for the key.
		if(retValue == null)
			return -1;
		else
			return retValue.elapsed_ms; 
	}
}
