/*
 * Shows text bubbles at world positions, reusing a pool of BattleSerif clones made from a hidden
 * template. Play takes a pooled item or clones a new one, places it, and stores the end callback
 * by pool index. OnEndSerif hides that item and runs the stored callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BattleSerifController : MonoBehaviour
{
	[SerializeField] Transform m_serif_parent;
	[SerializeField] BattleSerif m_original_serif;
	List<BattleSerif> m_serifs = new List<BattleSerif>();
	Dictionary<int,Action> m_serif_actions = new Dictionary<int, Action>();

	// Use this for initialization
	public IEnumerator Load()
	{
		if(m_original_serif) {
			m_original_serif.gameObject.SetActive(false);
		}
		yield return null;
	}

	public void Play( Vector3 _world_position,Action _on_end, string _serif )
	{
		if(!m_original_serif) {
			// Without a template, the callback still runs at once, so callers are not left
			// waiting.
			NullCheckUtil.Execute_Action( _on_end );
			return;
		}

		BattleSerif serif = null;
		// Reuses the first pooled item whose isFading is false; -1 means none was found.
		int index = m_serifs.FindIndex( (_item) => !_item.isFading );
		if(index<0) {
			// ないので新規作成
			serif = GameObject.Instantiate( m_original_serif, m_serif_parent );
			serif.gameObject.SetActive( true );
			m_serifs.Add( serif );
			index = m_serifs.Count - 1;
		} else {
			serif = m_serifs[index];
			serif.gameObject.SetActive( true );
		}
		Transform t = serif.transform;
		// Converts the world point into the parent's local space, falling back to the raw point
		// when there is no parent.
		Vector3 localVector = t.parent ? t.parent.InverseTransformPoint( _world_position ) : _world_position;
		localVector.z = 0.0f;
		t.localPosition = localVector;

		if(!m_serif_actions.ContainsKey( index )) {
			m_serif_actions.Add( index , null);
		}
		// Only one callback is kept per index, so reusing an index replaces the earlier one.
		m_serif_actions[index] = _on_end;
		serif.Play(()=>OnEndSerif(index), _serif);
	}

	void OnEndSerif(int _index)
	{
		// セリフを開放
		var serif = NullCheckUtil.GetDataFromList( m_serifs, _index);
		if(serif) {
			serif.gameObject.SetActive(false);
		}

		// アクション周り
		if(!m_serif_actions.ContainsKey( _index )) {
			return;
		}
		Action action = m_serif_actions[_index];
		// Cleared before invoking, so each stored callback runs at most once.
		m_serif_actions[_index] = null;
		NullCheckUtil.Execute_Action(action);
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
