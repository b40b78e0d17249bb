/*
 * Feeds chapter cells: data that is a ChapterScrollCellData is passed as the single array element
 * ChapterScrollCell reads at index 0; any other data leaves the cell untouched.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChapterScrollCellController : DataScrollController_Vertical
{
	// コンテンツ更新
	protected	override	void	UpdateCellContent( DataScrollCell _cell , CellData _cellData )
	{
		// 変換しておく
		var chapterScrollCellData	= _cellData as ChapterScrollCellData;

		if( chapterScrollCellData	== null )
		{
			return;	 
		}

        _cell.UpdateContent(new object[] { chapterScrollCellData });
	}
}
