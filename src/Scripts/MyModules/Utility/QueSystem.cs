/*
 * Holds callbacks under small integer keys and, on each Update, runs only the oldest entry still
 * registered. That entry is removed once NullCheckUtil.Execute_Func returns false or sets its out
 * flag, so the next entry runs on a later call. Add and Remove keep the key dictionary and the
 * insertion-ordered list in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



/// <summary>
/// 起動する GameManager から毎フレーム実行されるキュー
/// 起動時にはGameManagerは移動可能寝ているか確認することをおすすめします
/// </summary>
public class QueSystem
{
	private struct Que
	{
		public int key;
		public Func<bool> func;
	}




	private Dictionary<int, Func<bool>> m_ques = new Dictionary<int, Func<bool>>();

	/// <summary>
	/// 削除用リスト
	/// </summary>
	private List<Que> m_que_list = new List<Que>();




	/// <summary>
	/// キューを追加する
	/// </summary>
	public int Add( Func<bool> _que )
	{
		if( _que == null )
		{
			return -1;
		}

		// Picks the smallest unused non-negative key. With keys 0, 1 and 3 present, the ascending
		// scan stops at 3 and returns 2; with no keys it returns 0.
		int key = 0;
		foreach( var que in m_ques.OrderBy( _item =>
			{
				return _item.Key;
			} ) )
		{
			if( que.Key != key )
			{
				break;
			}
			key++;
		}

		m_ques.Add( key, _que );

		m_que_list.Add( new Que
		{
			key = key,
			func = _que
		} );

		return key;
	}




	/// <summary>
	/// _key のキューを削除する。
	/// </summary>
	public void Remove( int _key )
	{
		if( m_ques.ContainsKey( _key ) == false )
		{
			return;
		}

		m_ques.Remove( _key );

		// 指定した _key のキューを検索するラムダ式
		var index
		= m_que_list.FindIndex(
			  ( Que _item ) =>
		{
			return _item.key == _key;
		 } );

		// 検索したインデックスの要素を削除
		m_que_list.RemoveAt( index );
	}




	/// <summary>
	/// 追加されたキューをすべて削除する
	/// </summary>
	public void Clear()
	{
		m_ques.Clear();
		m_que_list.Clear();
	}




	/// <summary>
	/// 先頭のキューを実行する
	/// </summary>
	public void Update()
	{
		if( m_ques.Count <= 0 )
		{
			return;
		}

		bool __is_remove_que = false;

		// The list keeps insertion order, so index 0 is the oldest entry, not the one with the
		// lowest key.
		Que que = m_que_list[0];

		if( NullCheckUtil.Execute_Func( que.func, out __is_remove_que ) == false ||
			__is_remove_que == true )
		{
			//ここで関数削除
			Remove( que.key );
			return;
		}
	}
}
