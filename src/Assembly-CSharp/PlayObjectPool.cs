/*
 * Pools effect-style play objects: each string key is loaded as a resource once, and its game
 * object becomes a hidden original that play copies are cloned from. AddLoadAsync starts a load,
 * and the load callback creates the original and raises the load events. PlayObject reuses a
 * stopped copy of the same key, or clones the original, and files it under an int play index in
 * the playing dictionary. StopObject moves a copy from that dictionary back to the pool list.
 * Unload destroys everything in the playing, pooled and original collections, then releases the
 * resource pool.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// プレイオブジェクトプール.
/// </summary>
public class PlayObjectPool {
	/// <summary>
	/// スキルエフェクト再生時処理.
	/// </summary>
	public System.Action<int>	onStartSkill;

	/// <summary>
	/// スキルエフェクト再生終了.
	/// </summary>
	public System.Action<int>	onEnd;

	/// <summary>
	/// 個数分の読み込みが完了した.
	/// </summary>
	public System.Action		onLoaded;

	/// <summary>
	/// 一件の読み込みが完了した.
	/// </summary>
	public System.Action<string>		onOnceLoaded;

	/// <summary>
	/// 一件のオリジナルが生成された.
	/// </summary>
	public System.Action<string>		onOnceCreated;

	/// <summary>
	/// Invoked with the key and component of each newly cloned copy in CreatePlayObject; copies
	/// reused from the pool do not trigger it.
	/// </summary>
	public System.Action<string, IPlayObject>	createPlayObjectAfterProcess;

	// ------------------
	// Field
	// ------------------
	private int		m_index;

	/// <summary>
	/// Read at each Instantiate call, so changing it affects only originals and clones created
	/// afterwards.
	/// </summary>
	private Transform	m_parentTransform;

	/// <summary>
	/// Each value keeps the resource key beside the object, so StopObject can return the copy to
	/// the pool under the right key.
	/// </summary>
	private readonly Dictionary<int, KeyValuePair<string, IPlayObject>>	m_skillEffDictionary
		= new Dictionary<int, KeyValuePair<string, IPlayObject>>();

	/// <summary>
	/// A list rather than a dictionary, so several stopped copies of one key can wait here at once.
	/// </summary>
	private readonly List<KeyValuePair<string, IPlayObject>>	m_objectPool
		= new List<KeyValuePair<string, IPlayObject>>();

	private readonly ResourcePool<string, GameObject>	m_resourcePool
		= new ResourcePool<string, GameObject>();

	/// <summary>
	/// Holds at most one inactive template per key, and only for resources that carried an
	/// IPlayObject component.
	/// </summary>
	private readonly Dictionary<string, IPlayObject>	m_originalPool
		= new Dictionary<string, IPlayObject>();

	// ------------------
	// Public Method
	// ------------------

	/// <summary>
	/// オリジナルインスタンス取得.
	/// </summary>
	public IPlayObject GetOriginal( string _key ) {
		IPlayObject	original	= null;
		m_originalPool.TryGetValue( _key, out original );
		return original;
	}

	/// <summary>
	/// 再生中のオブジェクト取得.
	/// </summary>
	/// <param name="_index">再生のindex</param>
	/// <returns>プレイオブジェクトインターフェース</returns>
	public IPlayObject GetPlayingObject( int _index ) {
		// An unknown or already stopped index yields null rather than throwing.
		if ( !m_skillEffDictionary.ContainsKey( _index ) ) {
			return null;
		}

		return m_skillEffDictionary[_index].Value;
	}

	/// <summary>
	/// 親の設定.
	/// </summary>
	public void SetParent( Transform _transform ) {
		m_parentTransform = _transform;
	}

	/// <summary>
	/// 親の取得.
	/// </summary>
	public Transform GetParent() {
		return m_parentTransform;
	}

	/// <summary>
	/// 非同期読み込みの登録.
	/// </summary>
	/// <param name="_key">キー</param>
	/// <param name="_path">パス</param>
	/// <param name="_name">名前</param>
	public void AddLoadAsync( string _key, string _path, string _name ) {
		m_resourcePool.Load_Add( _key, _path, _name );
		// The callback captures this key, so the loaded resource is matched to the right original.
		m_resourcePool.GetAsync( _key, GetActionLoadedOnceEff( _key ) );
	}

	public void Unload() {
		// Playing copies, then pooled copies, then originals are destroyed; null entries are
		// skipped, and each collection is cleared afterwards.
		foreach ( KeyValuePair<int, KeyValuePair<string, IPlayObject>> pair in m_skillEffDictionary ) {
			if (pair.Value.Value == null) {
			continue;
			}
			if (pair.Value.Value.GetGameObject() != null) {
				GameObject.Destroy(pair.Value.Value.GetGameObject());
			}
		}
		m_skillEffDictionary.Clear();
		foreach ( KeyValuePair<string, IPlayObject> pair in m_objectPool )
		{
			if (pair.Value == null) {
				continue;
			}
			if(pair.Value.GetGameObject()!= null) {
				GameObject.Destroy(pair.Value.GetGameObject());
			}
		}
		m_objectPool.Clear();
		foreach ( KeyValuePair<string, IPlayObject> pair in m_originalPool )
		{
			if (pair.Value == null) {
				continue;
			}
			if(pair.Value.GetGameObject()!= null) {
				GameObject.Destroy(pair.Value.GetGameObject());
			}
		}
		m_originalPool.Clear();
		// The resources are released only after every instance made from them is destroyed.
		m_resourcePool.UnLoad();
	}

	/// <summary>
	/// 再生.
	/// </summary>
	/// <param name="_key">キャッシュ時に使用したキー</param>
	/// <param name="_index">管理用のインデックス/指定しない場合は連番で指定施療APIで制御する</param>
	/// <returns>情報管理用のインデックス</returns>
	public int PlayObject( string _key, int _index = -1, float _addZ = 0.0f ) {
		// A blank key returns -1, the same value as a failed creation.
		if ( StringUtil.IsNullOrEmptyOrWhiteSpace( _key ) ) {
			return -1;
		}

		if ( _index < 0 ) {
			// A negative index is replaced by the running counter. Example: after PlayObject(key,
			// 5), m_index is 6, so the next call without an index plays under 6.
			return PlayObject( _key, m_index, _addZ );
		}

		/** 管理用のkey. */
		int		play_key	= _index;
		// The counter advances before creation is tried, so it moves on even when this call
		// returns -1.
		m_index = _index + 1;	// 示したインデックスに連番をが割り当てられる.

		/** 新インスタンス生成. */
		KeyValuePair<string, IPlayObject> usingObject = GetOrCreate( _key );
		// Null here means no original exists for the key yet, either because it has not loaded or
		// because it had no IPlayObject.
		if ( usingObject.Value == null ) {
			return -1;
		}

		/** 管理リストへ追加. */
		StopObject( play_key );
		// The StopObject call above has already sent any copy at this index back to the pool. It
		// runs after GetOrCreate, so that copy is not the one reused here.
		if ( !m_skillEffDictionary.ContainsKey( play_key ) ) {
			m_skillEffDictionary.Add( play_key, new KeyValuePair<string, IPlayObject>() );
		}
		m_skillEffDictionary[play_key] = usingObject;

		/** 末尾の子に設定. */
		m_skillEffDictionary[play_key].Value.GetGameObject().transform.SetAsLastSibling();

		/** 終了時に呼ばれるイベント設定. */
		usingObject.Value.onEndPlayObject = GetActionEnd( play_key );

		/** 拡縮の初期化. */
		usingObject.Value.GetGameObject().transform.localScale = new Vector3( 1, 1, 0.05f);
		// The position is reset to the parent origin plus _addZ, so a reused copy drops any shift
		// made earlier by AddZ.
		usingObject.Value.GetGameObject().transform.localPosition = new Vector3( 0, 0, _addZ);

		/** 再生. */
		usingObject.Value.Play();

		/** 再生時に呼ばれる処理. */
		NullCheckUtil.Execute_Action( onStartSkill, play_key );

		return play_key;
	}

	/// <summary>
	/// Adds to the current z, so calls accumulate; unknown indexes are ignored.
	/// </summary>
	public void AddZ( int _index, float _addZ ) {
		if ( !m_skillEffDictionary.ContainsKey( _index ) ) {
			return;
		}

		KeyValuePair<string, IPlayObject> usingObject = m_skillEffDictionary.GetDataFromDictionary( _index );
		if ( usingObject.Value == null ) {
			return;
		}
		Vector3 loc = usingObject.Value.GetGameObject().transform.localPosition;
		loc.z += _addZ;
		usingObject.Value.GetGameObject().transform.localPosition = loc;
	}

	/// <summary>
	/// インデックスのイテレータ.
	/// </summary>
	public IEnumerable<int> GetIndexes() {
		// This is the live key collection, so stopping objects while iterating it throws; StopAll
		// copies the keys first for that reason.
		return m_skillEffDictionary.Keys;
	}

	/// <summary>
	/// オブジェクトの停止.
	/// </summary>
	/// <param name="_index">停止オブジェクトのindex</param>
	public void StopObject( int _index ) {
		/** 停止を呼ぶ. */
		if ( !m_skillEffDictionary.ContainsKey( _index ) ) {
			return;
		}
		KeyValuePair<string, IPlayObject> usingObject = m_skillEffDictionary[_index];
		// The end callback bound to this index is removed before Stop, so the pooled copy keeps no
		// link to the index it is leaving.
		usingObject.Value.onEndPlayObject = null;
		usingObject.Value.Stop();

		/** 停止オブジェクトを削除. */
		m_skillEffDictionary.Remove( _index );

		/** プールに戻す. */
		m_objectPool.Add( usingObject );
	}

	/// <summary>
	/// オブジェクトを停止する.
	/// </summary>
	public void StopAll() {
		List<int>		indexes	= new List<int>();
		indexes.AddRange( m_skillEffDictionary.Keys );
		foreach( int index in indexes ) {
			StopObject( index );
		}
	}

	/// <summary>
	/// 再生終了/管理外からの判定.
	/// </summary>
	/// <param name="_index">判定するオブジェクトのインデックス</param>
	/// <returns>終了フラグ</returns>
	public bool IsEnded( int _index ) {
		// An index that was never played or is already stopped counts as ended.
		if ( !m_skillEffDictionary.ContainsKey( _index ) ) {
			return true;
		}

		return !m_skillEffDictionary[_index].Value.IsPlaying();
	}

	/// <summary>
	/// 再生終了/管理外からの判定.
	/// </summary>
	/// <returns>終了フラグ</returns>
	public bool IsAllEnded() {
		if ( m_skillEffDictionary.IsNullOrEmpty_Collection() ) {
			return true;
		}

		// Ended means no object in the playing dictionary reports IsPlaying.
		return !m_skillEffDictionary.Any( _item => _item.Value.Value.IsPlaying() );
	}

	// ------------------
	// Private Method
	// ------------------
	private System.Action<GameObject> GetActionLoadedOnceEff( string _key ) {
		string		key		= _key;
		// The key is captured by the lambda and passed to the handler along with the loaded
		// resource.
		return _resource => OnLoadedOnceEffResource( key, _resource );
	}

	private void OnLoadedOnceEffResource( string _key, GameObject _resource ) {
		/** ゲームオブジェクトを生成. */
		if ( !m_originalPool.ContainsKey( _key ) ) {
			// Only the first load of a key creates an original. onOnceCreated fires even when
			// CreateOriginal discarded the resource, while onOnceLoaded fires on every load.
			CreateOriginal( _key, _resource );
			NullCheckUtil.Execute_Action( onOnceCreated, _key );
		}

		/** 読み込み完了した. */
		NullCheckUtil.Execute_Action( onOnceLoaded, _key );

		/** 全て読み込みしたか. */
		if ( m_resourcePool.IsLoaded() ) {
			// Runs after each single load that finds the resource pool reporting IsLoaded.
			NullCheckUtil.Execute_Action( onLoaded );
		}
	}

	/// <summary>
	/// 新規オリジナル作成.
	/// </summary>
	/// <param name="_key">キー</param>
	/// <param name="_resource">リソース</param>
	private void CreateOriginal( string _key, GameObject _resource ) {
		// The original is instantiated under the current parent.
		GameObject		instance	= GameObject.Instantiate<GameObject>( _resource, m_parentTransform );
		IPlayObject		playObject	= instance.GetComponent<IPlayObject>();
		if ( playObject == null ) {
			// A resource without IPlayObject is destroyed and no original is stored, so PlayObject
			// for that key keeps returning -1.
			GameObject.Destroy( instance );
			return;
		}
		// The original stays inactive and serves only as a template.
		playObject.GetGameObject().SetActive( false );

		/** プールへ追加. */
		m_originalPool.Add( _key, playObject );
	}

	/// <summary>
	/// 作る.
	/// </summary>
	/// <param name="_key">キー</param>
	private KeyValuePair<string, IPlayObject> GetOrCreate( string _key ) {
		/** プールから取得. */
		int		poolIndex	= m_objectPool.FindLastIndex( _item => _item.Key == _key );
		// FindLastIndex takes the copy of this key that was most recently returned to the pool.
		if ( poolIndex >= 0 ) {
			KeyValuePair<string, IPlayObject>	returnPool	= m_objectPool[poolIndex];
			m_objectPool.RemoveAt( poolIndex );
			return returnPool;
		}

		/** プールになければ作る. */
		KeyValuePair<string, IPlayObject>	usingObject	= new KeyValuePair<string, IPlayObject>( _key, CreatePlayObject( _key ) );
		return usingObject;
	}

	/// <summary>
	/// プレイオブジェクトを作る.
	/// </summary>
	/// <param name="_key">キー</param>
	/// <returns>プレイオブジェクト</returns>
	private IPlayObject CreatePlayObject( string _key ) {
		/** 基となるインスタンスがあるか. */
		IPlayObject		originalPlayObject	= m_originalPool.GetDataFromDictionary( _key );
		// The second test relies on Unity's overloaded bool check, which also rejects a destroyed
		// original.
		if ( originalPlayObject == null || !originalPlayObject.GetGameObject() ) {
			return null;
		}
		GameObject	original	= originalPlayObject.GetGameObject();
		GameObject	instance	= GameObject.Instantiate<GameObject>( original, m_parentTransform );
		if ( m_parentTransform != null ) {
			// The clone and all of its children take the parent's layer.
			instance.SetLayerRecursively( m_parentTransform.gameObject.layer );
		}
		IPlayObject	playObject	= instance.GetComponent<IPlayObject>();
		createPlayObjectAfterProcess.Execute_Action( _key, playObject );
		// Fetches the component again from the same instance and returns it.
		return instance.GetComponent<IPlayObject>();
	}

	/// <summary>
	/// オブジェクト再生終了アクション取得.
	/// </summary>
	/// <param name="_key">キー</param>
	private System.Action GetActionEnd( int _key ) {
		int		key		= _key;
		// The play index is captured, so the object's end event reports which index finished.
		return () => OnEnd( key );
	}

	/// <summary>
	/// オブジェクト再生終了.
	/// </summary>
	/// <param name="_key">キー</param>
	private void OnEnd( int _key ) {
		// Forwards the ended index to the public onEnd listener.
		NullCheckUtil.Execute_Action( onEnd, _key );
	}
}
