/*
 * Keeps resources loaded through ResourceManager under keys that the caller chooses. m_loadques
 * records each request made, m_pool holds the finished resources, and m_out_pool holds callbacks
 * waiting on a key. A finished load adds to m_pool and fires that key's waiting callbacks.
 * GetAsync registers a callback and fires it at once if the resource is already pooled, so a
 * caller gets the resource whether it asks before or after the load finishes.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourcePool< Tkey, TResource > where TResource : UnityEngine.Object
{
	private Dictionary< Tkey, TResource > m_pool = new Dictionary< Tkey, TResource >();
	private Dictionary< Tkey, System.Action< TResource > > m_out_pool = new Dictionary< Tkey, System.Action< TResource > >();
	private Dictionary< Tkey, ResourceManager.ResourceLoadQue< TResource > > m_loadques = new Dictionary< Tkey, ResourceManager.ResourceLoadQue< TResource > >();


	public void Load_Add( Tkey _key, string _path, string _name )
	{
		// A key that already has a request is skipped, so each key is requested at most once until
		// it is unloaded.
		if( m_loadques.ContainsKey( _key ) ){ return;}
		_Load( _key, _path, _name );
	}

		/// <summary>
		/// 読み込む
		/// </summary>
		public void Load( Tkey[] _keys, string[] _paths, string[] _names )
		{

			// Bulk loading runs only when no request exists yet. The names array drives the loop,
			// and paths and keys are looked up by the same index.
			if( m_loadques.Count > 0 ){ return;}
		
			if( _paths == null || _names == null ){ return; }
			int name_max_count = _names.Length;
			for( int i = 0; i < name_max_count; ++ i )
			{
				string path = _paths.GetDataFromList( i );
				string name = _names.GetDataFromList( i );
				Tkey key = _keys.GetDataFromList( i );
				
				_Load( key, path, name );
			}
		}

		/// <summary>
		/// 読み込む
		/// </summary>
		private void _Load( Tkey _key, string _path, string _name )
		{
			var key = _key;
			ResourceManager.ResourceLoadQue< TResource > que = new ResourceManager.ResourceLoadQue< TResource >();
			que.SetData( _path, _name, (_resource) => {
				
			// 読み込み終わったけど解放とかで解除されたリクエストキューだから何もする必要ない
			if( !m_loadques.ContainsValue( que ) )
			{
				return;
			}
				TResource resource = _resource;
				
				m_pool.Add( key, resource );
				CheckPoolAndExecOut( key );
			} );
			m_loadques.Add( _key, que );
			Singleton< ResourceManager>.Instance.Load< TResource >( que );
		}

		/// <summary>
		/// 解放
		/// </summary>
		public void UnLoad()
		{
			if( m_loadques.Count <= 0 ){ return; }
			
			m_pool.Clear();
			
			m_out_pool.Clear();
			foreach( var ele in m_loadques )
			{
				// Every request made is released, including requests that are still loading.
				Singleton< ResourceManager>.Instance.UnLoad( ele.Value.GetPath(), ele.Value.GetName() );
			}
			m_loadques.Clear();
		}

		/// <summary>
		/// 個別に解放
		/// </summary>
		public void UnLoad( Tkey _key )
		{
			if( m_out_pool.ContainsKey( _key ) )
			{
				m_out_pool[ _key ] = null;
				m_out_pool.Remove( _key );
				
			}
			if( m_pool.ContainsKey( _key ) )
			{
				m_pool[ _key ] = null;
				m_pool.Remove( _key );
			}
			
			if( m_loadques.ContainsKey( _key ) )
			{
				if( m_loadques[ _key ] != null )
				{
					Singleton< ResourceManager>.Instance.UnLoad( m_loadques[ _key ].GetPath(), m_loadques[ _key ].GetName() );
				}
				m_loadques[ _key ] = null;
				m_loadques.Remove( _key );
			}
		}

		/// <summary>
		/// 読み込みが全部完了しているか
		/// </summary>
		public bool IsLoaded()
		{
			// Compares counts only: with 3 requests made and 3 resources pooled the result is
			// true, and with nothing requested it is also true.
			return m_loadques.Count == m_pool.Count;
		}

		/// <summary>
		/// 読み込みが完了しているか (個別指定版）
		/// </summary>
		public bool IsLoaded( Tkey _key )
		{
			return m_pool.ContainsKey( _key );
		}

		/// <summary>
		/// 読み込みが走っているか(「全部」完了してません）
		/// </summary>
		public bool IsLoading()
		{
			return m_loadques.Count > 0 && !IsLoaded();
		}

		/// <summary>
		/// ロード情報の数
		/// </summary>
		public int GetLoadQueCount()
		{
			return m_loadques.Count;
		}

		/// <summary>
		/// リソースを取得
		/// ロード待ちの場合はnullをかえす、GetAsyncでロード完了と同時に取得が可能
		/// ロード外の場合はnullをかえす
		/// </summary>
		public bool Get( Tkey _key, out TResource _resource_out )
		{
			return m_pool.GetDataFromDictionary( _key, out _resource_out );
		}

		/// <summary>
		/// リソースを取得(非同期）
		/// ロード待ちの場合はロード完了後の呼び出し、ロード失敗かUnloadされた場合は2度と呼ばれなくなる
		/// </summary>
		public void GetAsync( Tkey _key, System.Action< TResource > _resource_out )
		{

			// コールバック登録ごよう
			if( !m_out_pool.ContainsKey( _key ) )
			{
				m_out_pool.Add( _key, null );
			}
			m_out_pool[ _key ] += _resource_out;
			
			CheckPoolAndExecOut( _key );
		}

		/// <summary>
		/// プールを確認して発火させる
		/// </summary>
		private void CheckPoolAndExecOut( Tkey _key )
		{
			if( m_pool.GetDataFromDictionary( _key ) != null )
			{
				ExecOut( _key);
			}
		}

		/// <summary>
		/// アクションを発火させて削除する
		/// </summary>
		private void ExecOut( Tkey _key )
		{
			if( !m_out_pool.ContainsKey( _key ) ){ return; }
			
			System.Action< TResource > action = m_out_pool[ _key ];

			// The entry is cleared before the callbacks are invoked, so a callback registered
			// during this call waits for the next firing instead of running now.
			m_out_pool[ _key ] = null;	// コールバック以降の登録はまた新しくするので削除する
			
			action.Execute_Action< TResource >( m_pool.GetDataFromDictionary( _key ) );
		}
};
