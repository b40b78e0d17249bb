/*
 * Displays one chapter entry of the chapter scroll list. UpdateContent takes a
 * ChapterScrollCellData and stores its three IDs through setters that flag any change. Only when a
 * flag is set does it load the chapter's stages from DB and push them, together with the data's
 * callbacks, into the attached chapter cell view. The flags are cleared after every call, so a
 * recycled cell fed the same IDs does no work.
 */
using static GameData;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 世界マップの大区間のエリアを表示するコンポーネント
public class ChapterScrollCell : DataScrollCell
{
	[SerializeField]
	private ChapterCellViewBase m_chapterCellViewBase;

	/// <summary>
	/// Lazily adopts the serialized view through its interface and calls Init once, so callers get
	/// an initialized view, or null when none is assigned.
	/// </summary>
	public IChapterCellView	chapterCellView
	{
		get
		{
			// 未初期化なら
			if (m_chapterCellView == null && m_chapterCellViewBase != null)
			{
				// Interfaceに変換
				m_chapterCellView = m_chapterCellViewBase;
			}

			// 初期化済みでなければ
			if (m_chapterCellView != null && !m_chapterCellView.isInited)
			{
				// 初期化する
				m_chapterCellView.Init();
			}

			return m_chapterCellView;
		}
	}

	private IChapterCellView	m_chapterCellView;
	
	private bool	m_isChangedWorldId		= false;
	private	bool	m_isChangedAreaId		= false;
	private	bool	m_isChangedChapterId	= false;

	/// <summary>
	/// Starting at -1 makes the first assignment of a real ID count as a change.
	/// </summary>
	private int 	m_worldId				= -1;
	public	int 	worldId
	{
		get{ return m_worldId; }
		private set
		{
			if( m_worldId != value )
			{
				m_isChangedWorldId = true;
            }
			
			m_worldId = value;
		}
	}
	
	private	int 	m_areaId				= -1;
	public	int 	areaId
	{
		get{ return m_areaId; }
		private set
		{
			if( m_areaId != value )
			{
				m_isChangedAreaId = true;
            }
			 
			m_areaId = value;
		}
	}

	private	int		m_chapterId				= -1;
	public	int		chapterId
	{
		get{ return m_chapterId; }
		private set
		{
			if( m_chapterId != value )
			{
				m_isChangedChapterId = true;
            }
			
			m_chapterId = value;
		}
	}

	private ChapterScrollCellData m_scrollCellData;

	public	override void	UpdateContent( params object[] _objects )
	{
		// scrollcell用のデータに変換し取得する.
		m_scrollCellData	= NullCheckUtil.GetDataFromObjectArray< ChapterScrollCellData >( _objects , 0 );
		if( m_scrollCellData == null )
		{
			// Missing data falls back to an empty instance, so the IDs become 0 and the callbacks
			// null.
			m_scrollCellData = new ChapterScrollCellData();
		}

		// Idをセットする.
		worldId		= m_scrollCellData.worldId;
		areaId		= m_scrollCellData.areaId;
		chapterId	= m_scrollCellData.chapterId;
		
		// いずれかのIdが変更された時
		if( m_isChangedWorldId || m_isChangedAreaId || m_isChangedChapterId )
		{
			// エリア情報が変更されたときの処理
			OnChangeDifferentChapter( m_scrollCellData );
		}
		
		// Reset whether or not a refresh ran, so the next call compares only against these IDs.
		m_isChangedWorldId	=  m_isChangedAreaId =  m_isChangedChapterId = false;
	}
	
	private void	OnChangeDifferentChapter( ChapterScrollCellData _cellData )
	{
        if ( chapterCellView == null )
        {
	        return;
        }
         
		// 選択したチャプターのステージ群.
		IEnumerable<StageData> chapterStages = DB.GetChapterStages( worldId, areaId, chapterId );
		// A chapter with no stages leaves the view showing whatever it held before, with its old
		// callbacks.
		if( NullCheckUtil.IsNullOrEmpty_Collection( chapterStages ) )
		{
			return;
		}
		 
        // cellViewに渡す
		chapterCellView.cb_onSelect = _cellData.onSelect;
		chapterCellView.cb_onDetail = _cellData.onDetail;
		// cellViewの表示を更新する.
		chapterCellView.ChangeContent( chapterStages );
	}
}
