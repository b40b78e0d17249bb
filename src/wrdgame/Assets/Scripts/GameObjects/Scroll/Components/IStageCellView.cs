/*
 * Stage cell view that is filled from one stage's data and reports select and detail through
 * four-int callbacks.
 */
using System;

/// <summary>
/// ステージのセルの表示
/// </summary>
public interface IStageCellView
{
	Action<int, int, int, int> cb_onSelect { get; set; }
	Action<int, int, int, int> cb_onDetail { get; set; }
	bool isInited { get; }
	void Init();
	void ChangeContent( GameData.StageData _data );
}
