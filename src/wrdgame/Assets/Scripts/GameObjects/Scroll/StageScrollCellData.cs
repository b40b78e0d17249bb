/*
 * Holds one stage row's IDs and press callbacks, which StageScrollCellController unpacks into
 * StageScrollCell.
 */
using System;

// ステージ一覧用セルのデータ
public class StageScrollCellData : CellData
{
	// ステージのId
	public	int		worldId;
	public	int		areaId;
	public	int 	chapterId;
	public	int		stageId;
	
	// 押したときの動作(選択)
	public	Action< int , int , int , int >		onSelect;
	// 押したときの動作(詳細表示)
	public	Action< int , int , int , int >		onDetail;
}
