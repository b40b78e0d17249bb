using System;

/// <summary>
/// Enum Util
/// </summary>
public static class EnumUtil
{
	/// <summary>
	/// enum の要素数
	/// </summary>
	public static int GetLength<T>() where T : struct
	{
		if( !typeof( T ).IsEnum )
		{
			return 0;
		}
		return Enum.GetValues( typeof( T ) ).Length;
	}

	/// <summary>
	/// enum の値一覧を取得する (T が enum でなければ false)
	/// </summary>
	public static bool TryGetValues<T>( out Array _values ) where T : struct
	{
		if( !typeof( T ).IsEnum )
		{
			_values = null;
			return false;
		}
		_values = Enum.GetValues( typeof( T ) );
		return true;
	}

	/// <summary>
	/// 文字列を enum に変換する (T が enum でない、または名前も数値も合わなければ false)
	/// </summary>
	public static bool TryParse<T>( string _str, out T _result ) where T : struct
	{
		_result = default( T );
		if( !typeof( T ).IsEnum || string.IsNullOrEmpty( _str ) )
		{
			return false;
		}

		object parsed;
		if( !Enum.TryParse( typeof( T ), _str, false, out parsed ) )
		{
			return false;
		}

		// 数値の文字列は定義済みの値だけ受け付ける
		if( !Enum.IsDefined( typeof( T ), parsed ) )
		{
			return false;
		}

		_result = (T)parsed;
		return true;
	}
}
