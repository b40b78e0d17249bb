/*
 * Displays one row of the stage list. UpdateContent reads world, area, chapter and stage IDs at
 * indices 0 to 3, and the select and detail callbacks at 4 and 5, which is the layout
 * StageScrollCellController builds. The IDs go through setters that flag changes, and only then is
 * the stage fetched from DB and given, with the callbacks, to the stage view. Flags are cleared
 * after each call, so a recycled cell fed the same IDs keeps its old content and callbacks.
 */
using static GameData;
using System;
using UnityEngine;
using UnityEngine.UI;

// ステージリスト用のセル
public class StageScrollCell : DataScrollCell
{
	[SerializeField]
	private StageCellViewBase	m_stageCellViewBase;
	
	/// <summary>
	/// Lazily adopts the serialized base through the interface and runs Init once, returning null
	/// when no view is assigned.
	/// </summary>
	public IStageCellView	stageCellView
	{
		get
		{
			// 未初期化なら
			if( m_stageCellView == null && m_stageCellViewBase != null )
			{
				// Interfaceに変換
				m_stageCellView	= m_stageCellViewBase;
			}
			
			// 初期化済みでなければ
			if( m_stageCellView != null && ! m_stageCellView.isInited )
			{
				// 初期化する
				m_stageCellView.Init();
			}
			
			return m_stageCellView;
		}
	}

	private IStageCellView 	m_stageCellView;

	private	bool 	m_isChangedWorldId		= false;
	private	bool	m_isChangedAreaId		= false;
	private	bool	m_isChangedChapterId	= false;
	private	bool	m_isChangedStageId		= false;

	/// <summary>
	/// Starting at -1 makes the first real ID count as a change.
	/// </summary>
	private int 	m_worldId				= -1;
	public	int 		worldId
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
	
	private	int 		m_areaId				= -1;
	public	int 		areaId
	{
		get { return m_areaId; }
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
	public	int			chapterId
	{
		get {
			 return m_chapterId;
		}
		
		private set
		{
			if( m_chapterId != value )
			{
		        m_isChangedChapterId = true;
            }
			
			m_chapterId = value;
		}
	}

	private	int			m_stageId				= -1;
	public	int			stageId
	{
		get {
			return m_stageId;
		}
		
		private set
		{
			if( m_stageId != value )
			{
		    	m_isChangedStageId = true;
            }
			
			m_stageId = value;
		}
	}

	public	override void UpdateContent( params object[] _objects )
	{
		worldId		= NullCheckUtil.GetDataFromObjectArray< int >( _objects , 0 );
		areaId		= NullCheckUtil.GetDataFromObjectArray< int >( _objects , 1 );
		chapterId	= NullCheckUtil.GetDataFromObjectArray< int >( _objects , 2 );
		stageId		= NullCheckUtil.GetDataFromObjectArray< int >( _objects , 3 );
		
		if( m_isChangedWorldId || m_isChangedAreaId || m_isChangedChapterId || m_isChangedStageId )
		{
			// Callbacks are read only when an ID changed, so new callbacks arriving with unchanged
			// IDs are not picked up.
			var selectEvent		= NullCheckUtil.GetDataFromObjectArray< Action< int , int , int , int > >( _objects , 4 );
			var detailEvent		= NullCheckUtil.GetDataFromObjectArray< Action< int , int , int , int > >( _objects , 5 );
			OnChangeDifferentSubArea( selectEvent , detailEvent );
		}
		
		m_isChangedWorldId	= m_isChangedAreaId	= m_isChangedChapterId = m_isChangedStageId =	false; 
	}

	private	void		OnChangeDifferentSubArea( Action< int , int , int , int > _onSelect , Action< int , int , int , int > _onDetail )
	{
        if ( stageCellView == null )
        {
	        return;
        }
   
        var stageData = DB.GetStageData( worldId , areaId , chapterId , stageId );
		// An unknown stage leaves the view as it was.
		if( stageData == null )
		{
			return;
		}

        // Set before ChangeContent so presses on the refreshed view report through the new
        // callbacks.
        stageCellView.cb_onSelect = _onSelect;
        stageCellView.cb_onDetail = _onDetail;

        stageCellView.ChangeContent( stageData );
    }
}
