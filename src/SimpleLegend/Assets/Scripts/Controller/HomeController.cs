/*
 * Drives the home screen, switching between the HomeUI view and a StageSelect prefab instance, and
 * a slide-out menu. Load runs first as a coroutine: it finds HomeUI and wires its buttons,
 * asynchronously loads and instantiates StageSelect, opens the header and builds the menu. Init
 * runs on each entry: it resets which view is shown, closes the menu and waits until system voices
 * are ready. HomeUI buttons lead to popups, server requests or scene changes, and all but the
 * event button do nothing until IsReadyChildren is true. Update polls touches every frame, opening
 * the menu on a leftward flick, and ticks the system voice player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;


/// <summary>
/// メニュー画面コントローラー
/// </summary>
public class HomeController : MonoBehaviour {

	/// <summary>
	/// Destination reasons carried as the argument of the OnOutField callback.
	/// </summary>
	public enum eOutReason {
		Home,
		Map,
		Book,
		Gacha,
		Shop,
		Treasure,
		Setting,
		Help,
	}

	/// <summary>
	/// 世界選択ゲームオブジェクト
	/// </summary>
	private HomeUI m_homeUi;
	/// <summary>
	/// ステージ選択ゲーム世界
	/// </summary>
	private StageSelect m_stageSelect;
	/// <summary>
	/// ビルドカメラ
	/// </summary>
	private Camera m_mainCamera;

	/// <summary>
	/// 世界選択ゲームオブジェクトのロード用シーケンス
	/// </summary>
	private ResourceManager.ResourceLoadQue<StageSelect> m_selectStageLoadQue;


	/// <summary>
	/// Ui参照準備が終わったか
	/// </summary>
	private bool m_isReadyHomeUi = false;

	/// <summary>
	/// ステージ参照準備が終わったか
	/// </summary>
	private bool m_isReadyStageSelect = false;

	/// <summary>
	/// 初回ロード直後か
	/// </summary>
	private bool is_load_first = false;

	/// <summary>
	/// Cached by Load; Init, OpenMenu and CloseMenu fetch the header from GameManager again instead
	/// of using this field.
	/// </summary>
	private IHeaderView m_gameHeader = null;

	/// <summary>
	/// Order matters: the camera must be fetched before FindAndInitializeHomeUi, which hands it to
	/// HomeUI.SetCamera, and StageSelect must finish loading before the readiness check lets
	/// buttons act.
	/// </summary>
	public System.Collections.IEnumerator Load()
	{
		// 各種初期化
		m_mainCamera = Singleton<GameManager>.Instance.GetUICamera();

		// ビルドワールド検索と初期化
		FindAndInitializeHomeUi();

		// ステージセレクトロード
		yield return CreateSelectStage();

		m_gameHeader = Singleton<GameManager>.Instance.GetHeader();

		// ゲームヘッダーを開く
		m_gameHeader.Open();

		// メニューの初期化
		InitMenu();

		// Read and cleared by the next OnEndFadeIn, so only the first fade-in after Load reports a
		// first load.
		is_load_first = true;
	}

	/// <summary>
	/// Runs on every return to this screen, after Load.
	/// </summary>
	public System.Collections.IEnumerator Init()
	{
		if(m_stageSelect) {
			// ステージセレクト場所のリセット
			m_stageSelect.ResetView();
			GameObjectUtil.SetActiveWhenNeeded(m_stageSelect.gameObject, false);
		}
			
		if(m_homeUi) {
			GameObjectUtil.SetActiveWhenNeeded(m_homeUi.gameObject, true);
		}
		// The menu is closed directly here because CloseMenu returns early whenever
		// m_inner_disable_touch is already false.
		if(menu_ui) {
			menu_ui.Close();
		}
		CloseMenu();

		Singleton<GameManager>.Instance.GetHeader().Open();
		BannerManager.Instance.SetFooterBannerActive(true);

		// An adventure request made elsewhere, with no saved stage progress, opens stage select
		// straight away; the flag is cleared below, so it applies to only one Init.
		if (StaticHomeInputData.isAdventure && m_stageSelect && DB.mUserStageProgress == null) {

			GameObjectUtil.SetActiveWhenNeeded(m_homeUi.gameObject, false);
			GameObjectUtil.SetActiveWhenNeeded(m_stageSelect.gameObject, true);

			// 世界データ更新
			m_stageSelect.UpdateWorldData();

			// ステージセレクトリセット
			m_stageSelect.ResetView();
		}

		StaticHomeInputData.isAdventure = false;

		// 効果音読み込み開始
		m_voice_readied = false;
		// The callback is assigned before loading starts; the WaitUntil at the end of Init holds
		// the coroutine until it sets m_voice_readied.
		m_system_voice.cb_onReadiedVoices = () => {
			m_voice_readied = true;
		};
		m_system_voice.StartReadyGeneralSystemVoices();

		// 現在の職業を保持する
		OnJobChange();

		// セリフ取得待ち
		yield return new WaitUntil( ()=> {
			// If the voices never report ready, Init never completes.
			return m_voice_readied;
		});
	}

	/// <summary>
	/// Passes the first-load flag to the interstitial, then clears it so later fade-ins pass false.
	/// </summary>
	public void OnEndFadeIn() {
		StartCoroutine(InterstitialManager.Instance.PlayInterstitial(is_load_first));
		is_load_first = false;
	}

	/// <summary>
	/// With saved stage progress the game resumes straight into MainGame; otherwise HomeUI is
	/// hidden and stage select is shown with refreshed world data.
	/// </summary>
	private void OnRequestAdventure()
	{
		if (!IsReadyChildren)
		{
			return;
		}

		m_system_voice.PlayRandom(
			new List<SoundManager.VOICE_IDS>() {
				SoundManager.VOICE_IDS.VOICE_SYSTEM_ADVENTURE1,
				SoundManager.VOICE_IDS.VOICE_SYSTEM_ADVENTURE2,
			},
			SerifVoice.VoiceType.system_voice
		);

		/// プログレスデータ
		if (DB.mUserStageProgress != null)
		{
			Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.MainGame);
		} else {
			GameObjectUtil.SetActiveWhenNeeded(m_homeUi.gameObject, false);
			GameObjectUtil.SetActiveWhenNeeded(m_stageSelect.gameObject, true);

			// 世界データ更新
			m_stageSelect.UpdateWorldData();

			// ステージセレクトリセット
			m_stageSelect.ResetView();
		}
	}

	private void OnPressHome() {
		if (!IsReadyChildren)
		{
			return;
		}

		GameObjectUtil.SetActiveWhenNeeded( m_homeUi.gameObject, true);
		GameObjectUtil.SetActiveWhenNeeded(m_stageSelect.gameObject, false);

		SoundManager.PlayBgmWithIntro(SoundManager.BGM_IDS.WORLD_MAP);
	}

	private void OnPressMenu()
	{
		if (!IsReadyChildren)
		{
			return;
		}

		// メニューを開く
		OpenMenu();
	}

	/// <summary>
	/// お知らせボタン
	/// </summary>
	private void OnPressNotice()
	{
		if (!IsReadyChildren)
		{
			return;
		}
		// Notice and present buttons open the same popup on different tabs; closing it refreshes
		// the new-item markers on HomeUI.
		PopupManager.Instance.Open<Popup_Notice>(Popup_Notice.eTabType.Notice, 0, new System.Action(() => {
			// お知らせNewの有無を取得する。
			m_homeUi.SetNoticeAndPresentNew();
		}));
		m_system_voice.Play( 25, SerifVoice.VoiceType.system_voice);
	}

	/// <summary>
	/// プレゼントボタン
	/// </summary>
	private void OnPressPresent()
	{
		if (!IsReadyChildren)
		{
			return;
		}
		
		PopupManager.Instance.Open<Popup_Notice>(Popup_Notice.eTabType.Present, 0, new System.Action(() => {
			// お知らせNewの有無を取得する。
			m_homeUi.SetNoticeAndPresentNew();
		}));
		m_system_voice.Play( 26, SerifVoice.VoiceType.system_voice);
	}

	/// <summary>
	/// ガチャボタン
	/// </summary>
	private void OnPressGacha()
	{
		if (!IsReadyChildren)
		{
			return;
		}
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
		Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Gacha);

		m_system_voice.PlayRandom(
			new List<SoundManager.VOICE_IDS>() {
				SoundManager.VOICE_IDS.VOICE_SYSTEM_TAMAGOPON1,
				SoundManager.VOICE_IDS.VOICE_SYSTEM_TAMAGOPON2,
			},
			SerifVoice.VoiceType.system_voice
		);
	}

	/// <summary>
	/// お祭りイベントボタン
	/// </summary>
	private void OnPressEvent()
	{
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.EventBoss);
		m_system_voice.Play( 27, SerifVoice.VoiceType.system_voice);
	}

	/// <summary>
	/// TVボタン
	/// </summary>
	private void OnPressTv()
	{
		if (!IsReadyChildren)
		{
			return;
		}

		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		// Stays false when either the user TV data or the ad settings are missing, and the
		// inactive popup is shown instead.
		bool enable = false;
		if (DB.mUserTvData != null && DB.mAdSetting != null) {
			// A reset time that has already passed zeroes the stored count locally before the
			// limit check, e.g. tvDayLimit 3, playCount 3, updateSec already passed: count becomes
			// 0 and 0 < 3 enables the popup.
			if (DB.mUserTvData.updateSec < TimeManager.serverTime){
				// 回数が更新時刻を待たず埋まってしまうのを防止
				DB.mUserTvData.playCount = 0;
			}

			enable = DB.mUserTvData.playCount < DB.mAdSetting.tvDayLimit;
		}

		if (enable) {
			// SetTvActive is passed as the popup's close callback, so HomeUI can refresh the TV
			// button afterwards.
			PopupManager.Instance.Open<Popup_LuckyChance_TV>(new System.Action(m_homeUi.SetTvActive));
			m_system_voice.Play( 24, SerifVoice.VoiceType.system_voice);
		} else {
			// 回数無しポップアップ
			PopupManager.Instance.Open<Popup_LuckyChance_TV_Inactive>();
		}
	}

	/// <summary>
	/// ログインボーナスタッチコールバック
	/// </summary>
	private void OnPressLoginBonus()
	{
		if (!IsReadyChildren)
		{
			return;
		}

		// 取得済みの場合はリターン
		if(!DB.GetTimeBonusIsEnable( GameClass.eTimeType.LoginBonus)) {
			return;
		}

		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
		// プレゼントで報酬を表示するのでnullしておく
		DB.mAssetData = null;
		// ログインボーナス
		var conn = new ConnectionRequest(CONNECTION_TYPE.PRESENT_LOGIN_BONUS, true);
		// With CALLBACK and this transform as target, the response is handled by
		// OnNetworkCallback, which shows the rewards held in DB.mAssetData.
		conn.postAction = POST_ACTION_TYPE.CALLBACK;
		conn.postTarget = transform;
		// The request sends the current server time as its only input.
		conn.input.Add(TimeManager.serverTime);
		Singleton<NetManager>.Instance.RequestConnection(conn, false);
	}

	/// <summary>
	/// SNSシェアボーナスタッチコールバック
	/// </summary>
	private void OnPressSnsShare()
	{
		if (!IsReadyChildren)
		{
			return;
		}

		// 取得済みの場合はリターン
		if(!DB.GetTimeBonusIsEnable( GameClass.eTimeType.HomeShare)) {
			return;
		}

		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
		// プレゼントで報酬を表示するのでnullしておく
		DB.mAssetData = null;
		// SNSシェアボーナス
		var conn = new ConnectionRequest(CONNECTION_TYPE.PRESENT_SNS_SHARE, true);
		// Same callback routing as the login bonus; the response is handled by OnNetworkCallback.
		conn.postAction = POST_ACTION_TYPE.CALLBACK;
		conn.postTarget = transform;
		conn.input.Add(4);
		Singleton<NetManager>.Instance.RequestConnection(conn, false);

	}

	/// <summary>
	/// ネットワーク通知のコールバック
	/// </summary>
	private void OnNetworkCallback(ConnectionRequest req) {
		// Only the two bonus request types are handled; any other type is ignored.
		switch (req.type) {
		case CONNECTION_TYPE.PRESENT_LOGIN_BONUS:
		case CONNECTION_TYPE.PRESENT_SNS_SHARE:
			GetPopupOpenner.Open ( DB.mAssetData );
			break;
		}
	}

	/// <summary>
	/// ステージ選択時処理
	/// </summary>
	private void OnSelectStage(int _worldId, int _areaId, int _chapterId, int _stageId)
	{
		// 選択したステージの情報をメインシーンに渡す。
		StaticMainGameInputData.worldId = _worldId;
		StaticMainGameInputData.areaId = _areaId;
		StaticMainGameInputData.chapterId = _chapterId;
		StaticMainGameInputData.stageId = _stageId;
		// The StaticMainGameInputData fields are set before the scene change, while this screen is
		// still active.
		Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.MainGame);
	}

	/// <summary>
	/// ビルドワールド検索と初期化
	/// </summary>
	private void FindAndInitializeHomeUi()
	{
		// HomeUI is searched for only once; later calls reuse it but reassign every callback and
		// mark it ready again.
		if (!m_homeUi)
		{
			m_homeUi = TransformUtil.FindComponentChildrenWithSelf<HomeUI>(transform);
		}

		// カメラ設定
		m_homeUi.SetCamera(m_mainCamera);
		m_homeUi.onPressAdventure = OnRequestAdventure;
		m_homeUi.onPressMenu      = OnPressMenu;
		m_homeUi.onPressNotice 	  = OnPressNotice;
		m_homeUi.onPressPresent   = OnPressPresent;
		m_homeUi.onPressGacha 	  = OnPressGacha;
		m_homeUi.onPressEvent     = OnPressEvent;
		m_homeUi.onPressTv        = OnPressTv;
		m_homeUi.onLoginBonus     = OnPressLoginBonus;
		m_homeUi.onShareBonus 	  = OnPressSnsShare;
		m_isReadyHomeUi = true;
	}

    /// <summary>
    /// ステージセレクト作成
    /// </summary>
    private IEnumerator CreateSelectStage()
    {
        bool isLoaded = false;
        // A second call returns at once without loading again or setting m_isReadyStageSelect.
        if (m_selectStageLoadQue != null) { yield break; }
        m_selectStageLoadQue = new ResourceManager.ResourceLoadQue<StageSelect>(
            "Prefabs",
            "StageSelect",
            (StageSelect _asset) => {
                // The instance is parented to this object; OnDestroy destroys it and unloads the
                // prefab through the same queue's path and name.
                m_stageSelect = Instantiate(_asset, transform);
                isLoaded = true;
            });
        Singleton<ResourceManager>.Instance.Load<StageSelect>(m_selectStageLoadQue);
        // Suspends the coroutine until the load callback has created the instance.
        yield return new WaitUntil(() => { return isLoaded; });

        // 最初は非アクティブ
        yield return m_stageSelect.Load();
        // Stage select stays hidden until an adventure request shows it.
        m_stageSelect.gameObject.SetActive(false);
        m_stageSelect.cb_onSelectStage = OnSelectStage;
        m_stageSelect.cb_onPressHome = OnPressHome;
        // Set last, so IsReadyChildren turns true only after the instance is loaded, hidden and
        // wired.
        m_isReadyStageSelect = true;
    }
    /// <summary>
    /// HomeUI is marked ready synchronously in Load, while StageSelect becomes ready only after its
    /// asynchronous load, so it is the later of the two.
    /// </summary>
    private bool IsReadyChildren { get { return m_isReadyHomeUi && m_isReadyStageSelect; } }

    private void OnDestroy()
    {
        // ビルドステージ解放
        if (m_stageSelect != null)
        {
            Destroy(m_stageSelect.gameObject);
            m_stageSelect = null;
        }
        if (m_selectStageLoadQue != null)
        {
            Singleton<ResourceManager>.Instance.UnLoad(m_selectStageLoadQue.GetPath(), m_selectStageLoadQue.GetName());
            m_selectStageLoadQue = null;
        }
    }
    [SerializeField]
    private Canvas menu_ui_canvas;
    [SerializeField]
    private MenuUIView menu_ui;
    private bool m_inner_disable_touch = false;
    /// <summary>
    /// True while the menu is open (m_inner_disable_touch) or while touch is switched off through
    /// m_enable_touch.
    /// </summary>
    public bool isDisableTouch{
        get{ return m_inner_disable_touch || !m_enable_touch; }
    }
    public System.Action OnEncounter;
    public System.Action<eOutReason> OnOutField;
    public System.Action OnChangeDeck;

    private bool m_enable_touch = true;

    private sysTouchController touchController = new sysTouchController(1);

    /// <summary>
    /// The menu prefab is loaded from Resources and instantiated under the serialized canvas, whose
    /// world camera is set to the UI camera first.
    /// </summary>
    public void InitMenu(){
        menu_ui_canvas.worldCamera = Singleton<GameManager>.Instance.GetUICamera();
        menu_ui = UnityEngine.Object.Instantiate( UnityEngine.Resources.Load<MenuUIView> ("Prefabs/Menu"),menu_ui_canvas.transform);

        if (menu_ui) {
            menu_ui.Close();
        }

        // デッキ編成完了
		OnChangeDeck = ()=> {
            OnJobChange();
        };
        
        // OnChangeDeck is assigned above this return, so it exists even when the menu failed to
        // instantiate.
        if(menu_ui == null){
            return;
        }
        menu_ui.onPressClose = ()=>{
            // キャンセル
			SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_CANCEL);
            CloseMenu();
        };
        // Closes the menu before opening the party popup; choosing a deck runs OnChangeDeck, which
        // refreshes the job image and voices.
        menu_ui.onPressParty = ()=>{
            CloseMenu();
            PopupManager.Instance.Open<Popup_PartyChange>(new System.Action<UserData.DeckData>((UserData.DeckData _deck)=>{
                NullCheckUtil.Execute_Action(OnChangeDeck);
            }));
        };
        menu_ui.onPressNotice = ()=>{
            CloseMenu();
            OnPressNotice();
        };
        menu_ui.onPressGift = ()=>{
            CloseMenu();
            OnPressPresent();
        };
        menu_ui.onPressHome = OnRequestGoHome;
        menu_ui.onPressAdventure = OnRequestGoWorldMap;
        menu_ui.onPressGacha = OnRequestGoGacha;
        menu_ui.onPressShop = OnRequestGoShop;
        menu_ui.onPressMap = OnRequestGoTreasure;
        menu_ui.onPressBook = OnRequestGoBook;
        menu_ui.onPressSettings = OnRequestGoSettings;
        menu_ui.onPressHelp = OnRequestGoHelp;
        menu_ui.onPressTools = OnRequestGoTool;
    }
    /// <summary>
    /// m_inner_disable_touch doubles as the menu-open flag, so repeated requests while open play no
    /// sound or voice twice.
    /// </summary>
    private void OpenMenu(){

        if (m_inner_disable_touch) {
            return;
        }

        SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_OK);
        m_system_voice.Play( 5, SerifVoice.VoiceType.system_voice);

        if (menu_ui != null) {
            menu_ui.Open();
        }

        // Set together with hiding the header; CloseMenu reverses both and returns early when the
        // menu is not open.
        m_inner_disable_touch = true;
        // ヘッダーを隠す
        Singleton<GameManager>.Instance.GetHeader().Close();
    }
    private void CloseMenu(){

        if (!m_inner_disable_touch) {
            return;
        }
       
        if (menu_ui != null) {
            menu_ui.Close();
        }

        m_inner_disable_touch = false;
        //　ヘッダーを戻す
        Singleton<GameManager>.Instance.GetHeader().Open();
    }
    /// <summary>
    /// 現在の職業ID
    /// </summary>
    private int m_jobId = -1;
    /// <summary>
    /// 現在の職業を保持する
    /// </summary>
    private void OnJobChange(){
        // m_jobId starts at -1, so the first call applies the current job unless GetDeckJobId
        // itself returns -1; unchanged jobs skip the reload.
        if (m_jobId == DB.GetDeckJobId()) {
            return;
        }
        m_jobId = DB.GetDeckJobId();

        // 現在使っているユニットの画像に変更
        m_homeUi.SetJobUnitImage();

        // A job change restarts the tap countdown and replaces the loaded job voices.
        SetGudeSerifTapCound();
        SetGudeJobVoice();
    }
    /// <summary>
    /// ヘッダーパーティー変更ポップアップを閉じた時のコールバック
    /// </summary>
    public void OnClosedHeaderPartyChangePopup() {
        OnJobChange();
    }

    private void OnRequestUiGoHome() {
    }

    private void OnRequestUiGoBook() {
        Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Book);
    }

    private void OnRequestGoHome(){

		m_system_voice.PlayRandom(
			new List<SoundManager.VOICE_IDS>() {
				SoundManager.VOICE_IDS.VOICE_SYSTEM_HOME1,
				SoundManager.VOICE_IDS.VOICE_SYSTEM_HOME2,
			},
			SerifVoice.VoiceType.system_voice
		);

        // Inside the Home scene only the menu closes; from any other scene this changes scene to
        // Home.
        if (Singleton<SceneManager>.Instance.CurrentScene == SceneManager.eScene.Home) {
            CloseMenu();
        } else {
            Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Home);
        }
    }
    private void OnRequestGoWorldMap() {
		
		m_system_voice.PlayRandom(
			new List<SoundManager.VOICE_IDS>() {
				SoundManager.VOICE_IDS.VOICE_SYSTEM_ADVENTURE1,
				SoundManager.VOICE_IDS.VOICE_SYSTEM_ADVENTURE2,
			},
			SerifVoice.VoiceType.system_voice
		);

        // The menu closes before stage select replaces HomeUI, so the header is reopened first.
        CloseMenu();
        // 世界選択にする
        m_homeUi.gameObject.SetActive(false);
        m_stageSelect.gameObject.SetActive(true);
    }
    private void OnRequestGoGacha(){
        if (Singleton<SceneManager>.Instance.CurrentScene == SceneManager.eScene.Gacha) {
            return;
        }
        Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Gacha);
        // Only the open-menu flag is cleared here; the menu view and the header are left as they
        // are for the scene change.
        m_inner_disable_touch = false;
        
    }
    private void OnRequestGoShop(){
        if (Singleton<SceneManager>.Instance.CurrentScene == SceneManager.eScene.Shop) {
            return;
        }
        Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Shop);
        m_inner_disable_touch = false;
    }
    private void OnRequestGoTool() {
        if(Singleton<SceneManager>.Instance.CurrentScene == SceneManager.eScene.Item) {
            return;
        }
        Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Item);
        m_inner_disable_touch = false;
    }
    private void OnRequestGoTreasure(){
        MenuUICallBackTemplate.RequestGoTreasure(null);
    }
    private void OnRequestGoBook(){
        if (Singleton<SceneManager>.Instance.CurrentScene == SceneManager.eScene.Book) {
            return;
        }
        Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Book);
        m_inner_disable_touch= false;
    }
    private void OnRequestGoSettings(){
        if (Singleton<SceneManager>.Instance.CurrentScene == SceneManager.eScene.Settings) {
            return;
        }
        Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Settings);
        m_inner_disable_touch = false;
    }
    private void OnRequestGoHelp(){
		// A confirmation popup comes first; the help URL opens only on OK and only when its text
		// is not empty.
		s_window_text.Record wt = StaticTextLoader.GetWindowText("WabPageConfirm");
		PopupManager.Instance.CreateCommonPopup(
			wt,
			Popup_Common.eButtonType.OkCancel,
			null,
			null,
			false,
			(_selectOk) => {
				if (_selectOk) {
					string url = StaticTextLoader.GetCommonText("Help_URL");
					if (!string.IsNullOrEmpty(url)) {
						Application.OpenURL(url);
					}
				}
			}
		);
	}

    private void OnEnable()
    {
        touchController.Update();
    }

    private void Update(){
        touchController.Update();
        // Only touch slot 0 drives the menu flick.
        sysTouchController.TouchParam result = touchController.GetActiveTouchParam( 0);

        Update_Menu( result);

		m_system_voice.Update();
    }

    /// <summary>
    /// Countdown of releases on the guide character before it speaks its job line.
    /// </summary>
    int m_gude_tap_count = 0;

    private void Update_Menu( sysTouchController.TouchParam _param){
        // Flicks are ignored while any popup is open, while stage select is visible, or while
        // touch is disabled.
        if (PopupManager.Instance.GetCurrent() != null) {
            return;
        }

        if (m_stageSelect && m_stageSelect.gameObject.activeSelf) {
            return;
        }

        if (!isDisableTouch) {
            // Only leftward movement past the threshold opens the menu, e.g. a threshold of 50: a
            // delta of -60 opens it, -40 or +60 does not.
            if( _param.deltaMoveVec.x < -GameDataWarehouse.MENU_FLICK_LENGTH) {
                OpenMenu();
            }
        }
    }

    [SerializeField]
    private Animator m_gude_anim;
    public void OnPressGude(){
        m_gude_anim.SetBool("Stop", true);
    }

    [SerializeField]
    private TextMeshProUGUI m_serif;
    [SerializeField]
    private Animator m_serifAnimation;
    public void OnReleaseGude(){
        m_gude_anim.SetBool("Stop", false);

        SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_TAP);
        // When sounds are not all loaded the count keeps falling below zero, and the first release
        // after loading completes triggers the line.
        m_gude_tap_count--;

        if (m_gude_tap_count <= 0 && SoundManager.IsLoadedAll) {
            // The line plays, the countdown restarts, the job's text is shown and the serif
            // animation restarts from time 0.
            m_job_voice.Play( DB.GetDeckJobId(), SerifVoice.VoiceType.job_voice);
            SetGudeSerifTapCound();

            m_serif.text = StaticTextLoader.GetJobVoice( DB.GetDeckJobId()).message;
            m_serifAnimation.Play("Serif", 0, 0);
        }

    }
    private SerifVoice m_system_voice = new SerifVoice();
    bool m_voice_readied = false;
    private SerifVoice m_job_voice = new SerifVoice();
    private void SetGudeSerifTapCound(){
        // Integer Random.Range excludes its upper bound, so the countdown is 20 to 29 releases.
        m_gude_tap_count = UnityEngine.Random.Range( 20, 30);
    }
    private void SetGudeJobVoice(){
        // The previous job's voices are unloaded before only the current deck job's voice is
        // readied.
        m_job_voice.UnloadAll();
        m_job_voice.StartReadyJobVoices(new List<int>() {
            DB.GetDeckJobId(),
        });
    }
}
