using System.Collections.Generic;

/// <summary>
/// DataScrollModel が使うセルの制御
/// </summary>
public interface IScrollCellController
{
	/// <summary>
	/// セルのデータをセットする
	/// </summary>
	void SetData( List<CellData> _cellDatas );

	/// <summary>
	/// セルを作る
	/// </summary>
	void InitCells();

	/// <summary>
	/// 先頭のインデックスに合わせてセルを更新する
	/// </summary>
	void UpdateCells( int _count );

	/// <summary>
	/// 上下の余白
	/// </summary>
	void SetPaddingVertical( float _paddingTop, float _paddingBottom );

	/// <summary>
	/// 左右の余白
	/// </summary>
	void SetPaddingHorizontal( float _paddingLeft, float _paddingRight );
}
