/*
 * Runs the scout decision screen. Load instantiates the scout-chance prompt and the cancel view as
 * children, wires their callbacks and passes in the current enemy name, and the caller yields on
 * Load until both are ready. Choosing yes reports true through onScoutSelect and ends the screen
 * with onEndViewWithScoutSelect(true). Choosing no reports false, swaps the prompt for the cancel
 * view and ends with false once that view finishes. Dispose destroys both views and unloads their
 * assets.
 */
using UnityEngine;
using System.Collections;

public class BattleScoutUI : MonoBehaviour
{
	public System.Action<bool>	onScoutSelect;
	public System.Action<bool>	onEndViewWithScoutSelect;

	Canvas				m_canvas;

    BattleScoutChanceUI m_scout_chance_ui;
    ResourceManager.ResourceLoadQue<BattleScoutChanceUI> m_scout_chance_load;
    
	ScoutCancelView		m_scout_cancel_view;
	ResourceManager.ResourceLoadQue<ScoutCancelView>	m_scout_cancel_load;
	string				m_enemy_name = "ぐでたま";

	/// <summary>
	/// Fetches the Canvas on this object on first use and caches it.
	/// </summary>
	Canvas m_main_canvas { get { if( m_canvas==null ){ m_canvas = GetComponent<Canvas>();} return m_canvas; } }

	public void SetCamera( Camera _camera )
	{
		if( m_main_canvas != null ) {
			m_main_canvas.worldCamera = _camera;
			m_main_canvas.renderMode = RenderMode.ScreenSpaceCamera;
		}
	}

    public IEnumerator Load()
    {
		bool is_loaded_scount_chance = false;
        m_scout_chance_load = LoadWrapUtil.LoadAndInstantiate<BattleScoutChanceUI>("Prefabs", "ScoutChance", this.transform, (BattleScoutChanceUI _asset) =>
        {
            if (_asset == null)
            {
                return;
            }

            m_scout_chance_ui = _asset;
            // += through the onSelect property reads the current press callback, combines it and
            // writes it back. A prompt without a select view therefore drops the subscription.
            m_scout_chance_ui.onSelect += this.OnSelectScout;
			m_scout_chance_ui.SetEnemyName( m_enemy_name );
			is_loaded_scount_chance = true;
        });

		bool is_loaded_scout_cancel = false;
		m_scout_cancel_load = LoadWrapUtil.LoadAndInstantiate<ScoutCancelView>("Prefabs", "ScoutChance_No", this.transform, (ScoutCancelView _asset) =>
		{
			if( _asset == null ){ return; }
			m_scout_cancel_view = _asset;
			m_scout_cancel_view.onEnd += this.OnContinueCancel;
			m_scout_cancel_view.SetEnemyName( m_enemy_name );
			is_loaded_scout_cancel = true;
		} );

		// Both loads were started above, so waiting on them in turn still ends once both callbacks
		// have run, whatever their order.
		while( !is_loaded_scount_chance ) {
			yield return null;
		}
		while(!is_loaded_scout_cancel ) {
			yield return null;
		}
	}

	public void SetEnemyName( string _enemyName )
	{
		// The name is stored so views that finish loading later receive it; null becomes empty.
		m_enemy_name = _enemyName == null ? string.Empty : _enemyName;
		if(m_scout_chance_ui) {
			m_scout_chance_ui.SetEnemyName(m_enemy_name);
		}
		if( m_scout_cancel_view ) {
			m_scout_cancel_view.SetEnemyName( m_enemy_name );
		}
	}

	public void ResetView()
	{
		if( m_scout_cancel_view ){
			m_scout_cancel_view.gameObject.SetActive( false );
		}
        if(m_scout_chance_ui) {
            m_scout_chance_ui.gameObject.SetActive(false);
        }
	}

    /// <summary>
    /// Each instance is destroyed before its asset is unloaded by the path and name held in its
    /// load queue. The coroutine completes on its first step.
    /// </summary>
    public IEnumerator Dispose()
    {
        if (m_scout_chance_ui)
        {
            GameObject.Destroy(m_scout_chance_ui.gameObject);
            m_scout_chance_ui = null;
            Singleton<ResourceManager>.Instance.UnLoad(m_scout_chance_load.GetPath(),m_scout_chance_load.GetName());
        }

		if( m_scout_cancel_view ) {
			GameObject.Destroy( m_scout_cancel_view.gameObject );
			m_scout_cancel_view = null;
			Singleton<ResourceManager>.Instance.UnLoad(m_scout_cancel_load.GetPath(),m_scout_cancel_load.GetName());
		}

        yield break;
    }

	void OnSelectScout(bool _is_select)
	{
		NullCheckUtil.Execute_Action(onScoutSelect, _is_select);
		if(_is_select) {
			NullCheckUtil.Execute_Action(onEndViewWithScoutSelect, true);
		} else {
			CloseScoutChance();
			OpenScoutCancel();
		}
	}

	public void OpenScoutChance()
	{
		if(!m_scout_chance_ui) {
			return;
		}
		m_scout_chance_ui.gameObject.SetActive( true );
		m_scout_chance_ui.Ready();
    }

	public void CloseScoutChance()
	{
		if(!m_scout_chance_ui) {
			return;
		}
        m_scout_chance_ui.gameObject.SetActive( false );
	}

	void OpenScoutCancel()
	{
		m_scout_cancel_view.gameObject.SetActive( true );
		m_scout_cancel_view.Open();
	}
	void CloseScoutCancel()
	{
		m_scout_cancel_view.gameObject.SetActive( false );
	}

	void OnContinueCancel()
	{
		NullCheckUtil.Execute_Action(onEndViewWithScoutSelect, false);
	}
}
