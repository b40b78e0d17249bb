/*
 * Carries the IDs and the select and detail callbacks that ChapterScrollCell hands to its chapter
 * view.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChapterScrollCellData : CellData
{
	public int	worldId;
	public int	areaId;
	public int  chapterId;

	public System.Action< int , int , int > onSelect;
	public System.Action< int , int , int > onDetail; 
}
