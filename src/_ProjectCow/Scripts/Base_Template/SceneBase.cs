/*
 * Base class for each scene that SceneManager drives. It keeps a private lifecycle state that the
 * hooks below move forward, and it registers the back button on every entry and removes it on
 * fade-out. The manager runs BeforeInit, Init and AfterInit as nested coroutines once the scene is
 * active, then OnBeginFadeIn and OnEndFadeIn, and calls OnBeginFadeOut and OnEndFadeOut when
 * leaving. Subclasses override the virtual hooks and should call the base versions where state,
 * the active count or back-button handling live.
 */
using System.Collections;
using UnityEngine;


public class SceneBase : BackButtonBaseComponent
{
	/// <summary>
	/// SceneManager casts this to uint and compares it with Loaded, so the member order matters:
	/// Stay, Loading and Loaded (0 to 2) cause a reload request, and anything later does not.
	/// </summary>
	public enum eSceneState
	{
		Stay = 0,		//初期状態
		Loading,		//データロード中
		Loaded,			//データロード完了
		Fading_In,		//画面が表示中
		Faded_In,		//画面が表示完了
		Updating,		//更新中
		Fading_Out,		//画面非表示中
		Faded_Out,		//画面非表示完了
		Disposing,		//アンロード中
		Ended,			//アンロード完了
	}
	
	//==================================================
	//	メンバ変数
	//==================================================
	private	uint		m_active_count	= 0;
	/// <summary>
	/// This is private and never assigned here, so BeforeInit always passes false as
	/// _ignore_tutorial_check.
	/// </summary>
	private	bool		m_is_backbtn_ignore_tutorial = false;
	private eSceneState	m_state	= eSceneState.Stay;
	
	//==================================================
	//	カスタムプロパティ
	//==================================================
	protected	uint	activeCount	{ get { return m_active_count; } }

	public		eSceneState	sceneState	{ get { return m_state; } }

	//==================================================
	//	公開関数
	//	※個別シーン用
	//==================================================
	public virtual	void OnSceneAwake()
	{
	}

	/// <summary>
	/// BeforeInit calls this on every entry into the scene. A nonzero dispatcher id means a
	/// registration is still held, so it is dropped before the base adds a new one. The id check
	/// relies on zero meaning none.
	/// </summary>
	protected	override	void	AddBackButton( bool _ignore_tutorial_check = false )
	{
		if( m_backbtn_dispatcher_id != 0 ){
			RemoveBackButton();
		}

		base.AddBackButton( _ignore_tutorial_check );
	}

	//--------------------------------------------------
	//		「読み込み」から「破棄」までのシーンステータス遷移コルーチン
	//--------------------------------------------------
	public IEnumerator SceneLoad()
	{
		// SceneManager's _loadScene calls Load directly, so this wrapper is the only place Loading
		// and Loaded are set.
		m_state = eSceneState.Loading;		//シーンロード中状態

		// Yielding the IEnumerator runs the subclass Load as a nested coroutine, so Loaded is set
		// only after Load finishes.
		yield return Load();	

		m_state = eSceneState.Loaded;		//シーンロード完了状態
	}

	//--------------------------------------------------
	//		「読み込み」コルーチン：個別処理「データロード」
	//--------------------------------------------------
	public virtual IEnumerator Load()
	{
		yield break;
	}

	//--------------------------------------------------
	//		「初期化」コルーチン：フォードイン前処理
	//--------------------------------------------------
	public virtual IEnumerator BeforeInit()
	{
		AddBackButton( m_is_backbtn_ignore_tutorial );

		//シーン切り替えもこの処理
		var head = GameManager.Instance.GetHeader();
		// GetHeader can return null, and the header step is then skipped.
		if( head != null )
		{
			head.HideNP();	//スタミナ戻す
		}
		yield break;
	}	
		
	//--------------------------------------------------
	//		「初期化」コルーチン
	//		＜シーン毎に初期化を実装してください＞
	//--------------------------------------------------
	public virtual IEnumerator Init()
	{
		// This runs on every entry. An override that calls the base first sees activeCount 1 on
		// the first Init, 2 on the second, and so on. An override that skips base.Init leaves the
		// count unchanged.
		++m_active_count;

		yield break;
	}
		
	//--------------------------------------------------
	//		「初期化」コルーチン：フォードイン後処理
	//--------------------------------------------------
	public virtual IEnumerator AfterInit()
	{
		yield break;
	}

	//--------------------------------------------------
	//		＜追加＞アクティブになったか
	//		Initから移動させました
	//--------------------------------------------------
	public virtual	void	OnActive()
	{
	}

	//--------------------------------------------------
	//		「フェードイン」関数
	//		※フェードの瞬間処理
	//--------------------------------------------------
	public virtual void OnBeginFadeIn()
	{

		m_state = eSceneState.Fading_In;
	}

	// ヘッダポップアップチェック
	public virtual bool ShouldNotOpenHeaderPurchasePopup(){ return false; }
	/// <summary>
	/// SceneManager asks only the current scene through these. When no current scene exists it
	/// answers true itself, and a scene that does not override them answers false.
	/// </summary>
	public virtual bool ShouldNotOpenHeaderPartyChangePopup(){ return false; }

	//--------------------------------------------------
	//		「フェードイン」関数
	//		※フェードが完了した瞬間処理
	//--------------------------------------------------
	public virtual void OnEndFadeIn()
	{
		m_state = eSceneState.Faded_In;
	}


	//--------------------------------------------------------------
	//		通常処理
	//		※OnEndFadeIn で View が Unity 上に登録された後に呼ばれる
	//--------------------------------------------------------------
	public virtual	void OnClosedHeaderPurchasePopup() {}
	public virtual	void OnClosedHeaderPartyChangePopup() {}
	/// <summary>
	/// Because this is protected virtual, subclasses override Unity's per-frame Update instead of
	/// hiding it.
	/// </summary>
	protected virtual void Update(){}


	//--------------------------------------------------
	//		「フェードアウト」関数
	//		※フェードの瞬間処理
	//--------------------------------------------------
	public virtual void OnBeginFadeOut()
	{
		// Dropping the registration here means a hidden scene no longer handles back input, and
		// BeforeInit adds it again on the next entry.
		m_state = eSceneState.Fading_Out;

		RemoveBackButton();
	}


	//--------------------------------------------------
	//		「フェードアウト」関数
	//		※フェードが完了した瞬間処理
	//--------------------------------------------------
	public virtual void OnEndFadeOut()
	{
		m_state = eSceneState.Faded_Out;
	}
	
	//--------------------------------------------------
	//		「破棄」コルーチン
	//--------------------------------------------------
	public IEnumerator SceneDispose()
	{
		m_state = eSceneState.Disposing;	//破棄作業中状態

		// UnloadAllScenes calls Dispose directly, so Disposing and Ended are set only through this
		// wrapper. _loadScene waits while a scene is Disposing and builds a new instance once it
		// is Ended.
		yield return Dispose();

		m_state = eSceneState.Ended;		//破棄作業完了状態
	}

	//--------------------------------------------------
	//		「破棄」コルーチン
	//--------------------------------------------------
	public virtual IEnumerator Dispose()
	{
		
		yield break;
	}

	//--------------------------------------------------
	//		「戻り」ボタン入力禁止チェック
	//--------------------------------------------------
	protected override	bool	BackButtonInputEnable()
	{
		return	base.BackButtonInputEnable();
	}

	//--------------------------------------------------
	//		「戻り」ボタンプッシュ
	//--------------------------------------------------
	protected override	bool	OnPushBackButton()
	{
		// ポップアップ削除するためのPopupQueHander
		PopupQueHander	popup	= new PopupQueHander();

		// ウインドウ文章の格納
		var	record		= StaticTextLoader.GetWindowText( "AppQuitConfirm" );

		// パラメーターセット
		var	param	= new Popup_Common.PopupCommonParam()
		{
			buttonType		= Popup_Common.eButtonType.OkCancel,
			title			= record.title,
			content			= record.content,
			onPressOk		= () => Application.Quit(),
			onPressCancel	= () => PopupManager.Instance.Close( popup ),
		};

		// ポップアップ引き取り
		popup.OverrideQue( PopupManager.Instance.Open<Popup_Common>( param ) );
		// The handler is created before the popup so the Cancel lambda can capture it. OverrideQue
		// then binds it to the opened popup, so Cancel closes that popup and OK quits the
		// application.
		return	false;
	}
	
	/// <summary>
	/// Unity calls these when SceneManager toggles the scene's GameObject with SetActive.
	/// </summary>
	protected	virtual	void	OnEnable()
	{
		
		
	}

	protected	virtual void	OnDisable()
	{
		
	}
}
