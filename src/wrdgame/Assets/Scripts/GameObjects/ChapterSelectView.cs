/*
 * Builds the chapter list for one world and area and relays user actions out of it.
 * SetWorldAndAreaId turns each chapter that DB reports as shown into a ChapterScrollCellData. Each
 * cell's onSelect and onDetail point back at this view, and the list goes to the DataScroll before
 * a vertical scroll position is restored. Cell presses come back here and are forwarded through
 * cb_onSelectChapter or cb_onDetailChapter, while scroll movement is reported as its y value
 * through cb_onChangeChapterScrollNormalize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// チャプター選択メニュー
public class ChapterSelectView : MonoBehaviour
{
	public System.Action< int , int , int > cb_onSelectChapter 	{ get; set; }
	public System.Action< int , int , int > cb_onDetailChapter 	{ get; set; }

    public System.Action<float> cb_onChangeChapterScrollNormalize { get; set; }

    [SerializeField]
	private	DataScroll	m_dataScroll;

	private void Awake()
	{
		if( m_dataScroll != null )
		{
			// Only the y component is forwarded, the same axis SetWorldAndAreaId restores, so a
			// stored value can be passed back as _scrollNormalize.
			m_dataScroll.onValueChanged.AddListener
			(
			    (Vector2 _vec2)=>
			    {
                    NullCheckUtil.Execute_Action(cb_onChangeChapterScrollNormalize, _vec2.y);
				} 
			);
		}
	}

	// 初期表示情報のセット
	public	void	SetWorldAndAreaId( int _worldId , int _areaId , float _scrollNormalize )
	{
        var cellDatas = new List<CellData>();

        var chaptersData = DB.GetChaptersFirstStage( _worldId , _areaId );

        // Chapters rejected by IsShowedChapter get no cell at all, so the list can be shorter than
        // chaptersData or empty.
        var chaptersShowedData = chaptersData.Where( _item => DB.IsShowedChapter( _worldId , _areaId , _item.chapterId ) );

        foreach (var stageData in chaptersShowedData)
        {
            var scellData = new ChapterScrollCellData();
            // Every chapter cell uses a fixed height of 150.
            scellData.height    = 150;
            scellData.onDetail = OnDetailChapter;
            scellData.onSelect = OnSelectChapter;

            scellData.worldId          = _worldId;
            scellData.areaId           = _areaId;
            scellData.chapterId        = stageData.chapterId;
            
            cellDatas.Add(scellData);
        }

        if (m_dataScroll != null)
        {
            m_dataScroll.Init(cellDatas);
            // Set after Init so the position applies to the new content; x is always 0.
            m_dataScroll.normalizedPosition = new Vector2(0f , _scrollNormalize);
        }
	}
	
	private	void	OnSelectChapter( int _worldId , int _areaId , int _chapterId )
	{
		Debug.Log( "チャプター詳細" );
		// ステージ選択に遷移する
		NullCheckUtil.Execute_Action( cb_onSelectChapter , _worldId , _areaId , _chapterId );
	}
	
	private	void	OnDetailChapter( int _worldId , int _areaId , int _chapterId )
	{
		Debug.Log( "チャプター選択" );
		NullCheckUtil.Execute_Action( cb_onDetailChapter , _worldId , _areaId , _chapterId );
	}
}
