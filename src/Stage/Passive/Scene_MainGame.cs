/*
 * Runs one stage run by switching between a field map, a battle view and a scout roulette, with a
 * queue of scene animations in between. Load finds or creates the four managers and routes their
 * events to handlers here. Init loads stage progress, or starts it with a server request, and then
 * prepares the field, battle, voices and music. After that, control passes in a loop: a manager
 * event queues an animation, and OnSceneAnimationEnd answers each finished animation by switching
 * views, starting play or sending a server request. Each request stores its completion action
 * under its connection type, and the network callbacks run that action once and then clear it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Scene_MainGame : SceneBase
{
	//FieldManagerが入っています
	[SerializeField] private FieldManager fieldManager;

	//BattleManagerが入ります
	[SerializeField] private BattleManager battleManager;

	//Rouletteが入ります
	[SerializeField] private RouletteManager rouletteManager;

	//シーン演出
	[SerializeField] private MainGameSceneEff mainGameSceneEff;

	/// <summary>
	/// Holds the voices of the current stage's enemies and party. OnChangeDeck reloads it, and
	/// Update advances it every frame.
	/// </summary>
	private SerifVoice m_serifVoice = new SerifVoice();

	/// <summary>
	/// Used only to preload the shared battle system voices during Load.
	/// </summary>
	private SerifVoice m_systemVoice = new SerifVoice();

	//ヘッダー
	private IHeaderView m_header;

	//ステージ更新中フラグ
	private bool m_isUpdatingStage;

	//初見ステージフラグ
	private bool m_isFirstViewStage;

	//終了時の選択状態(クリア演出に移った段階で再生する)
	private FieldClear.eSelectType m_clearedState;

	//終了時の理由(クリア演出に移った段階で再生する)
	private FieldManager.eOutReason m_outReason = FieldManager.eOutReason.Map;

	// 使ったアイテムを表示する従来のメソッドでは戦闘に使うアイテムの更新がフィールド側の使用の後になるため
	// フィールドで使用したアイテムを保存しておくクラスを変数に持たせておく
	private StageUsedItem m_usedItem = new StageUsedItem();

	// 現在の敵や出現予定の敵の状態を保存しておくクラス
	private StageEnemyProgressModel m_stageEnemyProgressModel = new StageEnemyProgressModel();

	// 戦闘に使うアイテムの使用可否判定クラス
	private BattleUseItemChecker m_itemCheckCallBack;

	// 通信終了時に呼び出す命令を通信ID単位で保持しておく辞書
	private Dictionary<CONNECTION_TYPE, Action> m_onEndNetWork = new Dictionary<CONNECTION_TYPE, Action>
	{
		{ CONNECTION_TYPE.BEGIN_STAGE, null },
		{ CONNECTION_TYPE.UPDATE_STAGE, null },
		{ CONNECTION_TYPE.FINISH_STAGE, null },
		{ CONNECTION_TYPE.GET_FIELD_BOX, null },
		{ CONNECTION_TYPE.USE_FIELD_ITEM, null },
		{ CONNECTION_TYPE.REVIVAL_STAGE, null }
	};

	// 通信キャンセル時に呼び出す命令を通信ID単位で保持しておく辞書
	private Dictionary<CONNECTION_TYPE, Action> m_onCancelEndNetWork = new Dictionary<CONNECTION_TYPE, Action>
	{
		{CONNECTION_TYPE.BEGIN_STAGE, null },
		{ CONNECTION_TYPE.UPDATE_STAGE, null },
		{ CONNECTION_TYPE.FINISH_STAGE, null },
		{ CONNECTION_TYPE.GET_FIELD_BOX, null },
		{ CONNECTION_TYPE.USE_FIELD_ITEM, null },
		{ CONNECTION_TYPE.REVIVAL_STAGE, null }
	};

	// フィールド音楽
	private SoundManager.BGM_IDS m_fieldBgmId = SoundManager.BGM_IDS.NONE;

	// ボス戦音楽
	private SoundManager.BGM_IDS m_bossBgmId = SoundManager.BGM_IDS.NONE;

	/// <summary>
	/// Order matters here. The four managers must be found or created before their own Load runs,
	/// and all callbacks are wired only after every Load has finished. At the end, all three
	/// gameplay managers are left inactive, and Init turns the field back on.
	/// </summary>
	public override IEnumerator Load()
	{
		yield return base.Load();
		yield return SetFieldManager();
		yield return SetBattleManager();
		yield return SetMainGameEff();
		yield return SetRouletteManager();
		if (battleManager != null)
		{
			battleManager.gameObject.SetActive(false);
		}
		// The checker gets SumUsedItems as a delegate, not a snapshot. Its item checks therefore
		// see the items used on the field and in the roulette that have not yet been sent to the
		// server.
		this.m_itemCheckCallBack = new BattleUseItemChecker(this.battleManager, new Func<List<UserData.UserItem>>(this.SumUsedItems));
		yield return this.fieldManager.Load();
		yield return this.battleManager.Load();
		yield return this.mainGameSceneEff.Init();
		yield return rouletteManager.Load();
		rouletteManager.SetCamera(Singleton<GameManager>.Instance.GetUICamera());

		//フィールド動作コールバック登録
		this.fieldManager.OnEncounter = new Action(OnEncounter);
		// Deck changes from the field never count as the first setup, so the party is rebuilt with
		// _isInit false.
		this.fieldManager.OnChangeDeck = delegate()
		{
			this.OnChangeDeck(false);
		};
		this.fieldManager.OnFinishField = new Action<FieldClear.eSelectType>(OnFinishStage);
		this.fieldManager.OnOutField = new Action<FieldManager.eOutReason>(OnOutStage);
		this.fieldManager.OnUseRequestBoxOpen = new Action<int, Action>(this.StartConnectionOpenBox);
		// The field and the battle both get the same m_usedItem instance. Items used in either
		// place collect in one store until an update, revival or finish request drains it.
		this.fieldManager.RequestGetStageUseItem = (() => this.m_usedItem);
		this.fieldManager.RequestUseItem_NotAdaptionOnField = new Func<int, int, bool>(RequestUseItem_NotAdaptionOnField);
		this.fieldManager.RequestUseItem_AdaptionOnField = new Action<int, Action, Action>(RequestUseFieldItem);
		this.fieldManager.RequestActiveEnemy = new Func<UserData.StageEnemy>(ActiveEnemy);
		this.fieldManager.OnEndUseItemEffect = new Action(this.OnEndFieldItemEffect);
		fieldManager.RequestUseItem_Checker = delegate()
		{
			return this.m_itemCheckCallBack;
		};
		fieldManager.OnGiveUpField = OnRequestGiveUp;
		// The progress model reads the field's encounter model, so both work from the same
		// encounter data.
		this.m_stageEnemyProgressModel.EncounterModel = this.fieldManager.MapEncounterModel;

		//シーン演出動作コールバック登録
		this.mainGameSceneEff.OnAnimationEnd = new Action<MainGameSceneEff.eAnimationType>(OnSceneAnimationEnd);

		//戦闘動作コールバック登録
		this.battleManager.OnFinish = new Action<bool>(OnFinishBattle);
		this.battleManager.OnSelectScout = new Action<bool>(OnSelectScoutBattle);
		this.battleManager.OnEscape = new Action<bool>(this.OnPlayerEscapeBattle);
		this.battleManager.OnEscapeEnemy = new Action(this.OnEnemyEscape);
		this.battleManager.OnVoice = new BattleManager.PlayUnitVoice(this.OnVoice);
		this.battleManager.OnEnemyKilled = new Action(this.OnEnemyKilled);
		this.battleManager.RequestGetStageUseItem = (() => this.m_usedItem);
		this.battleManager.RequestRevival = new Action<GameClass.eRevivalPlan>(OnSelectedRequestRevival);
		this.battleManager.RequestUseItem_Checker = delegate()
		{
			return this.m_itemCheckCallBack;
		};
		this.battleManager.OnOtherVoice = new Action<int, int>(OnOtherVoice);

		//ルーレット動作コールバック登録
		rouletteManager.OnSuccess += OnSuccessRoulette;
		rouletteManager.OnHappen += OnHappenRoulette;
		rouletteManager.OnFail += OnFailRoulette;
		rouletteManager.OnEnd += OnEndRoulette;
		rouletteManager.OnChangeDeck += delegate()
		{
			this.OnChangeDeck(false);
		};

		this.m_header = Singleton<GameManager>.Instance.GetHeader();

		//バトル中の汎用ボイスを使用する場合はロード済みにしておく
		this.m_systemVoice.StartReadyBattleSystemVoices();

		//各Managerへのフィールド参照を解除してからオフにする
		GameObjectUtil.SetActiveWhenNeeded(this.fieldManager.gameObject, false);
		// Deactivation happens only after all callbacks are wired and each manager's Load has
		// completed.
		GameObjectUtil.SetActiveWhenNeeded(this.battleManager.gameObject, false);
		GameObjectUtil.SetActiveWhenNeeded(this.rouletteManager.gameObject, false);

		Debug.Log("ロード終了");
	}

	/// <summary>
	/// Prepares a fresh stage run. If there is no stage progress, BEGIN_STAGE is sent and the field
	/// data is preloaded while the reply is pending. Anything that depends on the returned progress
	/// waits for it. If a stage id or the progress is missing, Init changes scene and stops.
	/// </summary>
	public override IEnumerator Init()
	{
		// NOTE: EffectManager.PreLoadLongRangeEffectData経由で読み込む方針に変更したため
		//       すべての発動可能な反撃や必殺技を読み込んで管理するリソースを使用しない
		DB.mAssetData = null;

		// 通常フィールド画面に戻ったタイミングでボスSEロードを解放
		var bossSeList = StaticTextLoader.GetSeTypeData(SoundManager.SE_TYPE.SE_TYPE_BOSS);
		// Boss sound effects loaded for a previous boss map are released here. The boss block near
		// the end of Init loads them again only if this stage's boss is alive.
		foreach (var bossSe in bossSeList)
		{
			SoundManager.UnLoadSe((SoundManager.SE_IDS)bossSe.id);
		}

		// 広告OFF
		BannerManager.Instance.SetFooterBannerActive(false, BannerManager.eAD_TYPE.UNKNOWN);

		// The battle view is off and the field is on but locked. Input stays locked until the
		// Start_MainGame animation ends and unlocks it.
		GameObjectUtil.SetActiveWhenNeeded(battleManager.gameObject, false);
		GameObjectUtil.SetActiveWhenNeeded(fieldManager.gameObject, true);
		fieldManager.LockEncounterInput();
		m_isFirstViewStage = false;

		yield return base.Init();

		// 未進行ステージを指定された状態なら進行開始通信(クリア時)
		// 進行ステージ進行開始時はステージの初見性確認は不要
		bool beginStageMode = false;
		var waitBeginStage = false;
		// A null progress means no run is in progress yet. The stage id from
		// StaticMainGameInputData must be positive; otherwise the player is sent back to the Title
		// scene.
		if (DB.mUserStageProgress == null)
		{
			if (StaticMainGameInputData.stageId <= 0)
			{
				Debug.LogError("進行ステージが未指定です。");
				Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Title);
				yield break;
			}

			beginStageMode = true;
			waitBeginStage = true;
			// The request runs as a separate coroutine, so PreInit_Field below loads at the same
			// time. waitBeginStage turns false only on a successful reply.
			StartCoroutine(Connection_BeginStage(() => waitBeginStage = false));
		}

		// 進行ステージがNULLの時にDB.GetStageData(stageId)するとクラッシュするためここで判定
		var stageId = beginStageMode
			        ? StaticMainGameInputData.stageId
			        : DB.mUserStageProgress.stageId;
		// Progress that is being resumed can still carry a stage id of zero or less. Such a run
		// goes to Title before DB.GetStageData is reached.
		if (stageId <= 0)
		{
			Debug.LogError("進行ステージが未指定です。");
			Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Title);
			yield break;
		}

		// マスター情報
		var stageData = DB.GetStageData(stageId);
		var stageText = StaticTextLoader.GetStageText(stageId);
		var areaText = StaticTextLoader.GetAreaText(stageData.areaId);
		var chapterText = StaticTextLoader.GetChapterText(stageData.chapterId);

		// フィールド準備(エンカウント以外の読み込み)
		yield return PreInit_Field(stageId, areaText.name, chapterText.id_num, stageText.id_num);

		// ここから下で兵科や兵長などの更新情報を通信で受信してくるため受信してくるまでステータス反映処理を回さない
		yield return new WaitWhile(() => waitBeginStage);

		// Even after BEGIN_STAGE, the progress can still be null; in that case the run goes to
		// Home instead of Title.
		if (DB.mUserStageProgress == null)
		{
			Debug.LogError("ステージデータがNULLです。");
			Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Home);
			yield break;
		}

		// The saved step count is copied into the field before FinInit_Field builds the visible
		// field.
		fieldManager.stepCount = DB.mUserStageProgress.numberOfStep;

		// フィールド最終準備
		yield return FinInit_Field();

		// 新進行情報からステージ情報を取得
		UserData.StageEnemy[] _enemies = DB.GetStageEnemies();

		//ボイスの読み込みが完了したか
		var voiceReadied = false;
		// The ready callback is registered before Init_Battle. Init_Battle calls OnChangeDeck,
		// which starts the voice loads that later fire this callback.
		m_serifVoice.cb_onReadiedVoices = () =>
		{
			voiceReadied = true;
		};

		battleManager.SetBackground(stageText.background_id);

		// フィールド画面に出現させるエネミーの進行上の位置を示すインデックスの初期化
		m_stageEnemyProgressModel.ActiveIndex = m_stageEnemyProgressModel.GetDefaultActiveIndex();
		m_stageEnemyProgressModel.UpdateCurrentIndexData();

		Init_Battle(_enemies);

		//ヘッダーの初期化
		if (this.m_header != null)
		{
			this.m_header.SetNP(this.battleManager.GetPartyHpNormalized());
			this.m_header.ShowNP();
			this.m_header.Open();
		}

		//フィールドデータの初期化
		this.fieldManager.IsClearedStage = DB.IsClearedStage(stageId);
		this.fieldManager.MangaId = stageText.first_clear_manga_id;
		this.fieldManager.IsFirstViewStage = this.m_isFirstViewStage;
		this.fieldManager.SetBossAlive(DB.IsStageBossAlive());

		//ステージ用ボイスの読み込み
		yield return new WaitUntil(() => voiceReadied);

		// フィールドBGMとボスBGMの確保
		var newFieldBgmId = (SoundManager.BGM_IDS)stageText.field_bgm_id;
		var newBossBgmId = (SoundManager.BGM_IDS)stageText.boss_bgm_id;
		// If the field music id is the same as the one already held, nothing is loaded again. For
		// example, if NONE was held and the stage gives id 12, nothing is released and 12 is
		// loaded.
		if (newFieldBgmId != m_fieldBgmId)
		{
			// フィールドBGMは変わっていたら差し替える(どんな場合でも必ず変化する)
			if (m_fieldBgmId != SoundManager.BGM_IDS.NONE)
			{
				// 入っていたら解放する
				SoundManager.UnLoadBgm(m_fieldBgmId);
			}

			SoundManager.LoadBgm(newFieldBgmId);
			m_fieldBgmId = newFieldBgmId;
		}

		// 変わっていたらかつなにか入っていれば差し替える
		if (newBossBgmId != SoundManager.BGM_IDS.NONE)
		{
			if (newBossBgmId != m_bossBgmId)
			{
				if (m_bossBgmId != SoundManager.BGM_IDS.NONE)
				{
					// 入っていたら解放する
					SoundManager.UnLoadBgm(m_bossBgmId);
				}

				SoundManager.LoadBgm(newBossBgmId);
				m_bossBgmId = newBossBgmId;
			}
		}
		else
		{
			// もしボスBGMが入っていたらなしに変える
			if (m_bossBgmId != SoundManager.BGM_IDS.NONE)
			{
				// 入っていたら解放する
				SoundManager.UnLoadBgm(m_bossBgmId);
			}

			m_bossBgmId = SoundManager.BGM_IDS.NONE;
		}

		// When the boss is alive, its animation sound effects are loaded. If another unit's sound
		// set is listed for the boss, the sounds are taken from that unit instead; a value of 0
		// means no substitution.
		if (DB.IsStageBossAlive())
		{
			// ステージがボス戦マップだった場合は常時再生アニメーションを再生させるため常時アニメSE情報を持ってくる
			// 最後にいるんだからbossはボスで確定
			var bossId = DB.GetBossEnemyId();
			var sameSoundId = StaticTextLoader.GetSameSoundBossInfo(bossId);
			if (sameSoundId != 0)
			{
				// 同じ音が鳴るやつ（主人公など）だったら対象を置き換える
				bossId = sameSoundId;
			}
			var enemyPersonalSets = StaticTextLoader.GetPersonalAnimSeInfos(bossId);
			foreach (var set in enemyPersonalSets)
			{
				SoundManager.LoadSe((SoundManager.SE_IDS) set.sound_id);
			}
			var unitAnimeSets = StaticTextLoader.GetCommonAnimSeInfos(bossId);
			foreach (var set in unitAnimeSets)
			{
				SoundManager.LoadSe((SoundManager.SE_IDS) set.sound_id);
			}
		}

		// This polls every frame until SoundManager reports that every queued load, including the
		// music and the boss effects, has finished.
		while (!SoundManager.IsLoadedAll)
		{
			yield return null;
		}

		// Cell events are checked only once the field, battle, voices and sounds are all ready.
		this.fieldManager.ForceCheckCellEvent();

		mainGameSceneEff.SetStageDatas(stageData, areaText, chapterText, stageText);
	}

	/// <summary>
	/// Locks field input, reports the stage result Out through FINISH_STAGE, and goes to Home only
	/// after the server replies successfully.
	/// </summary>
	private void OnRequestGiveUp()
	{
		fieldManager.LockEncounterInput();
		StartConnectionFinishStage(GameClass.eStageResult.Out, () =>
		{
			// ホーム画面に変化する
			Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Home);
		});
	}

	/// <summary>
	/// The map is shown with the enemy HP kept (true), since Init has just set it from the saved
	/// progress. The queued Start_MainGame animation later unlocks input and starts the field.
	/// </summary>
	public override void OnEndFadeIn()
	{
		//フィールド演出
		this.ChangeToMap(true);
		this.mainGameSceneEff.AddQue(MainGameSceneEff.eAnimationType.Start_MainGame);
		this.fieldManager.LockEncounterInput();
		base.OnEndFadeIn();
	}

	/// <summary>
	/// 戦闘データの初期化
	/// </summary>
	/// <param name="_enemies"></param>
	private void Init_Battle(UserData.StageEnemy[] _enemies)
	{
		// This runs first so that the party, and the voices for the current enemies, exist before
		// the enemy and the HP values are applied.
		this.OnChangeDeck(true);

		// With no enemy list, the battle gets a null enemy; otherwise the enemy is taken from the
		// active index in the progress model.
		if (_enemies == null)
		{
			this.battleManager.SetEnemyWithBackground(null);
		}
		else
		{
			ChangeBattleEnemy();
		}
		// This reads DB.mUserStageProgress directly. Init reaches this point only after confirming
		// that it is not null.
		this.rouletteManager.IsTutorial = DB.mUserStageProgress.isFirstStage;
		// このタイミングで取る理由は、ルーレットハプニング取得のための情報が変わるため(主に兵長倍率)
		this.rouletteManager.ChangeUnit(this.battleManager.GetEnemyParam());

		// Effect data is preloaded for every enemy that has not yet been dealt with, as chosen by
		// GetLoadPreLoadAllEffectID.
		this.battleManager.StartPreLoadLongRangeEffectData(GetLoadPreLoadAllEffectID());

		this.battleManager.SetPartyHpNormalized(DB.GetStageNormalizedPlayerHp());
		this.battleManager.SetShieldPowerNormalized(DB.GetStageNormalizedShieldHp());
		this.battleManager.SetSkillPoints(DB.GetStageUnitSkillPoints());
	}

	#region ステージの演出処理

	#region フィールド演出前するかしないの通知

	/// <summary>
	/// ステージクリアを伝達
	/// </summary>
	/// <param name="_type"></param>
	private void OnFinishStage(FieldClear.eSelectType _type)
	{
		// The choice is only stored here. It is acted on by SwitchClearedExec after the
		// Field_Clear animation and a successful FINISH_STAGE reply.
		this.m_clearedState = _type;

		//演出キュー追加
		this.mainGameSceneEff.AddQue(MainGameSceneEff.eAnimationType.Field_Clear); // 演出は「進捗を返してから→ＯＫだったら演出に行く」ように変更
	}

	/// <summary>
	/// ステージ終了(逃げたり満タン状態で諦めた)を伝達
	/// </summary>
	/// <param name="_reason"></param>
	private void OnOutStage(FieldManager.eOutReason _reason)
	{
		// アイテム満タン状態でアイテム使用失敗するとこに来る
		this.m_outReason = _reason;

		//演出キュー追加
		this.mainGameSceneEff.AddQue(MainGameSceneEff.eAnimationType.Field_Out);
	}

	#endregion

	#region フィールド演出終了後

	/// <summary>
	/// Runs as the success callback of the FINISH_STAGE request that is sent when the Field_Clear
	/// animation ends.
	/// </summary>
	private void OnFinishedStageAndAnimation()
	{
		this.SwitchClearedExec();
	}

	/// <summary>
	/// Called directly when the Field_Out animation ends. No server request is made on this path.
	/// </summary>
	private void OnOutStageAndAnimation()
	{
		this.SwitchOutExec();
	}


	private void SwitchClearedExec()
	{
		// Next, Prev and Retry all look up the stage id from StaticMainGameInputData, and Map goes
		// straight to Home. Any other value throws.
		switch (this.m_clearedState)
		{
			default:
				throw new ArgumentOutOfRangeException();
			case FieldClear.eSelectType.Map:
				Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Home);
				break;
			case FieldClear.eSelectType.Next:
				GameData.StageData nextStageData = DB.GetNextStageData(StaticMainGameInputData.stageId);
				ClearWithGotoDifferentStage(nextStageData);
				break;
			case FieldClear.eSelectType.Prev:
				GameData.StageData prevStageData = DB.GetPrevStageData(StaticMainGameInputData.stageId);
				ClearWithGotoDifferentStage(prevStageData);
				break;
			case FieldClear.eSelectType.Retry:
				GameData.StageData retryStageData = DB.GetStageData(StaticMainGameInputData.stageId);
				ClearWithGotoDifferentStage(retryStageData);
				break;
		}
	}

	private void SwitchOutExec()
	{
		// Only Book, Gacha and Shop lead to their own scenes. Map, Home, Treasure, Setting and
		// Help all lead to Home. Any other value throws.
		switch (this.m_outReason)
		{
			case FieldManager.eOutReason.Home:
				Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Home);
				break;
			case FieldManager.eOutReason.Map:
				Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Home);
				break;
			case FieldManager.eOutReason.Book:
				Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Book);
				break;
			case FieldManager.eOutReason.Gacha:
				Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Gacha);
				break;
			case FieldManager.eOutReason.Shop:
				Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Shop);
				break;
			case FieldManager.eOutReason.Treasure:
				Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Home);
				break;
			case FieldManager.eOutReason.Setting:
				Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Home);
				break;
			case FieldManager.eOutReason.Help:
				Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Home);
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// Reloads this scene for another stage. If there is no such stage, for example Next from the
	/// last stage, the player goes to Home.
	/// </summary>
	private void ClearWithGotoDifferentStage(GameData.StageData _stageData)
	{
		// ステージがNULLの時
		if (_stageData == null)
		{
			Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Home);
			return;
		}

		// ステージが次の場合は現在のステージ情報を再セットしてメインゲームへ(自分自身が次のシーンになる)
		StaticMainGameInputData.worldId    = _stageData.worldId;
		StaticMainGameInputData.areaId     = _stageData.areaId;
		StaticMainGameInputData.chapterId  = _stageData.chapterId;
		StaticMainGameInputData.stageId    = _stageData.stageId;
		Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.MainGame);
		return;
	}

	#endregion
	#endregion

	/// <summary>
	/// Returns true (blocking the popup) when the field manager is missing or destroyed, touch is
	/// disabled, or the field is inactive because the battle or roulette view is showing.
	/// </summary>
	public override bool ShouldNotOpenHeaderPurchasePopup()
	{
		return !fieldManager
			|| fieldManager.isDisableTouch
			|| !fieldManager.gameObject.activeInHierarchy;
	}

	/// <summary>
	/// Uses the same three conditions as the purchase popup check.
	/// </summary>
	public override bool ShouldNotOpenHeaderPartyChangePopup()
	{
		return !fieldManager
			|| fieldManager.isDisableTouch
			|| !fieldManager.gameObject.activeInHierarchy;
	}

	/// <summary>
	/// Closing the party change popup rebuilds the party and the voices through the same path as a
	/// deck change on the field.
	/// </summary>
	public override void OnClosedHeaderPartyChangePopup()
	{
		OnChangeDeck(false);
	}

	/// <summary>
	/// 編成が変更された時に呼ばれる
	/// </summary>
	public void OnChangeDeck(bool _isInit)
	{
		// 編成関係
		var deckJobId = DB.GetDeckJobId();
		var deckUnitIds = DB.GetDeckUnitIds();

		var job = DB.GetJobUnitData(deckJobId);
		var unitList = new List<GameData.UnitData>();
		if (deckUnitIds != null)
		{
			// A null unit id list gives an empty party array, not a null one.
			foreach (var deckUnitId in deckUnitIds)
			{
				unitList.Add(DB.GetUnitData(deckUnitId));
			}
		}

		this.battleManager.SetParty(job, unitList.ToArray(), _isInit);

		// ボイスは現在のステージのエネミーのモノを常に用意
		this.m_serifVoice.UnloadAll();

		var enemyList = DB.GetStageEnemies();
		var enemyIdList = new List<int>();
		var otherSerifList = new List<s_unit_other_voice.Record>();
		for (var n = 0; enemyList != null && n < enemyList.Length; ++n)
		{
			var enemyId = enemyList[n].enemyId;
			// Each enemy id is replaced by its sound-sharing unit when one is listed (a nonzero
			// value), so both its voices and its other voices come from that unit.
			var voiceSameSoundBossId = enemyId;
			var voiceSameSoundBossInfo = StaticTextLoader.GetSameSoundBossInfo(enemyId);
			if (voiceSameSoundBossInfo != 0)
			{
				// 同じ音が鳴るやつ(主人公など)だったら対象を置き換える
				voiceSameSoundBossId = voiceSameSoundBossInfo;
			}
			enemyIdList.Add(voiceSameSoundBossId);

			var otherVoiceDataSet = StaticTextLoader.GetUnitOtherVoices(voiceSameSoundBossId);
			// Extra voice records are gathered across all enemies, and StartReadyUnitOtherVoices
			// is called only if at least one exists.
			if (otherVoiceDataSet.Count > 0)
			{
				otherSerifList.AddRange(otherVoiceDataSet);
			}
		}

		m_serifVoice.StartReadyUnitVoices(enemyIdList);
		// if this not null or empty
		if (otherSerifList.Count > 0)
			m_serifVoice.StartReadyUnitOtherVoices(otherSerifList);
		// Temporary voices are always prepared, because OnVoice can pick them for any enemy that
		// is not a boss.
		m_serifVoice.StartReadyAllTempVoices();
	}

	#region ネットワーク関係

	/// <summary>
	/// Turns the callback-based BEGIN_STAGE request into a coroutine that finishes only after the
	/// success reply. A cancelled request never clears the wait flag.
	/// </summary>
	private IEnumerator Connection_BeginStage(Action _onSuccessEnd = null)
	{
		var waitBeginStageConnection = true;
		StartConnectionBeginStage(() => waitBeginStageConnection = false);
		yield return new WaitWhile(() => waitBeginStageConnection);
		_onSuccessEnd.Execute_Action();
	}

	/// <summary>
	/// ステージの開始要求
	/// </summary>
	private void StartConnectionBeginStage(Action _onSuccessEnd)
	{
		// The first-view flag is taken from the local clear state before the server starts the
		// stage. Init later hands it to the field.
		m_isFirstViewStage = DB.GetUserStageState(StaticMainGameInputData.stageId) == GameClass.eStageClearState.New;
		var _data = new ConnectionRequest(CONNECTION_TYPE.BEGIN_STAGE, false);

		_data.postAction = POST_ACTION_TYPE.CALLBACK;
		_data.input.Add(StaticMainGameInputData.stageId);
		_data.postTarget = this.transform;
		Singleton<NetManager>.Instance.RequestConnection(_data, false);

		// Delegate.Combine appends instead of replacing, so every action registered for
		// BEGIN_STAGE before the reply runs when it arrives.
		this.m_onEndNetWork[CONNECTION_TYPE.BEGIN_STAGE] =
			(Action)Delegate.Combine(this.m_onEndNetWork[CONNECTION_TYPE.BEGIN_STAGE], _onSuccessEnd);
	}

	/// <summary>
	/// Saves the current battle state to DB and sends UPDATE_STAGE. The receiving side depends on
	/// the order of the input values: step, player HP, shield HP, skill points JSON, enemy index
	/// data, enemy id, enemy state, roulette result, a soon-encounter flag as 1 or 0, and the used
	/// items JSON.
	/// </summary>
	private void StartConnectionUpdateStage(Action _onSuccessEnd, GameClass.eRouletteResult _result = GameClass.eRouletteResult.None)
	{
		// 先に
		var usedItems = GetAndResetSumUsedItems();

		// The enemy HP is stored as 0 here, while the revival request keeps the enemy's real HP.
		DB.SetStagePlayerHp(this.battleManager.GetPartyHpNormalized());
		DB.SetStageShieldHp(this.battleManager.GetShieldPowerNormalized());
		DB.SetStageEnemyHp(0.0f);
		
		DB.SetStageUnitSkillPoints(battleManager.GetDeckUnitIds(), battleManager.GetDeckUnitSkillPoints());
		
		// 現在のエネミーの状況によってどうなるかで処理変えますが
		var enemyData = DB.GetEnemyData(ActiveEnemy().enemyId);
		DB.AddEncounterUnit(enemyData.unitId);

		var _data = new ConnectionRequest(CONNECTION_TYPE.UPDATE_STAGE, false);
		_data.postAction = POST_ACTION_TYPE.CALLBACK;
		_data.input.Add(this.fieldManager.stepCount);
		_data.input.Add(DB.GetStageNormalizedPlayerHp_Server());
		_data.input.Add(DB.GetStageNormalizedShieldHp_Server());
		_data.input.Add(MiniJsonWrapper.ToJson(this.battleManager.GetSkillPointsWithPlaying()));
		_data.input.Add(this.m_stageEnemyProgressModel.EnemyIndexActiveData);
		// 元データ(DB.mUserStageProgress)の現在のエネミーが更新される前に受けて
		// 次のエネミーにするか、死亡させるかなどへの判断に使う
		_data.input.Add(this.ActiveEnemy().enemyId);
		// Callers such as OnClearAnyBattle and the roulette handlers set the active enemy's state
		// before calling this. OnCancelRoulette instead sets ScoutCancel only after the reply.
		_data.input.Add((int)this.ActiveEnemy().enemyState);
		_data.input.Add(_result);
		_data.input.Add(this.m_stageEnemyProgressModel.IsSoonEncounterActiveData ? 1 : 0);
		_data.input.Add(MiniJsonWrapper.ToJson(usedItems));
		_data.postTarget = this.transform;
		Singleton<NetManager>.Instance.RequestConnection(_data, false);

		// The result is copied into a local so that the lambda captures this call's value.
		var rouletteResult = _result;
		this.m_onEndNetWork[CONNECTION_TYPE.UPDATE_STAGE] =
			(Action)Delegate.Combine(this.m_onEndNetWork[CONNECTION_TYPE.UPDATE_STAGE], new Action(()=>
			{
				// The flag is combined with |=, so once it is true it stays true. For example, a
				// Success result with exactly 4 user units sets it; a Failed result, or 5 units,
				// leaves it unchanged.
				fieldManager.IsTriggeredGetTutorialGetUnit |= rouletteResult == GameClass.eRouletteResult.Success && DB.mUserUnit != null && DB.mUserUnit.Length == 4;
				_onSuccessEnd.Execute_Action();
			}));
	}

	/// <summary>
	/// Like the update request, but the enemy's current HP is kept, the revival plan is sent first,
	/// and isAnimFlag is set. On success it runs the given continuation, which is
	/// battleManager.ContinueRevival when called from OnSelectedRequestRevival.
	/// </summary>
	private void StartConnectionRevivalStage(GameClass.eRevivalPlan _plan, Action _onSuccessEnd)
	{
		DB.SetStagePlayerHp(this.battleManager.GetPartyHpNormalized());
		DB.SetStageShieldHp(this.battleManager.GetShieldPowerNormalized());
		DB.SetStageEnemyHp(this.battleManager.GetEnemyHpNormalized());
	
		DB.SetStageUnitSkillPoints(this.battleManager.GetDeckUnitIds(), this.battleManager.GetDeckUnitSkillPoints());

		// 現在のエネミーの状況によってどうなるかで処理変えますが
		var enemyData = DB.GetEnemyData(ActiveEnemy().enemyId);
		DB.AddEncounterUnit(enemyData.unitId);

		// 先に
		var usedItems = GetAndResetSumUsedItems();

		var _data = new ConnectionRequest(CONNECTION_TYPE.REVIVAL_STAGE, false);
		_data.postAction = POST_ACTION_TYPE.CALLBACK;
		_data.input.Add((int)_plan);
		_data.input.Add(this.fieldManager.stepCount);
		_data.input.Add(DB.GetStageNormalizedEnemyHp_Server());
		_data.input.Add(DB.GetStageNormalizedPlayerHp_Server());
		_data.input.Add(DB.GetStageNormalizedShieldHp_Server());
		_data.input.Add(MiniJsonWrapper.ToJson(battleManager.GetSkillPointsWithPlaying()));
		_data.input.Add(MiniJsonWrapper.ToJson(usedItems));
		_data.isAnimFlag = true;
		_data.postTarget = this.transform;
		Singleton<NetManager>.Instance.RequestConnection(_data, false);

		this.m_onEndNetWork[CONNECTION_TYPE.REVIVAL_STAGE] =
			(Action)Delegate.Combine(this.m_onEndNetWork[CONNECTION_TYPE.REVIVAL_STAGE], new Action(()=>
			{
				_onSuccessEnd.Execute_Action();
			}));
	}
	
	/// <summary>
	/// ステージ終了通信
	/// </summary>
	/// <param name="_result"></param>
	/// <param name="_onSuccessEnd">成功時のコールバック</param>
	private void StartConnectionFinishStage(GameClass.eStageResult _result, Action _onSuccessEnd)
	{
		// Here the active enemy may be null, for example after every enemy has been passed, and
		// the encounter record is then skipped.
		var _enemyData = this.ActiveEnemy();
		if (_enemyData != null)
		{
			// 現在のエネミーの状況によってどうなるかで処理変えますが
			var enemyData = DB.GetEnemyData(_enemyData.enemyId);
			DB.AddEncounterUnit(enemyData.unitId);
		}

		// 先に
		var usedItems = GetAndResetSumUsedItems();

		var _data = new ConnectionRequest(CONNECTION_TYPE.FINISH_STAGE, false);
		_data.postAction = POST_ACTION_TYPE.CALLBACK;
		_data.postTarget = this.transform;
		_data.input.Add((int)_result);
		_data.input.Add(MiniJsonWrapper.ToJson(usedItems));
		_data.isAnimFlag = true;
		Singleton<NetManager>.Instance.RequestConnection(_data, false);

		this.m_onEndNetWork[CONNECTION_TYPE.FINISH_STAGE] =
			(Action)Delegate.Combine(this.m_onEndNetWork[CONNECTION_TYPE.FINISH_STAGE], _onSuccessEnd);
	}

	/// <summary>
	/// 対象の宝箱ボックスアクションを開始を通知
	/// </summary>
	private void StartConnectionOpenBox(int _boxId, Action _onSuccessEnd)
	{
		// The key sound plays as soon as the request is made, before any reply.
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_KEY);

		var _data = new ConnectionRequest(CONNECTION_TYPE.GET_FIELD_BOX, true);
		_data.postAction = POST_ACTION_TYPE.CALLBACK;
		_data.input.Add(this.fieldManager.stepCount);
		_data.input.Add(_boxId);
		_data.postTarget = this.transform;
		Singleton<NetManager>.Instance.RequestConnection(_data, false);

		this.m_onEndNetWork[CONNECTION_TYPE.GET_FIELD_BOX] =
			(Action)Delegate.Combine(this.m_onEndNetWork[CONNECTION_TYPE.GET_FIELD_BOX], _onSuccessEnd);
	}

	/// <summary>
	/// フィールドアイテムの使用を通知
	/// </summary>
	/// <param name="_itemId"></param>
	/// <param name="_onSuccessEnd"></param>
	/// <param name="_onCancelEnd"></param>
	private void StartConnectionUseFieldItem(int _itemId, Action _onSuccessEnd, Action _onCancelEnd)
	{
		var _data = new ConnectionRequest(CONNECTION_TYPE.USE_FIELD_ITEM, false);
		_data.postAction = POST_ACTION_TYPE.CALLBACK;
		_data.input.Add(this.fieldManager.stepCount);
		_data.input.Add(_itemId);
		var item = DB.GetUserItemData(_itemId);
		// The amount is sent only if DB returns a record whose item id matches; otherwise 0 is
		// sent.
		_data.input.Add(item != null && item.itemId == _itemId ? item.amount : 0);
		_data.postTarget = transform;
		Singleton<NetManager>.Instance.RequestConnection(_data, false);

		this.m_onEndNetWork[CONNECTION_TYPE.USE_FIELD_ITEM] =
			(Action)Delegate.Combine(this.m_onEndNetWork[CONNECTION_TYPE.USE_FIELD_ITEM], _onSuccessEnd);
		// Success and cancel actions are both registered. Whichever reply arrives, both callback
		// tables are cleared for this type, so only one of the two actions runs.
		this.m_onCancelEndNetWork[CONNECTION_TYPE.USE_FIELD_ITEM] =
			(Action)Delegate.Combine(this.m_onCancelEndNetWork[CONNECTION_TYPE.USE_FIELD_ITEM], _onCancelEnd);
	}
	#endregion

	/// <summary>
	/// 戦闘とフィールドで使った分のアイテム
	/// </summary>
	/// <returns></returns>
	private List<UserData.UserItem> GetAndResetSumUsedItems()
	{
		// Sums the items first and resets them afterwards. Resetting first would return an empty
		// list.
		var result = SumUsedItems();
		ResetSumUsedItems();
		return result;
	}

	/// <summary>
	/// 戦闘とフィールドで使った分のアイテム
	/// </summary>
	/// <returns></returns>
	private List<UserData.UserItem> SumUsedItems()
	{
		// 直近に使われたアイテムを重複なく取得する
		var dic = new Dictionary<int, UserData.UserItem>();
		if (rouletteManager.UsedItems != null)
			foreach (var item in rouletteManager.UsedItems)
			{
				if (!dic.ContainsKey(item.itemId))
					dic.Add(item.itemId, new UserData.UserItem { itemId = item.itemId, amount = item.itemCount });
				else dic[item.itemId].amount += item.itemCount;
			}

		foreach (var item in m_usedItem.GetArray())
		{
			if (!dic.ContainsKey(item.itemId))
				dic.Add(item.itemId, new UserData.UserItem { itemId = item.itemId, amount = item.itemCount });
			else dic[item.itemId].amount += item.itemCount;
		}

		return dic.Values.ToList();
	}

	private void ResetSumUsedItems()
	{
		// Uses Unity's null check, so a destroyed roulette manager is skipped, while the field
		// store is always cleared.
		if (rouletteManager)
			rouletteManager.ClearUsedItems();
		m_usedItem.Clear();
	}

	/// <summary>
	/// データ読み込みのみ
	/// 演出までの読み込みが完了したタイミングでステータス反映処理を呼ぶ必要があるため演出終了タイミングで反映処理を回す
	/// </summary>
	/// <param name="_stageId"></param>
	/// <returns></returns>
	private IEnumerator PreInit_Field(int _stageId, string _areaName, string _chapterNum, string _stageNum)
	{
		// Input is locked again before PreInit, since the field can be shown while its data is
		// still incomplete.
		fieldManager.LockEncounterInput();
		yield return this.fieldManager.PreInit(_stageId, _areaName, _chapterNum, _stageNum);
	}


	/// <summary>
	/// データ反映して見た目作る
	/// </summary>
	/// <returns></returns>
	private IEnumerator FinInit_Field()
	{
		// The encounter step setup must come after FinInit; the existing note gives the reason.
		yield return this.fieldManager.FinInit();

		// NOTE: コマが表示されないので表示処理が反映された後に呼び出す処理を移動
		// フィールド表示
		this.fieldManager.EncounterStepInitialize();
	}

	/// <summary>
	/// 通信が正常に終了したことを通知
	/// </summary>
	/// <param name="_request"></param>
	private void OnNetworkCallback(ConnectionRequest _request)
	{
		// The action is read first and both slots are cleared before it runs. A callback can then
		// send a new request of the same type and register a new action without it being wiped.
		var _callBack = m_onEndNetWork.GetDataFromDictionary(_request.type);
		m_onEndNetWork.AddOrUpdateDictionary(_request.type, null);
		m_onCancelEndNetWork.AddOrUpdateDictionary(_request.type, null);
		_callBack.Execute_Action();
	}

	/// <summary>
	/// 通信が中断されたことを通知
	/// </summary>
	/// <param name="_request"></param>
	private void OnCancelNetworkCallback(ConnectionRequest _request)
	{
		// Mirrors the success path. It runs only the cancel action and clears both tables for the
		// type.
		var _callBack = m_onCancelEndNetWork.GetDataFromDictionary(_request.type);
		m_onEndNetWork.AddOrUpdateDictionary(_request.type, null);
		m_onCancelEndNetWork.AddOrUpdateDictionary(_request.type, null);
		_callBack.Execute_Action();
	}

	protected override void Update()
	{
		base.Update();

		// The serif voice player has no frame loop of its own, so the scene advances it here.
		this.m_serifVoice.Update();
	}

	public override IEnumerator Dispose()
	{
		// The battle manager is disposed before the base scene cleanup runs.
		yield return battleManager.Dispose();
		yield return base.Dispose();
	}

	#region 管理対象Managerの探索

	/// <summary>
	/// フィールドマネージャーをセット
	/// </summary>
	/// <returns></returns>
	private IEnumerator SetFieldManager()
	{
		// Each Set method uses the same steps: the serialized reference first, then a search of
		// this object and its children, then a prefab loaded from Resources and created under this
		// transform. After creating it, the method waits one frame so that the new object has
		// started.
		if (fieldManager == null)
		{
			fieldManager = TransformUtil.FindComponentChildrenWithSelf<FieldManager>(transform, true);
		}

		if (fieldManager == null)
		{
			var fieldResource = Resources.Load<FieldManager>("Prefabs/Field");
			fieldManager = Instantiate(fieldResource, transform);
			fieldManager.LockEncounterInput();
			yield return null; // NOTE: 取得できてからStart() が実行されるっぽいので
		}
	}

	/// <summary>
	/// バトルマネージャーをセット
	/// </summary>
	private IEnumerator SetBattleManager()
	{
		if (battleManager == null)
		{
			battleManager = TransformUtil.FindComponentChildrenWithSelf<BattleManager>(transform, true);
		}

		if (battleManager == null)
		{
			var battleResource = Resources.Load<BattleManager>("Prefabs/Battle");
			battleManager = Instantiate(battleResource, transform);
			yield return null; // NOTE: 取得できてから Start() が実行されるっぽいので
		}

		// The battle view stays off until ChangeToBattle or a similar method turns it on.
		if (battleManager != null)
		{
			battleManager.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// シーン演出制御Managerをセット
	/// </summary>
	/// <returns></returns>
	private IEnumerator SetMainGameEff()
	{
		if (mainGameSceneEff == null)
		{
			mainGameSceneEff = TransformUtil.FindComponentChildrenWithSelf<MainGameSceneEff>(transform, true);
		}

		if (mainGameSceneEff == null)
		{
			var sceneEffResource = Resources.Load<MainGameSceneEff>("Prefabs/MainGameSceneEff");
			mainGameSceneEff = Instantiate(sceneEffResource, transform);
			yield return null;
		}

		// Unlike the other managers, the scene effect object is left active, since it plays the
		// animations between the views.
		if (mainGameSceneEff != null)
		{
			mainGameSceneEff.gameObject.SetActive(true);
		}
	}

	private IEnumerator SetRouletteManager()
	{
		if (rouletteManager == null)
		{
			rouletteManager = TransformUtil.FindComponentChildrenWithSelf<RouletteManager>(transform, true);
		}
		if (rouletteManager == null)
		{
			var rouletteManagerResource = Resources.Load<RouletteManager>("Prefabs/Roulette/RouletteScout");
			rouletteManager = Instantiate(rouletteManagerResource, transform);
			yield return null;
		}
		if (rouletteManager != null)
		{
			rouletteManager.gameObject.SetActive(false);
		}
	}
	#endregion

	#region シーン演出(フェードをのぞくすべての演出）

	/// <summary>
	/// Each finished animation leads either to the next animation in its chain or to an action. For
	/// example, Start_Before switches to battle and queues Start_End, which starts the battle.
	/// Clear_Before moves to the next enemy, shows the map and queues Clear_End, which unlocks
	/// input and starts either the next encounter or the field.
	/// </summary>
	private void OnSceneAnimationEnd(MainGameSceneEff.eAnimationType _animaton_type)
	{
		switch (_animaton_type)
		{
			case MainGameSceneEff.eAnimationType.None:
				break;

			case MainGameSceneEff.eAnimationType.Start_Before:
				this.ChangeToBattle(delegate()
				{
					Debug.Log("バトル画面スタート");
					this.mainGameSceneEff.AddQue(MainGameSceneEff.eAnimationType.Start_End);
				});
				break;

			case MainGameSceneEff.eAnimationType.Start_End:
				this.battleManager.StartBattle();
				break;

			case MainGameSceneEff.eAnimationType.Clear_Before:
				// The index moves to the next enemy before the map is shown. ChangeToMap(false)
				// then resets the battle's enemy HP, and Clear_End sets the new enemy and its HP.
				this.OnEndOnceEnemy();
				this.ChangeToMap(false);
				this.mainGameSceneEff.AddQue(MainGameSceneEff.eAnimationType.Clear_End);
				break;

			case MainGameSceneEff.eAnimationType.Clear_End:
				fieldManager.UnLockEncounterInput();
				// 次のIndexがエンカウントマスだった(通常エンカウント、出現予定含む)
				// またはスカウト終了時は逃げるか倒すまで敵変わらないのでエネミー設定大丈夫
				// TIPS: 本来はタイミングが乱立していて良くない状態
				ChangeBattleEnemy();

				// このタイミングで取る理由は、ルーレットハプニング取得のための情報が変わるため(主に兵長倍率)
				this.rouletteManager.ChangeUnit(this.battleManager.GetEnemyParam());

				// マス演出は最後に回します
				// 次のエネミーが戦闘惹起敵だったらマス演出スキップ(いきなり演出が入らないようにする)
				if (StartSoonEncounter() == false)
				{
					this.fieldManager.StartField();
				}
				break;

			case MainGameSceneEff.eAnimationType.Lose_Before:
				// After a loss, FINISH_STAGE has already been sent, so this goes straight to Home.
				Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Home);
				break;

			case MainGameSceneEff.eAnimationType.Lose_End:
				fieldManager.UnLockEncounterInput();

				// 次の試練のみが進行するステータスが入っているエネミーに置き換える
				// TIPS: 本来はタイミングが乱立していて良くない状態
				ChangeBattleEnemy();

				// このタイミングで取る理由は、ルーレットハプニング取得のための情報が変わるため(主に兵長倍率)
				this.rouletteManager.ChangeUnit(this.battleManager.GetEnemyParam());

				// The party HP is refilled only at the end of the loss animation.
				this.battleManager.ResetPartyHp(); // このタイミングでHP戻す
				break;

			case MainGameSceneEff.eAnimationType.ScoutSelect_Start:
				this.ChangeToScoutSelectBattle();
				this.mainGameSceneEff.AddQue(MainGameSceneEff.eAnimationType.ScoutSelect_End);
				break;

			case MainGameSceneEff.eAnimationType.ScoutSelect_End:
				this.battleManager.StartScoutSelect();
				break;

			case MainGameSceneEff.eAnimationType.RouletteStart_Start:
				ChangeToRoulette();

				// バトル要素をOFFに
				this.battleManager.HideEnemy(); // スカウト時隠す
				this.battleManager.HideUI(); // 常時表示されていないUI情報を隠す(最後に開いたコンポーネント＝ステージ数だけを表示しているヘッダーなどか)

				// ルーレット準備
				this.mainGameSceneEff.AddQue(MainGameSceneEff.eAnimationType.RouletteStart_End);
				break;

			case MainGameSceneEff.eAnimationType.RouletteStart_End:
				this.rouletteManager.UnLockInput();
				break;

			case MainGameSceneEff.eAnimationType.Escape_Success_Start:
				// A successful escape never passes through Clear_Before. The index was already
				// advanced in OnSuccessEscapeBattle, and Escape_Success_End sets the next enemy
				// and restarts the field.
				this.mainGameSceneEff.AddQue(MainGameSceneEff.eAnimationType.Escape_Success_End);
				this.ChangeToMap(false);
				break;

			case MainGameSceneEff.eAnimationType.Escape_Fail_Start:
				// 逃げ失敗画面に遷移
				this.mainGameSceneEff.AddQue(MainGameSceneEff.eAnimationType.Escape_Fail_End);
				this.ChangeToEscapeFailBattle();
				break;

			case MainGameSceneEff.eAnimationType.Escape_Success_End:
				fieldManager.UnLockEncounterInput();

				// 次のIndexがエンカウントマスだった(通常エンカウント、出現予定含む)
				// TIPS: 本来はタイミングが乱立していて良くない状態
				ChangeBattleEnemy();

				// このタイミングで取る理由は、ルーレットハプニング取得のための情報が変わるため(主に兵長倍率)
				this.rouletteManager.ChangeUnit(this.battleManager.GetEnemyParam());
				this.fieldManager.StartField();
				break;

			case MainGameSceneEff.eAnimationType.Escape_Fail_End:
				this.battleManager.StartEscapeBack();
				break;

			case MainGameSceneEff.eAnimationType.Field_Clear:
				// クリア時はココで「進捗を返してから→ＯＫだったら演出に行く」ように変更
				StartConnectionFinishStage(GameClass.eStageResult.Clear, this.OnFinishedStageAndAnimation);
				break;

			case MainGameSceneEff.eAnimationType.Field_Out:
				OnOutStageAndAnimation();
				break;

			case MainGameSceneEff.eAnimationType.Start_MainGame:
				// The field is started first, and the return value of StartSoonEncounter is
				// ignored here.
				this.fieldManager.UnLockEncounterInput();
				this.fieldManager.StartField();
				StartSoonEncounter();
				break;
		}
	}

	/// <summary>
	/// エネミーに会敵
	/// </summary>
	private void OnEncounter()
	{
		// The music is chosen from the active enemy at the moment of the encounter, so the index
		// must already point at the enemy being fought.
		PlayBattleBgm();

		this.mainGameSceneEff.AddQue(MainGameSceneEff.eAnimationType.Start_Before);
	}
	#region 戦闘終了(演出前の通知とその後の進行)

	/// <summary>
	/// エネミーを倒したことを伝達
	/// </summary>
	private void OnEnemyKilled()
	{
		// The flag stays true while the UPDATE_STAGE request is in flight. OnFinishBattle reads it
		// to hold the result until the reply arrives.
		this.m_isUpdatingStage = true;

		// ここで現在状態がエネミー死骸を反映する
		this.OnClearAnyBattle(GameClass.eEnemyStateType.Dead); // とりあえず通常勝利扱いにしておきます

		//開始したエネミーがスカウト対象だけ、後の進捗更新
		if (this.ActiveEnemy().isScout == false)
		{
			// For enemies that are not scout targets, the kill is reported at once. For scout
			// targets, the report is left to the roulette outcome or to OnCancelRoulette.
			this.StartConnectionUpdateStage(delegate()
			{
				// Index進めずに更新通信する

				this.m_isUpdatingStage = false;
			}, GameClass.eRouletteResult.None);
		}
		else
		{
			//開始したエネミーがスカウト対象だったらここですること終了
			this.m_isUpdatingStage = false;
		}
	}

	/// <summary>
	/// 復活が確定したことを伝達
	/// </summary>
	/// <param name="_plan"></param>
	private void OnSelectedRequestRevival(GameClass.eRevivalPlan _plan)
	{
		// Quit is refused here and nothing is sent.
		if (_plan == GameClass.eRevivalPlan.Quit)
		{
			Debug.LogError("復活プラン指定に諦めるが選択された状態で復活命令されました。");
			return;
		}

		// 復活通信の開始(通信が帰ってきたら別シーン復活演出開始)
		this.StartConnectionRevivalStage(_plan, battleManager.ContinueRevival);
	}

	/// <summary>
	/// バトル終了を伝達
	/// </summary>
	/// <param name="_is_clear"></param>
	private void OnFinishBattle(bool _is_clear)
	{
		// If an update is pending, _OnFinishBattle is appended to the UPDATE_STAGE actions.
		// Delegates run in the order they were combined, so the flag is cleared before the result
		// is handled.
		if (this.m_isUpdatingStage == true)
		{
			var is_clear = _is_clear;
			this.m_onEndNetWork[CONNECTION_TYPE.UPDATE_STAGE] =
				(Action)Delegate.Combine(this.m_onEndNetWork[CONNECTION_TYPE.UPDATE_STAGE], new Action(delegate()
				{
					this._OnFinishBattle(is_clear);
				}));
		}
		else
		{
			this._OnFinishBattle(_is_clear);
		}
	}

	/// <summary>
	/// バトル終了を伝達
	/// </summary>
	/// <param name="_is_clear"></param>
	private void _OnFinishBattle(bool _is_clear)
	{
		if (_is_clear == true)
		{
			this.OnClearBattle();
		}
		else
		{
			this.OnLoseBattle();
		}
	}

	/// <summary>
	/// 戦闘クリア時(通信後に進捗更新演出を呼ぶ)
	/// </summary>
	private void OnClearBattle()
	{
		// スカウトならスカウトセレクトを通知
		var _activeEnemy = ActiveEnemy();
		// Scout targets go to the scout choice, and all other enemies go to the clear chain, which
		// moves to the next enemy.
		if (_activeEnemy.isScout == true)
		{
			// スカウト進行選択に移行
			this.mainGameSceneEff.AddQue(MainGameSceneEff.eAnimationType.ScoutSelect_Start);
		}
		else
		{
			// 進捗更新。コンポーネントの状態更新通信はスカウト成功時のみなのでそれ以外はしない
			this.mainGameSceneEff.AddQue(MainGameSceneEff.eAnimationType.Clear_Before);
		}
	}

	/// <summary>
	/// カウンターによる逃げられた時
	/// </summary>
	private void OnEnemyEscape()
	{
		// 次のIndexにしてない状態で進捗更新(次のエネミーがボスだったら後で動かす)
		this.OnClearAnyBattle(GameClass.eEnemyStateType.EnemyEscape);
		// The escape state is recorded and sent while the index still points at the escaped enemy.
		// The Clear_Before chain moves the index afterwards.
		this.StartConnectionUpdateStage(() =>
		{
			this.mainGameSceneEff.AddQue(MainGameSceneEff.eAnimationType.Clear_Before);
		}, GameClass.eRouletteResult.None);
	}

	/// <summary>
	/// バトル敗北時(通信後にゲームオーバー演出を呼ぶ)
	/// </summary>
	private void OnLoseBattle()
	{
		// 結果ウィンドウに進むとステージ未開始判定になるので現在のステージの開始を解除
		StartConnectionFinishStage(GameClass.eStageResult.Lose, () =>
		{
			// 負け演出開始通信
			this.mainGameSceneEff.AddQue(MainGameSceneEff.eAnimationType.Lose_Before);
		});
	}

	/// <summary>
	/// バトル終了を伝達(プレイヤーが逃げるを選択した時)
	/// </summary>
	/// <param name="_success_escape"></param>
	private void OnPlayerEscapeBattle(bool _success_escape)
	{
		// 成功は別ボタンでの選択、失敗はターン進行の代わりにする
		if (_success_escape == true)
		{
			this.OnSuccessEscapeBattle();
		}
		else
		{
			this.OnFailEscapeBattle();
		}
	}

	/// <summary>
	/// プレイヤーのバトルから逃げるを成功させた時
	/// </summary>
	private void OnSuccessEscapeBattle()
	{
		// The index is moved inside the reply callback because the escape chain skips
		// Clear_Before, which is where other outcomes advance it.
		this.OnClearAnyBattle(GameClass.eEnemyStateType.PlayerEscape);
		this.StartConnectionUpdateStage(() =>
		{
			// 逃げ演出
			this.mainGameSceneEff.AddQue(MainGameSceneEff.eAnimationType.Escape_Success_Start);
			this.OnEndOnceEnemy(); // NOTE: Index更新状態で終了するとエネミーが死んだ状態なのに撃破演出が流れないため「Index更新」して「通信してから」「逃げの演出でカットせずに使う」ように変更した 1→2の順
		}, GameClass.eRouletteResult.None);
	}

	/// <summary>
	/// プレイヤーのバトルから逃げるが失敗した時
	/// </summary>
	private void OnFailEscapeBattle()
	{
		// 逃げ失敗演出
		this.mainGameSceneEff.AddQue(MainGameSceneEff.eAnimationType.Escape_Fail_Start);
	}
	#endregion

	#region スカウト時の選択
	/// <summary>
	/// スカウト選択が終了したことを伝達
	/// </summary>
	/// <param name="_is_scout"></param>
	private void OnSelectScoutBattle(bool _is_scout)
	{
		// Choosing to scout plays a sound and starts the roulette chain, while declining takes the
		// same path as a cancelled roulette.
		if (_is_scout == true)
		{
			// ルーレット開始画面に遷移
			SoundManager.PlaySe(SoundManager.SE_IDS.SE_SCOUT_IN);
			this.mainGameSceneEff.AddQue(MainGameSceneEff.eAnimationType.RouletteStart_Start);
		}
		else
		{
			this.OnCancelRoulette();
		}
	}

	/// <summary>
	/// 進捗状態を表す変数を更新する
	/// エンカウント先につれていくか、現在行っているエンカウントに滞在するか、
	/// エンカウントをすべて終えたのでフィールドに戻るかを決定する
	/// </summary>
	/// <param name="_type"></param>
	private void OnClearAnyBattle(GameClass.eEnemyStateType _type)
	{
		// Marks the active enemy's outcome and saves the step count. The index is not moved here.
		m_stageEnemyProgressModel.SetActiveEnemyState(_type);

		// 歩数進捗更新
		DB.SetStageStep(fieldManager.stepCount);
	}

	/// <summary>
	/// ・ルーレットをしない状態で復旧させる
	/// ・倒したエネミーを復活
	/// ・前のIndexへ戻す(フィールドに戻したら通知)
	/// のためのハンドラ
	/// </summary>
	private void OnCancelRoulette()
	{
		// Sends the update with the state that is already set, then marks ScoutCancel after the
		// reply and joins the Clear_Before chain.
		rouletteManager.LockInput();
		StartConnectionUpdateStage(() =>
		{
			m_stageEnemyProgressModel.SetActiveEnemyState(GameClass.eEnemyStateType.ScoutCancel);
			this.mainGameSceneEff.AddQue(MainGameSceneEff.eAnimationType.Clear_Before);
			// TIPS: 本来はタイミングが乱立していて良くない状態
		}, GameClass.eRouletteResult.None);
	}

	#endregion

	#region スカウト時のスカウト、ハプニング動作選択後の動作演出などIndex関係
	/// <summary>
	/// エネミーのリストインデックスを進ませるハンドラ
	/// </summary>
	private void OnEndOnceEnemy()
	{
		// ボス判定は最後なのでとりあえずココで
		this.fieldManager.SetBossAlive(DB.IsStageBossAlive());

		// 次へ
		NextActiveEnemy();

		// 次のエネミーと再会させる
		this.battleManager.SetPartyHpNormalized(DB.GetStageNormalizedPlayerHp());
		this.battleManager.SetShieldPowerNormalized(DB.GetStageNormalizedShieldHp());
		this.battleManager.SetSkillPoints(DB.GetStageUnitSkillPoints());
		this.battleManager.SetEnemyHpNormalized(DB.GetStageNormalizedEnemyHp());
	}

	/// <summary>
	/// スカウト成功
	/// </summary>
	/// <param name="_enemyId"></param>
	/// <param name="_onEnd"></param>
	private void OnSuccessRoulette(int _enemyId, Action _onEnd)
	{
		// Each roulette outcome locks input, marks the state, sends UPDATE_STAGE with its result,
		// and unlocks input only after the reply.
		rouletteManager.LockInput();
		m_stageEnemyProgressModel.SetActiveEnemyState(GameClass.eEnemyStateType.ScoutSuccess);
		StartConnectionUpdateStage(() =>
		{
			rouletteManager.UnLockInput();
			_onEnd.Execute_Action();
		}, GameClass.eRouletteResult.Success);
	}

	/// <summary>
	/// スカウトハプニング
	/// </summary>
	/// <param name="_enemyId"></param>
	/// <param name="_onEnd"></param>
	private void OnHappenRoulette(int _enemyId, Action<int, int> _onEnd)
	{
		rouletteManager.LockInput();
		m_stageEnemyProgressModel.SetActiveEnemyState(GameClass.eEnemyStateType.ScoutItem);
		StartConnectionUpdateStage(() =>
		{
			rouletteManager.UnLockInput();

			// Only the first asset entry is passed on. If there is none, the callback gets (0, 0);
			// otherwise it gets the system item id and the asset's count.
			UserData.AssetData asset = null;

			foreach (var assetData in DB.mAssetData)
			{
				asset = assetData;
				break;
			}

			var assetId = 0;
			var num = 0;
			if (asset != null)
			{
				assetId = Constants.GetSystemItemId(asset.type,asset.id);
				num = asset.num;
			}

			_onEnd.Execute_Action<int, int>(assetId, num);
		}, GameClass.eRouletteResult.Happening);
	}

	/// <summary>
	/// スカウト失敗
	/// </summary>
	/// <param name="_enemyId"></param>
	/// <param name="_onEnd"></param>
	private void OnFailRoulette(int _enemyId, Action _onEnd)
	{
		rouletteManager.LockInput();

		m_stageEnemyProgressModel.SetActiveEnemyState(GameClass.eEnemyStateType.ScoutFail);
		StartConnectionUpdateStage(() =>
		{
			rouletteManager.UnLockInput();
			_onEnd.Execute_Action();
		}, GameClass.eRouletteResult.Failed);
	}

	/// <summary>
	/// ルーレット終了(スカウト後なのでルーレット後の演出関係が再生されて終了)
	/// </summary>
	/// <param name="_enemyId"></param>
	private void OnEndRoulette(int _enemyId)
	{
		// Outcome states have already been sent, so ending only locks input and joins the
		// Clear_Before chain.
		rouletteManager.LockInput();
		// 成功、ハプニング、失敗の後につなげる用のステータスのまま
		this.mainGameSceneEff.AddQue(MainGameSceneEff.eAnimationType.Clear_Before);
	}
	#endregion
	#endregion

	#region シーン状態変更まとめ
	/// <summary>
	/// Shows only the battle view and prepares it. The callback runs from a coroutine once the
	/// battle reports that it is ready.
	/// </summary>
	private void ChangeToBattle(Action _onEnd)
	{
		// 広告OFF
		BannerManager.Instance.SetFooterBannerActive(false, BannerManager.eAD_TYPE.UNKNOWN);

		this.battleManager.gameObject.SetActive(true);
		this.fieldManager.gameObject.SetActive(false);
		this.rouletteManager.gameObject.SetActive(false);

		// ReadyBattle must run before the header is closed; the note below gives the reason.
		this.battleManager.ReadyBattle();
		// NOTE: 動的読み込み対応処理が入っているため表示処理前に呼び出しておく必要がある
		Singleton<GameManager>.Instance.GetHeader().Close();

		// 敵情報などを2Dに反映させておく
		StartCoroutine(_ChangeToBattle(_onEnd));
	}

	private IEnumerator _ChangeToBattle(Action _onEnd)
	{
		// 演出情報処理の反映が終わるまで処理を止める
		while (this.battleManager.IsReadiedBattle() == false)
		{
			yield return null;
		}

		// AfterReadyBattle runs only after IsReadiedBattle turns true; the wait checks it once per
		// frame.
		this.battleManager.AfterReadyBattle();

		_onEnd.Execute_Action();
	}

	private void ChangeToScoutSelectBattle()
	{
		// 広告OFF
		BannerManager.Instance.SetFooterBannerActive(false, BannerManager.eAD_TYPE.UNKNOWN);

		this.battleManager.gameObject.SetActive(true);
		this.fieldManager.gameObject.SetActive(false);
		this.rouletteManager.gameObject.SetActive(false);

		// Readies only the scout choice. StartScoutSelect is called when ScoutSelect_End finishes.
		this.battleManager.ReadyScoutSelect();
		// NOTE: 動的読み込み対応処理が入っているため表示処理前に呼び出しておく必要がある
		Singleton<GameManager>.Instance.GetHeader().Close();
	}

	/// <summary>
	/// マップシーンへの切り替え
	/// </summary>
	private void ChangeToMap(bool _withOutResetEnemyHp)
	{
		//ヘッダー表示
		IHeaderView _header = Singleton<GameManager>.Instance.GetHeader();

		if (_header != null)
		{
			//ヘッダー初期化
			_header.SetNP(this.battleManager.GetPartyHpNormalized());
			_header.ShowNP();
			_header.Open();
		}

		// 広告OFF
		BannerManager.Instance.SetFooterBannerActive(false, BannerManager.eAD_TYPE.UNKNOWN);

		this.fieldManager.gameObject.SetActive(true);
		this.battleManager.gameObject.SetActive(false);
		this.rouletteManager.gameObject.SetActive(false);

		// Field music resumes every time the map is shown, after any battle music.
		this.PlayFieldBgm();

		if (!_withOutResetEnemyHp)
		{
			this.battleManager.ResetEnemyHp();
		}

		// ヘッダーを表示
		Singleton<GameManager>.Instance.GetHeader().Open();
    }

    /// <summary>
    /// The battle object is not deactivated here. The RouletteStart_Start handler hides the enemy
    /// and the battle UI instead.
    /// </summary>
    private void ChangeToRoulette()
	{
		// 広告OFF
		BannerManager.Instance.SetFooterBannerActive(false, BannerManager.eAD_TYPE.UNKNOWN);

		// スカウトの場合の「0のままゲージ開始」や
		// スカウトの場合の「やられたゲージに合わせたゲージ開始」処理が入ってくる
		this.battleManager.HideResultView();

		this.rouletteManager.gameObject.SetActive(true);
		// Init and then UnLockInput are called on each entry; RouletteStart_End unlocks input
		// again once the animation is done.
		this.rouletteManager.Init();
		this.rouletteManager.UnLockInput();
		// NOTE: 動的読み込み対応処理が入っているため表示処理前に呼び出しておく必要がある
		Singleton<GameManager>.Instance.GetHeader().Close();
	}

	/// <summary>
	/// Same view switch as for battle, but the battle is readied for the escape-fail return, and
	/// the callback wait is skipped.
	/// </summary>
	private void ChangeToEscapeFailBattle()
	{
		// 広告OFF
		BannerManager.Instance.SetFooterBannerActive(false, BannerManager.eAD_TYPE.UNKNOWN);

		this.battleManager.gameObject.SetActive(true);
		this.fieldManager.gameObject.SetActive(false);
		this.rouletteManager.gameObject.SetActive(false);

		// 敵情報などを2Dに反映させておく
		this.battleManager.ReadyEscape();
		// NOTE: 動的読み込み対応処理が入っているため表示処理前に呼び出しておく必要がある
		Singleton<GameManager>.Instance.GetHeader().Close();
	}
	#endregion

	/// <summary>
	/// Collects the enemy ids still in state None from both enemy lists and maps them to unique
	/// animation ids. For example, two enemies that share animation 3 give a single 3.
	/// </summary>
	private IEnumerable<int> GetLoadPreLoadAllEffectID()
	{
		var list = DB.mUserStageProgress.enemyData
			.Where(_item => _item.enemyState == GameClass.eEnemyStateType.None)
			.Select(_item => _item.enemyId).ToList();

		if (!NullCheckUtil.IsNullOrEmpty_Collection(DB.m_UserStageProgress.addEnemyData))
		{
			var addList = DB.mUserStageProgress.addEnemyData
				.Where(_item => _item.enemyState == GameClass.eEnemyStateType.None)
				.Select(_item => _item.enemyId);
			list.AddRange(addList);
		}

		// アニメーションIDだけを返す
		var animationIds = StaticTextLoader.GetEnemyAnimIds(list).Distinct();
		return animationIds;
	}

	#region エネミー情報の展開

	private void NextActiveEnemy()
	{
		// Incrementing the property runs its setter, so any index-dependent data in the model is
		// refreshed there.
		m_stageEnemyProgressModel.ActiveIndex++;
	}

	private UserData.StageEnemy ActiveEnemy()
	{
		var activeEnemy = m_stageEnemyProgressModel.GetActiveEnemy();
		return activeEnemy;
	}

	/// <summary>
	/// A boss always plays its own voice. Other enemies use a temporary voice numbered 1 to 6 (the
	/// upper bound is exclusive) when they have no voice file or when the roll is under 50. For
	/// example, a roll of 37 chooses a temporary voice.
	/// </summary>
	private void OnVoice(int _unitId, out int playedId, out SerifVoice.VoiceType playedType)
	{
		// どちらで鳴るか
		var voiceId = _unitId;
		var voiceType = SerifVoice.VoiceType.unit_voice;

		//雑魚の場合は半分の確率の仮ボイスに切替える
		if (this.ActiveEnemy().isBoss == false)
		{
			var _rd = UnityEngine.Random.Range(0, 100);
			if (m_serifVoice.IsExistUnitVoiceFile(_unitId) == false || _rd < 50)
			{
				// キャラボイス0番目以外の音声番号をランダムで再生したいので、ここも1過多
				voiceId = UnityEngine.Random.Range(1, 7);
				voiceType = SerifVoice.VoiceType.temp_voice;
			}
		}

		// NOTE: 割込みOKに変更
		this.m_serifVoice.Play(voiceId, voiceType, true);

		// 実際と違うやつが鳴ったかどうか
		playedType = voiceType;
		playedId = voiceId;
	}

	public void OnOtherVoice(int _unit_id, int voice_index)
	{
		this.m_serifVoice.PlayUnitOtherVoice(_unit_id, voice_index, true);
	}

	private void PlayFieldBgm()
	{
		SoundManager.PlayBgmWithIntro(m_fieldBgmId);
	}

	public void PlayBattleBgm()
	{
		// The current music stops with no fade. Boss music is used only for a boss when boss music
		// was loaded in Init; otherwise ZAKO plays.
		SoundManager.StopBgm(0.0f);
		if (this.ActiveEnemy().isBoss && m_bossBgmId != SoundManager.BGM_IDS.NONE)
		{
			SoundManager.PlayBgmWithIntro(m_bossBgmId);
		}
		else
		{
			SoundManager.PlayBgmWithIntro(SoundManager.BGM_IDS.ZAKO);
		}
	}

	private void PlayClearBgm()
	{
		SoundManager.StopBgm(0.5f);
		SoundManager.PlayBgmWithIntro(m_fieldBgmId);
	}

	private bool RequestUseItem_NotAdaptionOnField(int _itemId, int _count)
	{
		// The item is applied through the battle manager even though the player is on the field,
		// and the header HP is refreshed whether or not the use succeeded.
		var ret = this.battleManager.RequestItemUse(_itemId, _count, true);
		Singleton<GameManager>.Instance.GetHeader().SetNP(this.battleManager.GetPartyHpNormalized());
		return ret;
	}

	/// <summary>
	/// Both replies resynchronize the same way: they reset the encounter step, reapply the index
	/// through its setter, preload effects again, and reset the battle enemy and the roulette unit.
	/// They differ only in which action they call last.
	/// </summary>
	private void RequestUseFieldItem(int _itemId, Action _onEnd, Action _onCancelEnd)
	{
		this.StartConnectionUseFieldItem(_itemId
			, () =>
			{
				this.fieldManager.EncounterStepInitialize();

				// 再入プログレスになるようにIndexをあげてリセさせる
				m_stageEnemyProgressModel.ActiveIndex = m_stageEnemyProgressModel.ActiveIndex;

				// コールバックを細かく分けて設定していたが
				// 「現在の通信中にEXアクションが終わると残策から中途半端なデータで来るので」までの部分を丸めた
				this.battleManager.StartPreLoadLongRangeEffectData(GetLoadPreLoadAllEffectID());
				ChangeBattleEnemy();

				// このタイミングで取る理由は、ルーレットハプニング取得のための情報が変わるため(主に兵長倍率)
				this.rouletteManager.ChangeUnit(this.battleManager.GetEnemyParam());

				_onEnd.Execute_Action();
			}
			, () =>
			{
				this.fieldManager.EncounterStepInitialize();

				// 再入プログレスになるようにIndexをあげてリセさせる
				m_stageEnemyProgressModel.ActiveIndex = m_stageEnemyProgressModel.ActiveIndex;

				// コールバックを細かく分けて設定していたが
				// 「現在の通信中にEXアクションが終わると残策から中途半端なデータで来るので」までの部分を丸めた
				this.battleManager.StartPreLoadLongRangeEffectData(GetLoadPreLoadAllEffectID());
				ChangeBattleEnemy();

				// このタイミングで取る理由は、ルーレットハプニング取得のための情報が変わるため(主に兵長倍率)
				this.rouletteManager.ChangeUnit(this.battleManager.GetEnemyParam());

				_onCancelEnd.Execute_Action();
			}
		);
	}

	/// <summary>
	/// After a field item effect finishes, the next enemy may already be due to appear, so an
	/// encounter is checked here.
	/// </summary>
	private void OnEndFieldItemEffect()
	{
		StartSoonEncounter();
	}

	/// <summary>
	/// Returns true only when an active enemy exists and the model marks it to appear at once. In
	/// that case input is locked and the encounter is queued.
	/// </summary>
	private bool StartSoonEncounter()
	{
		var activeEnemy = this.ActiveEnemy();
		if (activeEnemy == null)
		{
			return false;
		}

		var soonOn = m_stageEnemyProgressModel.IsSoonEncounterActiveData; // ステージが持っている意思(出現位置が既知)を参照するようにしました
		if (soonOn)
		{
			// enemy specifying pos
			fieldManager.LockEncounterInput();
			OnEncounter();
			return true;
		}

		return false;
	}

	public override void OnBeginFadeOut()
	{
		// NOTE: OnEndFadeInだとメモリ落ちるモッサリ処理だった
		if (fieldManager)
		{
			// The field is told first, and only if it still exists.
			fieldManager.OnBeginFadeOut();
		}

		base.OnBeginFadeOut();
	}

	/// <summary>
	/// The battle's enemy, background and enemy HP are all taken from the current active index, so
	/// the index must be up to date before this is called.
	/// </summary>
	private void ChangeBattleEnemy()
	{
		this.battleManager.SetEnemyWithBackground(this.ActiveEnemy());
		this.battleManager.SetEnemyHpNormalized(DB.GetStageNormalizedEnemyHp());
	}
	#endregion
}
