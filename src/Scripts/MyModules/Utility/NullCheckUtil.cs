using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;



/// <summary>
/// NullCheck Util
/// </summary>
public static class NullCheckUtil
{
	/// <summary>
	/// 列挙が Nullもしくは空かどうかの判定
	/// </summary>
	public static bool IsNullOrEmpty_Collection<T>( this IEnumerable<T> _collection )
	{
		if( _collection == null )
		{
			return true;
		}

		// Any() starts enumerating, so a deferred query runs up to its first element here and may
		// run again when the caller enumerates it.
		if( _collection.Any() == false )
		{
			return true;
		}

		return false;
	}

	#region Action

	/// <summary>
	/// 拡張メソッド：Actionが null でなければ呼び出し、呼び出せた場合は true を返す
	/// </summary>
	/// <returns>Actionが null でなければ呼び出し、呼び出せた場合は true を返す</returns>
	public static bool Execute_Action( this Action _action )
	{
		if( _action == null )
		{
			return false;
		}

		// Exceptions from the action pass through to the caller; true only means the delegate was
		// not null.
		_action();

		return true;
	}




	/// <summary>
	/// 拡張メソッド：Actionが null でなければ呼び出し、呼び出せた場合は true を返す
	/// </summary>
	/// <returns>Actionが null でなければ呼び出し、呼び出せた場合は true を返す</returns>
	public static bool Execute_Action<T>( this Action<T> _action, T obj )
	{
		if( _action == null )
		{
			return false;
		}

		_action( obj );

		return true;
	}




	/// <summary>
	/// 拡張メソッド：Actionが null でなければ呼び出し、呼び出せた場合は true を返す
	/// </summary>
	/// <returns>Actionが null でなければ呼び出し、呼び出せた場合は true を返す</returns>
	public static bool Execute_Action<T1, T2>( this Action<T1, T2> _action, T1 arg1, T2 arg2 )
	{
		if( _action == null )
		{
			return false;
		}

		_action( arg1, arg2 );

		return true;
	}




	/// <summary>
	/// 拡張メソッド：Actionが null でなければ呼び出し、呼び出せた場合は true を返す
	/// </summary>
	/// <returns>Actionが null でなければ呼び出し、呼び出せた場合は true を返す</returns>
	public static bool Execute_Action<T1, T2, T3>( this Action<T1, T2, T3> _action, T1 arg1, T2 arg2, T3 arg3 )
	{
		if( _action == null )
		{
			return false;
		}

		_action( arg1, arg2, arg3 );

		return true;
	}




	/// <summary>
	/// 拡張メソッド：Actionが null でなければ呼び出し、呼び出せた場合は true を返す
	/// </summary>
	/// <returns>Actionが null でなければ呼び出し、呼び出せた場合は true を返す</returns>
	public static bool Execute_Action<T1, T2, T3, T4>( this Action<T1, T2, T3, T4> _action, T1 arg1, T2 arg2, T3 arg3, T4 arg4 )
	{
		if( _action == null )
		{
			return false;
		}

		_action( arg1, arg2, arg3, arg4 );

		return true;
	}
	#endregion


	#region Func

	/// <summary>
	/// 拡張メソッド：Funcが null でなければ呼び出し、呼び出せた場合は true を返す
	/// </summary>
	/// <returns>Funcが null でなければ呼び出し、呼び出せた場合は true を返す</returns>
	public static bool Execute_Func<TResult>( this Func<TResult> func, out TResult result )
	{
		// The out value is set before the null check because every path must assign it; a false
		// return always leaves result at default.
		result = default( TResult );
		if( func == null )
		{
			return false;
		}

		result = func();

		return true;
	}



	/// <summary>
	/// 拡張メソッド：Funcが null でなければ呼び出し、呼び出せた場合は true を返す
	/// </summary>
	/// <returns>Funcが null でなければ呼び出し、呼び出せた場合は true を返す</returns>
	public static bool Execute_Func<T, TResult>( this Func<T, TResult> func, T arg, out TResult result )
	{
		result = default( TResult );
		if( func == null )
		{
			return false;
		}

		result = func( arg );

		return true;
	}




	/// <summary>
	/// 拡張メソッド：Funcが null でなければ呼び出し、呼び出せた場合は true を返す
	/// </summary>
	/// <returns>Funcが null でなければ呼び出し、呼び出せた場合は true を返す</returns>
	public static bool Execute_Func<T1, T2, TResult>( this Func<T1, T2, TResult> func, T1 arg1, T2 arg2, out TResult result )
	{
		result = default( TResult );
		if( func == null )
		{
			return false;
		}

		result = func( arg1, arg2 );

		return true;
	}




	/// <summary>
	/// 拡張メソッド：Funcが null でなければ呼び出し、呼び出せた場合は true を返す
	/// </summary>
	/// <returns>Funcが null でなければ呼び出し、呼び出せた場合は true を返す</returns>
	public static bool Execute_Func<T1, T2, T3, TResult>( this Func<T1, T2, T3, TResult> func, T1 arg1, T2 arg2, T3 arg3, out TResult result )
	{
		result = default( TResult );
		if( func == null )
		{
			return false;
		}

		result = func( arg1, arg2, arg3 );

		return true;
	}




	/// <summary>
	/// 拡張メソッド：Funcが null でなければ呼び出し、呼び出せた場合は true を返す
	/// </summary>
	/// <returns>Funcが null でなければ呼び出し、呼び出せた場合は true を返す</returns>
	public static bool Execute_Func<T1, T2, T3, T4, TResult>( this Func<T1, T2, T3, T4, TResult> func, T1 arg1, T2 arg2, T3 arg3, T4 arg4, out TResult result )
	{
		result = default( TResult );
		if( func == null )
		{
			return false;
		}

		result = func( arg1, arg2, arg3, arg4 );

		return true;
	}
	#endregion


	#region GetData

	/// <summary>
	/// 拡張メソッド：指定した配列の要素の値をキャストして返す。失敗時は null が返る。
	/// </summary>
	public static T GetDataFromObjectArray<T>( this object[] _objects, int _index = 0 )
	{
		// A null or empty array returns default before the index is looked at.
		if( _objects.IsNullOrEmpty_Collection() == true )
		{
			return default( T );
		}

		if( _index < 0 )
		{
			return default( T );
		}

		// With Length 3, only indexes 0 to 2 get through.
		if( _objects.Length <= _index )
		{
			return default( T );
		}

		// A null element never passes the is test, so a stored null gives default even for
		// reference types. A boxed value must match T exactly: a boxed int is not a long.
		if( _objects[_index] is T )
		{
			T item = (T)_objects[_index];
			return item;
		}

		return default( T );
	}




	/// <summary>
	/// 拡張メソッド：指定した配列の要素の値をキャストしメンバ結果を返す。成功したかどうかの真偽値を返す。
	/// </summary>
	public static bool GetDataFromObjectArray<T>( this object[] _objects, int _index, out T _result )
	{
		_result = default( T );

		if( _objects.IsNullOrEmpty_Collection() == true )
		{
			return false;
		}

		if( _index < 0 )
		{
			return false;
		}

		if( _objects.Length <= _index )
		{
			return false;
		}

		// Same as the other overload: null elements and boxed values of another numeric type make
		// this return false with _result left at default.
		if( _objects[_index] is T )
		{
			_result = (T)_objects[_index];
			return true;
		}

		return false;
	}




	/// <summary>
	/// 拡張メソッド：指定したリストの要素を返す。インデックス外の値が指定されていた場合は null が返る。
	/// </summary>
	public static T GetDataFromList<T>( this IList<T> _list, int _index )
	{
		// The index is checked before the list, so a negative index on a null list logs the index
		// warning, not the null one.
		if( _index < 0 )
		{
			DebugCanvas.LogWarning( "_indexが不正です。", "_index", _index );
			return default( T );
		}

		if( _list == null )
		{
			DebugCanvas.LogWarning( "_listが null  です。", "_list", _list );
			return default( T );
		}

		// With Count 3, only indexes 0 to 2 get through.
		if( _list.Count <= _index )
		{
			DebugCanvas.LogWarning( "配列の要素数以上のindexが指定されました。", "_index", _index );
			return default( T );
		}

		T item = _list[_index];
		return item;
	}




	/// <summary>
	/// 拡張メソッド：指定したリストの要素を返す。リストのインデックス外の値が指定されていた場合 false が返る。
	/// </summary>
	public static bool GetDataFromList<T>( this IList<T> _list, int _index, out T _result )
	{
		_result = default( T );

		if( _index < 0 )
		{
			DebugCanvas.LogWarning( "_indexが不正です。", "_index", _index );
			return false;
		}

		if( _list == null )
		{
			DebugCanvas.LogWarning( "_listが null  です。", "_list", _list );
			return false;
		}

		if( _list.Count <= _index )
		{
			DebugCanvas.LogWarning( "配列の要素数以上のindexが指定されました。", "_index", _index );
			return false;
		}

		_result = _list[_index];
		return true;
	}




	/// <summary>
	/// 拡張メソッド：指定した Dictionary に指定した Key が存在すればその値を返す。
	/// Key が存在しなければ null が返る。
	/// </summary>
	public static T GetDataFromDictionary<Tkey, T>( this IDictionary<Tkey, T> _dictionary, Tkey _key )
	{
		if( _dictionary == null )
		{
			return default( T );
		}

		T outItem = default( T );
		// A missing key and a stored default value both return default; use the out overload to
		// tell them apart.
		bool result = _dictionary.TryGetValue( _key, out outItem );
		if( result == false )
		{
			return default( T );
		}

		return outItem;
	}




	/// <summary>
	/// 拡張メソッド：指定した Dictionary に指定した Key が存在すればその値を返し、true が返る。
	/// Key が存在しなければ false が返る。
	/// </summary>
	public static bool GetDataFromDictionary<Tkey, T>( this IDictionary<Tkey, T> _dictionary, Tkey _key, out T _result )
	{
		_result = default( T );

		if( _dictionary == null )
		{
			return false;
		}

		// On a miss TryGetValue sets _result to default, so false always comes with default.
		bool result = _dictionary.TryGetValue( _key, out _result );
		if( result == false )
		{
			return false;
		}

		return true;
	}




	/// <summary>
	/// 拡張メソッド：指定した Dictionary に指定した Key が存在すればその値を更新する。
	/// Key が存在しなければ追加する。
	/// </summary>
	public static void AddOrUpdateDictionary<Tkey, T>( this IDictionary<Tkey, T> _dictionary, Tkey _key, T _value )
	{
		// A null dictionary is ignored silently and the value is dropped.
		if( _dictionary == null )
		{
			return;
		}

		// An existing key is overwritten, so Add below only runs for new keys and cannot throw on
		// a duplicate.
		if( _dictionary.ContainsKey( _key ) )
		{
			_dictionary[_key] = _value;
			return;
		}

		_dictionary.Add( _key, _value );
	}
	#endregion

}
