/*
 * Singleton that keeps one SceneBase instance per eScene, creates each one from a prefab on
 * demand, and switches the visible scene behind a blinder. ChangeScene queues a load when the
 * target is missing or still at Loaded or earlier, then starts _ChangeScene. That coroutine fades
 * out and hides the current scene, waits until the target leaves m_load_que, runs the target's
 * init coroutines and fade-in hooks, and only then updates the previous, current and next fields.
 * Update drains m_load_que through _loadScene, which creates the instance if needed, runs Load and
 * queued callbacks, and only then removes the scene from the queue. Init must be called first,
 * because Update does nothing until m_isInited is set.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class SceneManager : Singleton<SceneManager>
{
	
	//	シーンの種類一覧
	public enum eScene
	{	
		
		/// <summary>
		/// CreateScene loads the prefab named by ToString of the member, and Init parses GameObject
		/// names back into this enum, so member names must match the prefab names.
		/// </summary>
		None	= 0	,
		Announce		,	// お知らせ
		Title			,	// タイトル
		Opening			,	// オープニング
		Home			,	// ホーム
		MainGame		,	// メイン
		Battle			,	// バトル
		Gacha			,	// がちゃ
		Item            ,   // 道具
		StageSelect		,	// ステージセレクト
		Map				,	// マップ
		Party			,	// パーティ＆育成
		Book			,	// 図鑑
		Shop			,	// ショップ
		Settings		,	// 設定

		EventBoss		,	//イベントボス
		//==================================================

	}

	/// <summary>
	/// Pairs a scene with a callback that ExecuteSceneLoadedAction runs once after that scene's
	/// Load completes and then discards.
	/// </summary>
	public class LoadedSceneAction
	{
		public	eScene					m_scene;
		public	Action<eScene>	m_callback;
	}

	//==================================================
	private eScene m_prev_scene		=	eScene.None;
	private	eScene m_current_scene	=	eScene.None;
	private	eScene m_next_scene		=	eScene.None;

	public	eScene PrevScene	{ get { return m_prev_scene; } }
	public	eScene CurrentScene	{ get { return m_current_scene; } }
	public	eScene NextScene	{ get { return m_next_scene; } }

	//--------------------------------------------------
	//	シーン管理用
	//--------------------------------------------------
	//	すべてのシーンのデータ
	//	※１シーンにつき一つのデータを必ず持つ
	//	[シーン,シーンスクリプト]
	private	Dictionary<eScene, SceneBase>	m_scenes	= new Dictionary<eScene, SceneBase>();

	//--------------------------------------------------
	//	シーン生成リクエスト(スクリプトリクエスト)ビュークラス
	//--------------------------------------------------

	//	シーンのビュー生成にかかわるデータを保存するビュークラス
	private	List<LoadedSceneAction>	m_loaded_actions = new List<LoadedSceneAction>();

	//	シーン生成リクエスト
	//	※自身配下にシーンビューを生成するため
	//	※モジュールごとに一つのみ生成するため、重複したリクエストは出来上がっているデータを使いまわす
	private	List<eScene>		m_load_que		= new List<eScene>();

	//	スクリプト生成のコルーチンハンドル
	//	※実行中チェック用
	private	Dictionary<eScene, Coroutine>	m_load_task = new Dictionary<eScene, Coroutine>();


	/// <summary>
	/// _ChangeScene turns this on before fade-out and waits for IsEnable to turn false after
	/// switching it off, so fade-in ends only once the blinder reports it is off.
	/// </summary>
	[SerializeField]
	private	Blinder		m_blind;



	public	bool	IsInited				{ get { return m_isInited; } }
	public	bool	IsUnloadingAll			{ get { return m_isUnloadingAll; } }
	public	bool	IsChanging				{ get { return m_isChanging; } }


	void Awake()
	{	

	}

	void Start()
	{
	}

	private	bool	m_isInited	= false;

	private	bool	m_isChanging	= false;

	/// <summary>
	/// Adopts a SceneBase already placed under this object when its GameObject name parses as an
	/// eScene. The scene is registered and changed to, so a child named "Home" becomes
	/// m_scenes[Home] and ChangeScene(Home) runs. With no such child, or a name that does not
	/// parse, the first scene is Announce.
	/// </summary>
	public void Init()
	{
		// 既にシーンがアクティブがあるか判定
		SceneBase scene	= GetComponentInChildren<SceneBase>();
		if( scene == null )
		{
			// なければインスタンスの切り替え
			ChangeFirstScene();

			m_isInited	= true;
			return;
		}

		// あれば、シーンを切り替えるためにeSceneに変換
		eScene	s;
		bool	b = EnumUtil.TryParse<eScene>(scene.gameObject.name, out s );

		if( !b )
		{
			// 変換失敗したらシーンの切り替え
			ChangeFirstScene();

			m_isInited	= true;
			return;
		}

		// Registering first means _loadScene finds this instance in state Stay, which is not past
		// Loaded, and runs Load on it instead of creating a new one from the prefab.
		m_scenes[ s ]	= scene;		
		ChangeScene( s );

		//	フラグ更新
		m_isInited	= true;
	}

	public	void	SetBlinder( bool is_enable )
	{
		if( m_blind != null ){
			m_blind.SetEnable( is_enable );
		}
	}

	private void ChangeFirstScene()
	{
		// 最初のシーン変更
		ChangeScene( eScene.Announce );
	}

	void Update()
	{
		// Until Init has run, queued loads are not started.
		if( !m_isInited )
		{
			return;
		}

		LoadSceneUpdate();
	}

	void LoadSceneUpdate()
	{
		if( m_load_que.Count <= 0){
			return;
		}

		// Distinct only collapses repeated requests for this pass. The duplicates stay in
		// m_load_que until _loadScene removes every copy with RemoveAll.
		var load_que	= m_load_que.Distinct();
		foreach(var scene in load_que){
			Coroutine	routine	= null;
			var	b			= m_load_task.TryGetValue( scene, out routine );

			// まだ、インスタンスがない場合はインスタンス化する
			if( !b ){
				// A null task entry means no load coroutine is running for that scene. _loadScene
				// sets it back to null when it finishes.
				m_load_task.Add( scene, null );
			}

			if( routine != null ){
				continue;
			}

			// 実行中になければ処理を開始する
			m_load_task[ scene ]	= StartCoroutine( _loadScene( scene ) );
			// At most one new load starts per frame, but loads can overlap. With [Home, Shop]
			// queued and nothing running, Home starts this frame; the next frame Home is skipped
			// as running and Shop starts.
			break;
		}
	}

	//==================================================
	//	シーン遷移リクエスト
	//==================================================
	public void ChangeScene( eScene _scene )
	{
		// 遷移中なら何もしない
		if( m_isChanging )
		{
			// A request made during a change is dropped, not queued. Only the end of _ChangeScene
			// or BreakChangeScene clears the flag.
			return;
		}

		// 次のシーンを設定
		m_next_scene = _scene;

		// ブラインダーオン
		if( m_blind != null ){
			m_blind.SetEnable( true );
		}


		var next_scene	= NullCheckUtil.GetDataFromDictionary( m_scenes, _scene );
		// This is the eSceneState example traced. A scene that was shown and then left is
		// Faded_Out (7), so no load is queued. An instance only ever loaded through _loadScene
		// stays Stay (0), so it is queued again and its Load runs once more.
		if( next_scene == null || (uint)next_scene.sceneState <= (uint)SceneBase.eSceneState.Loaded )
		{
			// ロード要求
			LoadScene( _scene );
		}

		// ＜シーン＞切り替えコルーチン処理
		m_ChangeSceneIEnumerator = _ChangeScene();
		// StartCoroutine runs _ChangeScene at once up to its first yield, so m_isChanging is
		// already true when this returns. The stored enumerator lets BreakChangeScene stop it.
		StartCoroutine( m_ChangeSceneIEnumerator );
			
	}

	IEnumerator		m_ChangeSceneIEnumerator;
	IEnumerator _ChangeScene()
	{
		// 切り替えフラグを立てる
		m_isChanging = true;
		
		//--------------------------------------------------
		//	現在のシーンアンロードコルーチンを起動
		//--------------------------------------------------
		// 現在のシーンFadeOut処理
		var	current_scene	= NullCheckUtil.GetDataFromDictionary( m_scenes, m_current_scene );
		if( current_scene != null )
		{
			current_scene.OnBeginFadeOut();	// FadeOut開始
		}

		// ブラインダーオン(FadeOut用)
		if( m_blind != null ){
			m_blind.SetEnable( true );
		}

		// シーンFadeOut終了処理
		if( current_scene != null )
		{
			// Both fade-out hooks run in the same frame, with only the blinder switched on between
			// them.
			current_scene.OnEndFadeOut();
		}

		// 現在のシーン非アクティブ
		if( current_scene != null )
		{
			// Deactivating triggers the scene's OnDisable.
			current_scene.gameObject.SetActive( false );
		}
		else
		{
			Debug.Log( "前シーン未ロード" );
		}

		//--------------------------------------------------
		//		次のシーン情報が揃うまで待ち
		//--------------------------------------------------
		while( m_load_que.Contains( m_next_scene ) )
		{
			yield return null;
		}


		var	next_scene	= NullCheckUtil.GetDataFromDictionary( m_scenes, m_next_scene );
		if( next_scene == null )
		{
			Debug.LogError( "次シーンのインスタンスがNULLです。" );
			yield break;
		}
		else
		{
			//	シーン表示
			next_scene.gameObject.SetActive( true );
		}

		// 次のシーンBeforeInit → Init → AfterInit を実行
		if( next_scene != null )
		{
			yield return next_scene.BeforeInit();
			yield return next_scene.Init();
			// Each yielded IEnumerator runs to completion before the next starts, so AfterInit
			// sees everything BeforeInit and Init did.
			yield return next_scene.AfterInit();
		}

		//--------------------------------------------------
		//	ブラインダー:フェードイン
		//--------------------------------------------------
		if( next_scene != null )
		{
			next_scene.OnBeginFadeIn();	// FadeIn開始
		}

		if( m_blind != null ){
			m_blind.SetEnable( false );

			// Switching the blinder off may take several frames, so OnEndFadeIn waits until
			// IsEnable reports false.
			while( m_blind.IsEnable ){
				yield return null;
			}
		}

		if( next_scene != null ){
			next_scene.OnEndFadeIn();
		}

		// The scene fields change only here, so during a change CurrentScene still names the
		// outgoing scene and the popup queries below still reach it.
		m_prev_scene	= m_current_scene;
		m_current_scene	= m_next_scene;
		m_next_scene 	= eScene.None;
		m_isChanging	= false;

	}

	/// <summary>
	/// A scene can be preloaded without changing to it, and repeated calls add duplicates to the
	/// queue. A callback given here runs after that scene's next completed Load, whichever request
	/// triggered it.
	/// </summary>
	public void LoadScene(eScene _scene, Action<eScene> _callback = null )
	{
		if( _callback != null )
		{
			var	log	= new LoadedSceneAction();
			log.m_scene		= _scene;
			log.m_callback	= _callback;

			m_loaded_actions.Add( log );
		}

		//まずロードリストに求められたシーンをいれます。
		m_load_que.Add ( _scene );
	}

	private IEnumerator		_loadScene( eScene _scene )
	{
		SceneBase sceneBase = null;
		var is_contains_key	= m_scenes.TryGetValue( _scene, out sceneBase );
		if( !is_contains_key )
		{
			// The null placeholder marks a scene whose instance is being created. Without the
			// entry, the indexer read after CreateScene would throw.
			m_scenes.Add( _scene, null );
		}

		if( sceneBase == null )
		{
			yield return CreateScene( _scene );
			sceneBase	= m_scenes[ _scene ];
		}
		else
		if( sceneBase.sceneState == SceneBase.eSceneState.Disposing || sceneBase.sceneState == SceneBase.eSceneState.Ended )
		{
			// A scene still being disposed is waited on frame by frame. Once it is Ended its entry
			// is cleared, and in both cases a new instance is created from the prefab.
			while( sceneBase.sceneState == SceneBase.eSceneState.Disposing )
			{
				yield return null;
			}

			if( sceneBase.sceneState == SceneBase.eSceneState.Ended )
			{
				m_scenes[ _scene ]	= null;
				sceneBase	= null;
			}

			yield return CreateScene( _scene );
			sceneBase	= m_scenes[ _scene ];
		}

		yield return sceneBase.Load();

		// Callbacks run while the scene is still queued, so a waiting _ChangeScene does not move
		// on until they return.
		ExecuteSceneLoadedAction( _scene );
		//	実行後、キューから削除
		//	※実行前に実行するとシーン切り替え時にエラーになる
		m_load_que.RemoveAll( ( _item ) => _item == _scene );

		// The instance is activated here even when only preloaded, not just when a change targets
		// it.
		sceneBase.gameObject.SetActive( true );
		m_load_task[ _scene ]	= null;
	}


	/// <summary>
	/// Loads the prefab from "Scenes" by the enum name, polls isDone once per frame, and
	/// instantiates it under this object. A failed load or a prefab without SceneBase logs an error
	/// and leaves the m_scenes entry unchanged.
	/// </summary>
	private	IEnumerator		CreateScene( eScene _scene )
	{
		//	シーンプレハブロード
		//	※デフォルトキャンバスサイズ①配下にシーンごとのビュー生成
		ResourceManager.ResourceLoadQue<GameObject>	que = new ResourceManager.ResourceLoadQue<GameObject>("Scenes", _scene.ToString(), null );
		Singleton<ResourceManager>.Instance.Load( que );

		while( !que.isDone ){
			yield return null;
		}


		if( que.asset == null ){
			Debug.LogError( "シーンのリソースロードに失敗" );
			yield break;
		}


		//シーンのインスタンス化
		var sceneObj = Instantiate( que.asset, transform );

		// シーンのスクリプトを回収
		var	scene	= sceneObj.GetComponent<SceneBase>();
		if( scene == null ){
			Debug.LogError( "生成されたオブジェクトにシーンコンポーネントが存在しません。" );
			yield break;
		}
		
		// Unity has already run Awake on the new instance during Instantiate. This hook runs after
		// that and before the scene is registered or loaded.
		scene.OnSceneAwake();
		
		m_scenes[ _scene ]	= scene;


	}

	//	シーンロード完了時にこのクラスを実行
	//	※実行後該当クラスは削除
	private void	ExecuteSceneLoadedAction( eScene _scene )
	{
		//	複数バックする可能性を考え＆for回して削除しないとエラーになるので、リスト作ります
		List<LoadedSceneAction> loaded_list = new List<LoadedSceneAction>( m_loaded_actions );
		List<int>				delete_list	= new List<int>();

		// The loop walks a copy, so callbacks that call LoadScene only append to m_loaded_actions
		// and the recorded indices still match. With [Home A, Shop B, Home C] and Home loaded, it
		// runs C and then A, deletes indices 2 and 0, and leaves [Shop B].
		for( int i = loaded_list.Count - 1; i >= 0; -- i ){
			if( loaded_list[ i ] == null )
			{
				delete_list.Add( i );
			}
			else
			{
				if( loaded_list[ i ].m_scene == _scene ){
					//	実行後は削除リストに追加
					delete_list.Add( i );

					if( loaded_list[ i ].m_callback != null )
					{
						loaded_list[ i ].m_callback( _scene );
					}
				}
			}
		}

		//	削除
		for( int i = m_loaded_actions.Count - 1; i >= 0; -- i ){
			if( delete_list.Contains( i ) ){
				m_loaded_actions.RemoveAt( i );
			}
		}
	}


	//--------------------------------------------------
	////	シーン毎のポップアップ処理
	//--------------------------------------------------
	public void OnClosedHeaderPartyChangePopup()
	{
		var	current_scene	= NullCheckUtil.GetDataFromDictionary( m_scenes, CurrentScene );
		if( current_scene == null ){
			return;
		}

		current_scene.OnClosedHeaderPartyChangePopup();
	}

	public	void	OnClosedHeaderPurchasePopup()
	{
		var	current_scene	= NullCheckUtil.GetDataFromDictionary( m_scenes, CurrentScene );
		if( current_scene == null ){
			return;
		}

		current_scene.OnClosedHeaderPurchasePopup();
	}

	public bool SceneShouldNotOpenHeaderPartyChangePopup()
	{
		var	current_scene	= NullCheckUtil.GetDataFromDictionary( m_scenes, CurrentScene );
		if( current_scene == null ){
			// With no current scene registered, both popup checks answer true.
			return true;
		}
		return current_scene.ShouldNotOpenHeaderPartyChangePopup();
	}

	public bool SceneShouldNotOpenHeaderPurchasePopup()
	{
		var	current_scene	= NullCheckUtil.GetDataFromDictionary( m_scenes, CurrentScene );
		if( current_scene == null ){
			return true;
		}
		return current_scene.ShouldNotOpenHeaderPurchasePopup();
	}

	//	ブラインダーの表示状態を強制変更する
	public	void	ChangeDownloadVisiblity( bool visible )
	{
		// Forwards to the blinder's download area without the null check the other blinder helpers
		// make.
		m_blind.ChangeDownloadAreaVisiblity(visible);
	}

	public	void	SetDownloadProgress( int progress )
	{
		m_blind.SetDownloadProgress( progress );
	}
	
	public void ChangeBlindVisiblityForcibly( bool visible )
	{
		// ブラインダーオン
		if( m_blind != null ){
			m_blind.SetEnable( visible );
		}
	}
	
	public	void	BreakChangeScene()
	{
		// Stops the running change wherever it is and clears m_isChanging. The scene fields keep
		// their values, so CurrentScene still names the old scene and NextScene the abandoned
		// target.
		if( m_isChanging && m_ChangeSceneIEnumerator != null )
		{
			StopCoroutine( m_ChangeSceneIEnumerator );
		}

		m_isChanging	= false;
	}

	private	bool	m_isUnloadingAll	= false;
	
	/// <summary>
	/// This is a coroutine the caller must start. A second call while one runs ends at once without
	/// invoking _onEnd. Keys are copied because entries are removed inside the loop, and with
	/// _withoutCurrent the current scene's entry and GameObject are kept.
	/// </summary>
	public	IEnumerator		UnloadAllScenes( bool _withoutCurrent, Action _onEnd = null )
	{
		if( m_isUnloadingAll ){
			yield break;
		}
		
		m_isUnloadingAll	= true;

		var sceneKeys		= new List<eScene>();
		sceneKeys.AddRange( m_scenes.Keys );
		foreach( var key in sceneKeys )
		{
			if( key == m_current_scene && _withoutCurrent ){
				continue;
			}
			SceneBase	_scene	= m_scenes[ key ];

			yield return _scene.Dispose();
			
			// One frame passes between Dispose and DestroyImmediate for each scene.
			yield return null;
			
			//ゲームオブジェクトの削除
			DestroyImmediate( _scene.gameObject );
			
			//リストから外す
			m_scenes[ key ]	= null;
			m_scenes.Remove( key );
		}

		m_isUnloadingAll	= false;

		NullCheckUtil.Execute_Action( _onEnd );
	}
	

}
