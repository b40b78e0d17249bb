/*
 * Lets DataScrollModel swap in its own rule for picking the active cell index, one method per
 * scroll direction.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// DataScrollModel の表示中インデックスの求め方を差し替える
/// </summary>
public interface IScrollIndexer
{
	int GetActiveIndex_Vertical( Vector2 _scrollSize, Vector2 _scrollBaseSize, List<CellData> _cellDatas );

	int GetActiveIndex_Horizontal( Vector2 _scrollSize, Vector2 _scrollBaseSize, List<CellData> _cellDatas );
}
