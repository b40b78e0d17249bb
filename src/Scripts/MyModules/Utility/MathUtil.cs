/// <summary>
/// Math Util
/// </summary>
public static class MathUtil
{
	/// <summary>
	/// _value を [_fromMin, _fromMax] から [_toMin, _toMax] へ線形に写す (範囲外もそのまま伸ばす)
	/// 元の範囲の幅が 0 なら _toMin
	/// </summary>
	public static float Map( float _value, float _fromMin, float _fromMax, float _toMin, float _toMax )
	{
		if( _fromMax == _fromMin )
		{
			return _toMin;
		}
		return _toMin + ( _toMax - _toMin ) * Normalize( _value, _fromMin, _fromMax );
	}

	/// <summary>
	/// _value を [_min, _max] 上の 0～1 の値にする (_min == _max なら NaN)
	/// </summary>
	public static float Normalize( float _value, float _min, float _max )
	{
		return ( _value - _min ) / ( _max - _min );
	}

	/// <summary>
	/// 0～1 の値 _normalize を [_min, _max] 上の値に戻す
	/// </summary>
	public static float Standardization( float _normalize, float _min, float _max )
	{
		return _min + ( _max - _min ) * _normalize;
	}
}
