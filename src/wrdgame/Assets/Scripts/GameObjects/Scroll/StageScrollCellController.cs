/*
 * Feeds stage cells: StageScrollCellData is flattened into an array whose order (four IDs, then
 * select, then detail) must match the indices StageScrollCell reads, and other cell data is
 * skipped.
 */
using UnityEngine;
using UnityEngine.UI;

// ステージ一覧スクロール用のコントローラー
public class StageScrollCellController : DataScrollController_Vertical
{
	// コンテンツ更新
	protected	override	void	UpdateCellContent( DataScrollCell _cell , CellData _cellData )
	{
		// 変換しておく
		var staggeCellData	= _cellData as StageScrollCellData;

		if( staggeCellData	== null )
		{
			return;	 
		}

        // Reordering these elements requires the same change in StageScrollCell.UpdateContent.
        _cell.UpdateContent( new object[]{ staggeCellData.worldId , staggeCellData.areaId , staggeCellData.chapterId , staggeCellData.stageId , staggeCellData.onSelect , staggeCellData.onDetail } );
	}
}
