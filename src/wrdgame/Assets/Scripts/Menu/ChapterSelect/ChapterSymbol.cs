/*
 * Marks one chapter on the chapter select map with a symbol object, the road segments leading to
 * it and an anchor for a walker. Taps arrive from StageSymbolTapReceiver, hooked up in Start, and
 * are passed on through cb_onPress. SetActive shows or hides the symbol and its roads together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// チャプター選択の選択対象
public class ChapterSymbol	: MonoBehaviour , IStageSelectSymbol
{
	// 現在が対象
	[SerializeField]
	private	GameObject					m_symbol;

	// これまでのRoad
	[SerializeField]
	private	List< GameObject >			m_beforeRoadObjects;
	
	// ウォーカーを表示する座標
	[SerializeField]
	private	Transform					m_walkerAnchor;

	// タップ受付のスクリプト
	[SerializeField]
	private	StageSymbolTapReceiver		m_tapReceiver;

	// 押したときの処理
	public	Action		cb_onPress { get; set; }
	// 演出付きで開放状態にしたときの処理
	public	Action		cb_onOpenedWithAnimation { get; set; }
  
	private void Start()
	{
		if( m_tapReceiver )
		{
			m_tapReceiver.cb_onPress = OnPress; 
		}
	}
	
	// このシンボル群の表示を変更する
	public	void	SetActive( bool _active )
	{
		if( m_beforeRoadObjects != null )
		{
			foreach( var roadObject in m_beforeRoadObjects )
			{
				if( ! roadObject )
				{
					continue;
				}
				
				roadObject.gameObject.SetActive( _active );
			}
		}
		
		if( m_symbol )
		{
			m_symbol.gameObject.SetActive( _active );
		}
	}
	
	// 表示を変更して演出を実行する
	public	void	SetActiveWithAnimation( bool _active )
	{
		// Visibility changes first; any effect comes from whoever handles
		// cb_onOpenedWithAnimation.
		SetActive( _active );
		
		NullCheckUtil.Execute_Action( cb_onOpenedWithAnimation );
	}
	
	// Walkerを表示する座標を取得する
	public	Vector3	GetWalkerAnchorWorldPosition()
	{
		// Without an anchor the walker position falls back to the world origin.
		if( !m_walkerAnchor )
		{
			return Vector3.zero;
		}
		
		return m_walkerAnchor.position;
	}
	
	// タップしたときの処理
	public	void	OnPress()
	{
		NullCheckUtil.Execute_Action( cb_onPress );
	}
}
