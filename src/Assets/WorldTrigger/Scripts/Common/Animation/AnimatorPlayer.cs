/*
 * Plays Animator states and fires a callback when each reaches a normalized time or leaves its
 * state. Play starts the state and queues a PlayInfo, and Update, called each frame by the owner,
 * checks the queued entries and runs their callbacks. Two parallel lists hold the entries and
 * whether each was in its state at the last check, so every add and remove touches both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimatorPlayer
{
	public struct PlayInfo
    {
		public Animator				animator;
		public int				    layer;
		public string				state_name;
		public float				normalize_start;
		public Action				call_back;
		public float				normalize_call_point;
		public bool					use_any;
	}

	List<PlayInfo>					m_infos					= new List<PlayInfo>();	
	List<bool>						m_is_before_is_names	= new List<bool>();

	class CallBackInfo
	{
		string	 _state_name;
	}

	public void Play( PlayInfo _info )
	{
		if ( _info.animator == null ) { return; }

		if ( !_info.animator.isInitialized )
		{
			// Rebind readies an animator that has not initialized yet, so that Play can act on it.
			_info.animator.Rebind();
		}

		_info.animator.Play( _info.state_name , _info.layer , _info.normalize_start );

		// A callback with a zero call point fires at once and is not queued.
		if ( _info.call_back != null && _info.normalize_call_point == 0.0f )
		{
			NullCheckUtil.Execute_Action( _info.call_back );
			return;
        }

		m_infos.Add( _info );
		m_is_before_is_names.Add( false );
	}

	public void Update()
    {
        // Looping backward lets entries be removed without skipping the next one.
        for ( int i = m_infos.Count - 1 ; i >= 0 ; i-- )
        {
			if ( m_infos[ i ].animator == null )
            {
				m_infos.RemoveAt( i );
				m_is_before_is_names.RemoveAt( i );
				continue;
            }

			AnimatorStateInfo	info		= m_infos[ i ].animator.GetCurrentAnimatorStateInfo( m_infos[ i ].layer );
			bool                is_name     = info.IsName( m_infos[ i ].state_name );
			// An entry ends when its state was current at the last check but is not now, for
			// example when the animator moved on before the call point.
			bool				end			= m_is_before_is_names[ i ] && !is_name;
			m_is_before_is_names[ i ]		= is_name;

			if ( end )
            {
				//  コールバック呼び出し後削除
				ExecEnd( i );
				continue;
			}
			if ( is_name )
            {
				if ( info.normalizedTime < m_infos[ i ].normalize_call_point ) { continue; }
				//  コールバック呼び出し後削除
				ExecEnd( i );
				continue;
            }			
		}
    }

	void ExecEnd( int _index )
	{
		NullCheckUtil.Execute_Action( m_infos[ _index ].call_back );
		// Entries with use_any stay queued after the callback, so it can run again on later
		// updates.
		if ( m_infos[ _index ].use_any ) { return; }
		m_infos.RemoveAt( _index );
		m_is_before_is_names.RemoveAt( _index );
	}

	public void Remove( PlayInfo _info )
    {
		// IndexOf matches by struct equality over all fields, so callers must pass the same
		// PlayInfo value that was given to Play.
		int index = m_infos.IndexOf( _info );
		if ( index < 0 ) { return; }
		m_infos.RemoveAt( index );
		m_is_before_is_names.RemoveAt( index );
    }

	public void Clear()
    {
		m_infos.Clear();
		m_is_before_is_names.Clear();
    }
}
