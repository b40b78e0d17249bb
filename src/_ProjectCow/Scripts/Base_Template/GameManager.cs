/*
 * Root singleton that holds the managers and shared UI objects. Awake sets the instance; Start
 * reads the saved settings into sound volumes and frame rate, loads local text, and only then
 * calls SceneManager.Init. Update drives one QueSystem each frame. ReStart clears the queue and
 * popups and jumps back to the Announce scene. CacheClear unloads and wipes the cached bundles,
 * sets the saved bundle version to 0, then calls ReStart without reloading save data.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// ゲーム全体の管理
/// 最初のシーンのルート。各マネージャーを持ち、起動してから最初のシーンを SceneManager に渡す
/// </summary>
public class GameManager : Singleton<GameManager>
{
	#region マネージャー
	[SerializeField] private ResourceManager		m_resourceManager;
	[SerializeField] private NetManager				m_netManager;
	[SerializeField] private TimeManager			m_timeManager;
	[SerializeField] private SoundManager			m_soundManager;
	[SerializeField] private PopupManager			m_popupManager;
	[SerializeField] private BackButtonDispatcher	m_backButtonDispatcher;
	[SerializeField] private SceneManager			m_sceneManager;
	#endregion

	[SerializeField] private HeaderView				m_header;
	[SerializeField] private Camera					m_uiCamera;
	[SerializeField] private WebViewObject			m_webViewObject;

	/// <summary>
	/// 毎フレーム実行するキュー
	/// </summary>
	private QueSystem m_que = new QueSystem();

	void Awake()
	{
		// Assigned in Awake, so the instance exists before this object's Start runs.
		instance = this;
	}

	IEnumerator Start()
	{
		SaveDataManager.Init();
		SaveData.SaveSettingData setting = SaveDataManager.Get_SaveSetting();
		m_soundManager.InitVolume( setting.BgmMasterVolume, setting.SeMasterVolume, setting.VoiceMasterVolume );
		SetFrameMode( setting.isHighPower );
		// SceneManager.Init comes after this yield, so no scene starts before local text has
		// loaded.
		yield return StaticTextLoader.InitializeLocalData();
		m_sceneManager.Init();
	}

	void Update()
	{
		m_que.Update();
	}

	public IHeaderView GetHeader()
	{
		return m_header;
	}

	public Camera GetUICamera()
	{
		return m_uiCamera;
	}

	public WebViewObject GetWebViewObject()
	{
		return m_webViewObject;
	}

	/// <summary>
	/// 使っていないメモリを解放する
	/// </summary>
	public void RequestGC()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	/// <summary>
	/// 省電力モード（低フレームレート）の切り替え
	/// _highPower : 省電力にしない（SaveDataManager.Set_Power と同じ値）
	/// </summary>
	public void SetFrameMode( bool _highPower )
	{
		Application.targetFrameRate = _highPower ? 60 : 30;
	}

	/// <summary>
	/// 最初のシーンからやり直す
	/// _reloadSaveData : 端末の保存データも読み直す（データ引き継ぎ後など）
	/// </summary>
	public void ReStart( bool _reloadSaveData )
	{
		// Queued per-frame work and all popups are cleared before the scene change.
		m_que.Clear();
		m_popupManager.DestroyAll();
		if( _reloadSaveData )
		{
			SaveDataManager.Init();
		}
		m_sceneManager.BreakChangeScene();
		m_sceneManager.ChangeScene( SceneManager.eScene.Announce );
	}

	/// <summary>
	/// 一括ダウンロードが必要なら確認してからダウンロードする
	/// ダウンロードを始めなかったときは false を返し、_onEnd は呼ばない
	/// </summary>
	public bool StartBatchConfirmAndDownload( Action _onEnd )
	{
		// An empty list returns false with no popup; otherwise the download starts only from the
		// popup's OK callback, so _onEnd runs after both.
		if( m_resourceManager.GetNeedBatchDlList().Count <= 0 )
		{
			return false;
		}

		s_window_text.Record text = StaticTextLoader.GetWindowText( "BatchDownload" );
		m_popupManager.CreateCommonPopup( text, Popup_Common.eButtonType.OkOnly, () =>
		{
			StartCoroutine( BatchDownload( _onEnd ) );
		} );
		return true;
	}

	IEnumerator BatchDownload( Action _onEnd )
	{
		yield return m_resourceManager.BatchABDownload();
		NullCheckUtil.Execute_Action( _onEnd );
	}

	/// <summary>
	/// キャッシュを消して最初からやり直す
	/// </summary>
	public void StartCacheClear()
	{
		StartCoroutine( CacheClear() );
	}

	IEnumerator CacheClear()
	{
		// Everything is unloaded before the cache is cleaned, and ReStart(false) keeps the save
		// data already in memory.
		yield return m_resourceManager.ForceUnloadAll();
		m_resourceManager.CleanCache();
		SaveDataManager.SetAbVersion( 0 );
		ReStart( false );
	}
}
