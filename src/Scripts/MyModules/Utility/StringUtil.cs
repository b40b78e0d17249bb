/*
 * Wraps string.IsNullOrWhiteSpace as an extension, and joins any sequence into one bracketed,
 * comma-separated string, giving the text null for a null sequence.
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// String Util
/// </summary>
public static class StringUtil
{
	/// <summary>
	/// null、空文字、空白だけの文字列なら true
	/// </summary>
	public static bool IsNullOrEmptyOrWhiteSpace( this string _str )
	{
		return string.IsNullOrWhiteSpace( _str );
	}

	/// <summary>
	/// コレクションの中身を "[a, b, c]" の形の文字列にする
	/// </summary>
	public static string CollectionsToString<T>( IEnumerable<T> _collection )
	{
		if( _collection == null )
		{
			return "null";
		}

		StringBuilder builder = new StringBuilder();
		builder.Append( "[" );
		bool isFirst = true;
		foreach( T item in _collection )
		{
			if( !isFirst )
			{
				builder.Append( ", " );
			}
			// A null item prints as null instead of throwing; e.g. {1, null, 3} gives [1, null,
			// 3], and an empty sequence gives [].
			builder.Append( item == null ? "null" : item.ToString() );
			isFirst = false;
		}
		builder.Append( "]" );
		return builder.ToString();
	}
}
