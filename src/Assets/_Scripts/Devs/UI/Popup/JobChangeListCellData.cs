using System;

/// <summary>
/// 仕事一覧の1行分のデータ
/// </summary>
public class JobChangeListCellData : CellData
{
	public int jobIconCount;		// 1行のアイコン数
	public int[] jobIds;			// 表示する仕事ID（空きは -1）
	public int usingJobId;			// 使用中の仕事ID
	public Action<int> onPressIcon;	// アイコンが押された（引数は仕事ID）
}
