/*
 * Declares a chapter-area cell view: the callbacks it raises for select, detail, previous and
 * next, plus its setup and content change.
 */
using System;

/// <summary>
/// エリアのセルの表示
/// </summary>
public interface IAreaCellView
{
	Action<int, int, int> cb_onSelectChapter { get; set; }
	Action<int, int, int> cb_onDetailChapter { get; set; }
	Action cb_onPrev { get; set; }
	Action cb_onNext { get; set; }
	bool isInitialized { get; }
	void Initialize();
	void ChangeContent( AreaScrollCellData _scrollCellData );
}
