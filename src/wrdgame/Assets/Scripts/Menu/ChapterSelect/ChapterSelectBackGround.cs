/*
 * Maps each (area, chapter) pair to a ChapterSymbol taken from an inspector list, and builds that
 * map lazily the first time it is read. Select moves the walker transform to the anchor of the
 * chosen symbol, and SetActiveAll switches the symbols' GameObjects on or off. Presses on a symbol
 * are forwarded, with its own pair, to the onSelectChapter callback. The clip corners are stored
 * in local space and read back in world space.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ChapterSelectBackGround : MonoBehaviour
{
	[SerializeField]
	private	Camera		m_camera;
	
	[SerializeField]
	private	Transform	m_walkerObject = null;

	[SerializeField]
	private	Vector3		m_clipWorldLeftTop;

	[SerializeField]
	private	Vector3		m_clipWorldRightBottom;

	[Serializable]
	public	class	ChapterSelectActiveData
	{
		public int				 areaId;
		public int				 chapterId;
		public ChapterSymbol	activeObject;
	}

	[SerializeField]
	private	List< ChapterSelectActiveData >	m_chapterSymbol;

	/// <summary>
	/// Key is (areaId, chapterId). A value may be null when a list entry has no activeObject.
	/// </summary>
	private Dictionary< KeyValuePair< int , int > , ChapterSymbol >	m_chapterSelectObjectDic;

	private int m_dicCount = 0;
	/// <summary>
	/// A live view of the dictionary's keys, set once the dictionary has been built.
	/// </summary>
	private Dictionary< KeyValuePair< int , int > , ChapterSymbol >.KeyCollection	m_dicKeys;

	private Action< int , int > m_onSelectChapter;

	public	Camera	GetCamera()
	{
		return m_camera;
	}

	// チャプター選択用のエリア画像を取得する
	private Dictionary< KeyValuePair< int , int > , ChapterSymbol >	chapterSymbolObjects
	{
		// CreateAreaObjectDic sets the field before it reads this property again, so the second
		// read returns at once and does not rebuild.
		get{ if( m_chapterSelectObjectDic == null ){ CreateAreaObjectDic(); } return m_chapterSelectObjectDic; }
	}

	// エリア選択が選ばれたときの処理
	public	Action< int , int >	onSelectChapter
	{
		get{ return m_onSelectChapter; }
		set{ m_onSelectChapter = value; }
	}

	public	Vector3	clipWorldLeftTop
	{
		get {
			 // Converts through this transform, so the corner follows any move or scale of the
			 // object.
			 return transform.TransformPoint( m_clipWorldLeftTop );
		}
	}

	public	Vector3	clipWorldRightBottom
	{
		get {
			 return transform.TransformPoint( m_clipWorldRightBottom );
		}
	}

	
	public	void	Init()
	{
		// 全て選択可能状態にしておく
		// 現状はスクロール内でアクティブ状態は自動で調整されている
		// 弄ったら巻き込まれます
		SetActiveAll( true );
	}

	// エリア画像の中から指定Idのエリア画像を選択状態にする
	public	void	Select( int _areaId , int _chapterId )
	{
		if( chapterSymbolObjects == null )
		{
		  	return;		
		}
		
		// Reading chapterSymbolObjects above builds the map first. This count stays 0 when the
		// list is null or empty.
		if( m_dicCount	<= 0 )
		{
			return;
		}
		
		if( m_dicKeys == null )
		{
			return;
		}
		
		if( ! m_walkerObject )
		{
			return;
		}
		
		// A pair that is missing, or that maps to null, leaves the walker where it is.
		var symbol = NullCheckUtil.GetDataFromDictionary< KeyValuePair< int , int > , ChapterSymbol >( chapterSymbolObjects , new KeyValuePair< int , int >( _areaId , _chapterId ) );
		if( !symbol )
		{
			return;
		}
		
		Vector3 walkerPtr = symbol.GetWalkerAnchorWorldPosition();
		m_walkerObject.position	= walkerPtr;
	}
	
	// エリア画像の有効表示状態を変更する
	// 解放済みでも選択可能な状態にしないならfalseを設定しておく
	public	void	SetActiveAll( bool _active )
	{
		if( chapterSymbolObjects == null || m_dicKeys == null )
		{
			return;
		}

		foreach( var key in m_dicKeys )
		{
			if( chapterSymbolObjects[ key] == null )
			{
				continue;
			}
			
			// IsOpenedSymbol is false while no NetManager instance exists, so then even
			// SetActiveAll(true) hides every symbol.
			var isActive = _active && IsOpenedSymbol( key.Key , key.Value );
			// Calls SetActive only when the state actually changes.
			if( chapterSymbolObjects[ key ].gameObject.activeSelf != isActive )
			{
				chapterSymbolObjects[ key ].gameObject.SetActive( isActive );
			}
		}
	}

	public	Vector3	GetSymbolPosition( int _areaId , int _chapterId )
	{
		ChapterSymbol	symbol	= null;

		var exist = NullCheckUtil.GetDataFromDictionary< KeyValuePair< int , int > , ChapterSymbol >( chapterSymbolObjects , new KeyValuePair< int , int >( _areaId , _chapterId ) , out symbol );
		if( !exist || symbol == null )
		{
			// A missing pair gives the origin, which can't be told apart from a symbol placed
			// there.
			return Vector3.zero;
		}

		return symbol.transform.position;
	}

	// 選択可能な状態かどうかを取得する
	private	bool	IsOpenedSymbol( int _worldId , int _chapterId )
	{
		if( Singleton< NetManager >.Instance == null )
		{
			return false;
		}
	
		return true;
	}

	// 入力された要素の数分のバウンディングボックス部分のObject配列を作成する関数
	private	void	CreateAreaObjectDic()
	{
		m_dicCount	= 0;
		m_chapterSelectObjectDic	= new Dictionary< KeyValuePair< int , int > , ChapterSymbol >();
		 
		if( m_chapterSymbol == null )
		{
			return;
		}		
		
		var	dicElementCount = 0;
		foreach( var chapterData	in	m_chapterSymbol )
		{
			var key = new KeyValuePair< int , int >( chapterData.areaId , chapterData.chapterId );
			// For duplicate pairs, a later entry overwrites the earlier one and the count counts
			// distinct pairs only. With (1,2), (1,2), (1,3), the count is 2.
			if( ! m_chapterSelectObjectDic.ContainsKey( key ) )
			{
				m_chapterSelectObjectDic.Add( key , null );
				dicElementCount ++;
			}

			// The lambda below captures these per-entry copies, so each symbol reports its own
			// pair.
			var	chapterId	= chapterData.chapterId;
			var	areaId		= chapterData.areaId;
			
			m_chapterSelectObjectDic[ key ] = chapterData.activeObject;
			if( m_chapterSelectObjectDic[ key ] != null )
			{
				// Assignment replaces any handler already on the symbol rather than adding to it.
				m_chapterSelectObjectDic[ key ].cb_onPress = ()=>{ OnPressChapter( areaId , chapterId ); };
			}
		}
		
		m_dicCount	= dicElementCount;
		m_dicKeys	= chapterSymbolObjects.Keys;
	}

	// チャプターボタンを押したときの処理
	private	void	OnPressChapter( int _areaId , int _chapterId  )
	{
		NullCheckUtil.Execute_Action( onSelectChapter , _areaId , _chapterId );
	}
}
