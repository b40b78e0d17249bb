/*
 * Chapter cell view that is filled from a sequence of stage data and reports select and detail
 * through three-int callbacks.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 章のセルの表示
/// </summary>
public interface IChapterCellView
{
	Action<int, int, int> cb_onSelect { get; set; }
	Action<int, int, int> cb_onDetail { get; set; }
	bool isInited { get; }
	void Init();
	void ChangeContent( IEnumerable<GameData.StageData> _chapterStages );
}
