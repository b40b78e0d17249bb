/*
 * Drives one stage of the walking field: loads the tile map, NPCs, event triggers and result
 * screen, then each frame turns the walk button and touch input into character movement and
 * advances the stage progress bar. When the character enters a cell, possible move-trigger events,
 * boss-defeat events, goals and random encounters are queued as cell actions in two parallel lists
 * and run one at a time. A queued action stays at the head until the code that finishes it removes
 * it. The outside scene supplies item use, box opening, enemy lookup and leaving the field through
 * public delegates. It must call Load, then PreInit, then FinInit, and then StartField.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TextMeshProUGUI = TMPro.TextMeshProUGUI;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary> フィールド管理 </summary>
public class FieldManager : MonoBehaviour
{
	//_________________
	//
	public enum eOutReason
	{
		/// <summary>
		/// Each value's ordinal indexes POPUP_FIELD_OUT_WARING_PARTS_KEY in OpenOutWarningPopup, so
		/// new or reordered values must be matched by that list.
		/// </summary>
		Home,
		Map,
		Book,

		Gacha,
		Shop,
		Treasure,
		Setting,
		Help,
	};

	//_________________
	//
	public enum eCellActionType
	{
		/// <summary>
		/// None is the default FirstOrDefault returns when the type list is empty, so it never
		/// matches a real head in RemoveTopCellActionWithCheckType.
		/// </summary>
		None = 0,
		Encounter,
		Event,
		Goal
	}
	//____________________
	//
	private const float INPUT_MAX_WAIT = 0.1f;

	//_____
	// Reference variable
	[SerializeField] private Canvas field_canvas;
	/// <summary>
	/// Plays adventure events by id and reports their end back to m_triggerRunner through the
	/// cb_onEnd hooked up in CreateEvent.
	/// </summary>
	[SerializeField] private AdventureFieldEventRunner fieldEventRunner;
	/// <summary>
	/// The walking character: it raises OnMovedCell on entering a cell and exposes the current and
	/// previous cell as row/column pairs.
	/// </summary>
	[SerializeField] private FieldGudetama fieldGudetama;
	/// <summary>
	/// Its worldCamera is set to the UI camera at the start of Load, so it must be assigned in the
	/// scene.
	/// </summary>
	[SerializeField] private Canvas menu_ui_canvas = null;
	/// <summary>
	/// Created from Resources in Load when it is not assigned in the scene.
	/// </summary>
	[SerializeField] private FieldUI fieldUI;
	[SerializeField] private MenuUIView menu_ui = null;
	[SerializeField] private FieldResultUI fieldResultUI;

	/// <summary>
	/// These three scrolls and the five data scrolls below are all passed to m_fieldMap.SetTileView
	/// in Load as the tile layer views.
	/// </summary>
	[SerializeField] private NotInputVerticalScroll npc_scroll;
	[SerializeField] private NotInputVerticalScroll bond_scroll;
	[SerializeField] private NotInputVerticalScroll walker_scroll;

	[SerializeField] private NotInputVerticalDataScroll road_scroll;
	[SerializeField] private NotInputVerticalDataScroll static_2_scroll;
	[SerializeField] private NotInputVerticalDataScroll static_scroll;
	[SerializeField] private NotInputVerticalDataScroll ground_scroll;
	[SerializeField] private NotInputVerticalDataScroll liquid_scroll;

	/// <summary>
	/// Used when a stage id of zero or less reaches CreateStaticField.
	/// </summary>
	private readonly int DEFAULT_STAGE_NAME = 1; // とりあえず

	// Property
	private Camera m_camera;
	private int m_stageId;
	/// <summary>
	/// Remains the value last assigned, while m_isNeedToShowFirstView is cleared after the first
	/// walk press.
	/// </summary>
	private bool m_isFirstViewStage;
	private bool m_isNeedToShowFirstView;
	/// <summary>
	/// Set while the menu is open. It blocks movement through isDisableTouch and makes OpenMenu
	/// ignore repeat calls.
	/// </summary>
	private bool m_disableTouchByMenuOperation;
	/// <summary>
	/// Seconds the walk input has been held still. It is clamped to INPUT_MAX_WAIT and reset
	/// whenever the hold is broken.
	/// </summary>
	private float m_inputWait;

	private Camera getCamera
	{
		get
		{
			if (!m_camera) { m_camera = GetComponent<Camera>(); }
			return m_camera;
		}
	}

	/// <summary>
	/// True while the menu is open or while LockEncounterInput is in effect.
	/// </summary>
	public bool isDisableTouch { get { return m_disableTouchByMenuOperation || !m_enableTouch; } }

	public System.Action OnEncounter;

	public System.Action OnEndUseItemEffect;

	/// <summary>
	/// Fired with the choice the player makes on the result screen after reaching the goal.
	/// </summary>
	public System.Action<FieldClear.eSelectType> OnFinishField { get; set; }

	/// <summary>
	/// Fired only after the player confirms the leave-field warning for Home or World Map.
	/// </summary>
	public System.Action OnGiveUpField { get; set; }

	public System.Action OnChangeDeck;

	/// <summary>
	/// Fired with no confirmation for Book, Gacha and Shop, unlike the home and map routes.
	/// </summary>
	public System.Action<eOutReason> OnOutField { get; set; }

	// マップ・迷路に使用するアイテムの消費
	public System.Action<int, System.Action> OnUseRequestBoxOpen { get; set; }

	/// <summary>
	/// Returns how many of each item were already used in this stage. GetRemainFieldItems subtracts
	/// those counts from the owned amounts.
	/// </summary>
	public System.Func<StageUsedItem> RequestGetStageUseItem { get; set; }

	/// <summary>
	/// Called with the item id, a callback for a successful use and a callback for a cancelled use.
	/// </summary>
	public System.Action<int, System.Action, System.Action> RequestUseItem_AdaptionOnField { get; set; }

	/// <summary>
	/// Its bool result is stored in isAdaptionOnField in OnRequestUseItem. False there sends the
	/// item on to RequestUseItem_AdaptionOnField.
	/// </summary>
	public System.Func<int, int, bool> RequestUseItem_NotAdaptionOnField { get; set; }

	/// <summary>
	/// Asked only after an encounter fires, to find out whether the enemy is a boss.
	/// </summary>
	public System.Func<UserData.StageEnemy> RequestActiveEnemy { get; set; }

	public System.Func<IUseBattleItemCheck> RequestUseItem_Checker { get; set; }

	/// <summary>
	/// Set elsewhere and read by StartField. PreInit and StartField clear it, so the reward manga
	/// shows at most once per set.
	/// </summary>
	public bool IsTriggeredGetTutorialGetUnit { get; set; }

	// ステージをクリアしたことがあるか
	public bool IsClearedStage { get; set; }

	/// <summary>
	/// Setting this also arms m_isNeedToShowFirstView, which OnChangeMovePressing uses once on the
	/// next walk press.
	/// </summary>
	public bool IsFirstViewStage
	{
		get { return m_isFirstViewStage; }
		set
		{
			m_isFirstViewStage = value;
			m_isNeedToShowFirstView = value;
		}
	}

	/// <summary>
	/// A value above zero, on a stage that was never cleared, makes OnGoal show that manga before
	/// the goal screen.
	/// </summary>
	public int MangaId { get; set; }

	//____________________
	//
	public FieldEncounterModel MapEncounterModel { get { return m_mapEncounterModel; } }
	/// <summary>
	/// Counts moved cells and raises OnEncounter. In Awake it is hooked to OnEncounterMap, and in
	/// Load to fieldGudetama.OnStop.
	/// </summary>
	private readonly FieldEncounterModel m_mapEncounterModel = new FieldEncounterModel();

	//__________
	// Flag
	private readonly AdventureFlagManager m_fieldFlagDic = new AdventureFlagManager();
	/// <summary>
	/// Flags set here go through OnFieldFlagChange, which updates NPC visibility and the
	/// brave-walker look.
	/// </summary>
	private AdventureFlagManager fieldFlagDic { get { return m_fieldFlagDic; } }

	/// <summary>
	/// Turns walk button down/up into pressing state and reports changes to OnChangeMovePressing.
	/// </summary>
	private readonly PressingButtonListener m_pressingButtonListener = new PressingButtonListener();

	//__________
	//
	public int stepCount
	{
		// Steps are stored as the encounter model's cell count, so the progress bar and the
		// encounter logic share one counter.
		get
		{
			return m_mapEncounterModel == null ? 0 : m_mapEncounterModel.cellCount;
		}
		set
		{
			if (m_mapEncounterModel != null)
			{
				m_mapEncounterModel.cellCount = value;
			}
		}
	}

	// sysTouchController()
	private readonly sysTouchController m_touchController = new sysTouchController(1);

	// FieldMap
	private readonly FieldMap m_fieldMap = new FieldMap();

	// cellActions
	private readonly List<System.Action> m_cellActions = new List<System.Action>();
	/// <summary>
	/// Kept index-aligned with m_cellActions. Index 0 is the action running or about to run, and
	/// both lists are added to and removed from together.
	/// </summary>
	private readonly List<eCellActionType> m_cellActionTypes = new List<eCellActionType>();

	//__________
	// Transform
	private Transform m_cacheTransform;
	public Transform CacheTransform { get { if (m_cacheTransform == null) { m_cacheTransform = transform; } return m_cacheTransform; } }

	/// <summary>
	/// Cleared by LockEncounterInput and set again by UnLockEncounterInput. Only while it is true
	/// can a flick open the menu.
	/// </summary>
	private bool m_enableTouch = true;

	//____________________
	// Trigger
	private readonly FieldEventTriggerRunner m_triggerRunner = new FieldEventTriggerRunner();

	/// <summary>
	/// Built by LoadAndCreateTipData in PreInit. CellEventCheck, trigger tile lookup and the
	/// character read it afterwards.
	/// </summary>
	private TileMapData m_tileMapData;
	/// <summary>
	/// All trigger rows from static data, loaded once in Load. Init_Trigger filters them per stage.
	/// </summary>
	private AdventureEventTrigger[] m_mAllTrigger;

	/// <summary>
	/// Set by StartField. Until then LateUpdate never runs queued cell actions.
	/// </summary>
	private bool m_isStartedStage = false;
	/// <summary>
	/// Set by OnEnable so LateUpdate skips the first frame after the object is enabled.
	/// </summary>
	private bool m_isEnabledFirstFrame = false;

	private bool m_isMovePressing = false;

	/// <summary>
	/// True from the moment the head cell action is invoked until a matching
	/// RemoveTopCellActionWithCheckType or ClearCellActions. While it is true, ExecCellAction is
	/// skipped and the walk button cannot start movement.
	/// </summary>
	private bool m_isCallingCellAction = false;

	// エフェクト管理
	private StageEffectManager m_effectManager = new StageEffectManager();

	// アナウンス
	private SerifVoice m_system_voice = new SerifVoice();

	// アイテムエフェクトのセリフ
	private SerifVoice m_buff_debuff_voice = new SerifVoice();

	/// <summary>
	/// Number of road tiles in the loaded map. It is the denominator of the progress bar and sizes
	/// the encounter steps.
	/// </summary>
	private int m_maxLoadCount;

	/// <summary>
	/// Fetches the checker from RequestUseItem_Checker every time it is read, rather than caching
	/// it.
	/// </summary>
	private IUseBattleItemCheck UseBattleItemCheck
	{
		get
		{
			IUseBattleItemCheck check = null;
			NullCheckUtil.Execute_Func(RequestUseItem_Checker, out check);
			return check;
		}
	}

	private void Awake()
	{
		// Hooked in Awake, before Load adds fieldGudetama.OnStop, so OnEncounterMap runs first on
		// an encounter. OnDestroy sets both delegates to null.
		fieldGudetama.OnMovedCell += OnMovedCell;
		m_mapEncounterModel.OnEncounter += OnEncounterMap;
	}

	public IEnumerator Load()
	{
		// Creates any UI missing from the scene, wires triggers, effects, the tile views and the
		// menu, and loads item voices. Must finish before PreInit, because Init_Trigger filters
		// m_mAllTrigger.
		menu_ui_canvas.worldCamera = GameManager.Instance.GetUICamera();

		if (fieldUI == null)
		{
			fieldUI = Instantiate<FieldUI>(Resources.Load<FieldUI>("Prefabs/FieldUI"), transform);
		}
		// Input stays off until PreInit, FinInit and trigger or menu flows turn it back on.
		fieldUI.DisableInput();

		if (menu_ui == null)
		{
			menu_ui = Instantiate<MenuUIView>(Resources.Load<MenuUIView>("Prefabs/Menu"), menu_ui_canvas.transform);
		}
		menu_ui.activeInput = false;

		//_________
		// 結果UI
		if (fieldResultUI == null)
		{
			fieldResultUI = Instantiate<FieldResultUI>(Resources.Load<FieldResultUI>("Prefabs/FieldResultUI"), transform);
		}

		// Has to run before SetEvents_Trigger and the trigger setup, because it gives the event
		// runner the shared flag manager and the end-of-event hook.
		yield return CreateEvent();

		//_________
		// Trigger
		if (m_mAllTrigger == null)
		{
			yield return CreateEventTrigger();
		}

		yield return fieldResultUI.Load();

		// Assigned with =, so calling Load again replaces the handler rather than adding a second
		// one.
		fieldResultUI.onSelectEnd = delegate (FieldClear.eSelectType _type)
		{
			NullCheckUtil.Execute_Action(OnFinishField, _type);
		};

		SetEvents_Trigger();

		// Every effect type gets the same attach parent from the field UI.
		foreach (StageEffectManager.eEffType effType in Enum.GetValues(typeof(StageEffectManager.eEffType)))
		{
			m_effectManager.SetParent(effType, fieldUI.GetEffectAttachParent());
		}

		StartLoadItemEffects();

		m_fieldMap.SetTileView(static_scroll, static_2_scroll, road_scroll, ground_scroll, liquid_scroll, npc_scroll, bond_scroll, walker_scroll);



		m_mapEncounterModel.ResetCount();
		// Added with +=, so each Load call adds one more OnStop handler next to OnEncounterMap.
		m_mapEncounterModel.OnEncounter += fieldGudetama.OnStop;

		//__________
		// FieldUI
		fieldUI.RequestOpenMenu += OpenMenu;
		fieldUI.RequestIsMoving = () => { return m_pressingButtonListener.IsMoveInput; };
		fieldUI.SetCamera(GameManager.Instance.GetUICamera());
		fieldUI.OnRequestGoBook = OnRequestUiGoBook;
		fieldUI.OnRequestGoWorldMap = OnRequestGoWorldMap;

		SetMenuEvents();

		m_pressingButtonListener.OnChangePressing = OnChangeMovePressing;

		if (!m_buff_debuff_voice.HasRequestedLoadVoice())
		{
			m_buff_debuff_voice.StartReadySkillVoices(StaticTextLoader.GetAllItemVoices());
		}
	}

	private void SetEvents_Trigger()
	{
		// Links the flag manager, trigger runner and tile data. The end-of-trigger hook decides
		// what runs next in the cell action queue.
		fieldFlagDic.cb_onChangeFlag = OnFieldFlagChange;

		m_triggerRunner.flagManager = fieldFlagDic;

		m_triggerRunner.cb_eventCause = OnReceiveStartTrigger;
		m_triggerRunner.cb_onStartTrigger = delegate (int _triggerKey) { if (fieldUI) { fieldUI.DisableInput(); } };
		// When a trigger ends, input comes back, the Event at the head of the queue is removed,
		// and the next queued action runs. The tutorial ticket popup holds the queue back instead,
		// because the manga takes over the screen.
		m_triggerRunner.cb_onEndTrigger = delegate (int _triggerKey)
			{
				if (fieldUI) { fieldUI.EnableInput(); }

				RemoveTopCellActionWithCheckType(eCellActionType.Event);

				bool getActTicket = Tutorial_CheckAndCauseGetFirstPonTicket(_triggerKey);
				if (!getActTicket)
				{
					ExecCellAction();
				}
			};

		m_triggerRunner.cb_getTileTriggerKey = delegate (int _row, int _col)
		{
			// Triggers find their tile through the current m_tileMapData, which is replaced on
			// each PreInit.
			int triggerKey = m_tileMapData.GetTriggerId(_row, _col);
			return triggerKey;
		};
	}

	/// <summary>
	/// Resets stage state and builds everything that does not depend on the character: the result
	/// UI, the stage header, triggers for this stage id, the event runner and the static tile
	/// layers. Both async steps are waited on through their completion flags.
	/// </summary>
	public IEnumerator PreInit(int _stageId, string _areaName = null, string _chapterNum = "0", string _stageNum = "0")
	{
		m_isStartedStage = false;

		fieldUI.gameObject.SetActive(false);

		IsTriggeredGetTutorialGetUnit = false;

		m_stageId = _stageId;
		// Clears the menu flag but leaves fieldUI input disabled. Input is only turned on again by
		// later calls.
		ForceCloseMenu();

		fieldUI.DisableInput();

		// Drops any cell actions left over from the previous stage, together with the running
		// flag.
		ClearCellActions();

		fieldResultUI.BlockInput = false;
		yield return fieldResultUI.Init(_stageId);

		//_________
		// Battle
		fieldUI.SetStage(_areaName, _chapterNum, _stageNum);
		fieldUI.Init();

		//_________
		// Trigger
		Init_Trigger(_stageId.ToString());

		GameData.StageData stageData = DB.GetStageData(_stageId);

		bool isReadyRunner = false;
		fieldEventRunner.Initialize_Async(() => { isReadyRunner = true; }, stageData);
		yield return new WaitUntil(() => isReadyRunner);

		//_________

		bool createdField = false;
		yield return CreateStaticField(_stageId, () => { createdField = true; });
		yield return new WaitUntil(() => createdField);

	}

	/// <summary>
	/// Second half of setup. It places the character using the current step count, picks its
	/// brave-walker look, builds NPCs, then rebuilds flags from saved box progress.
	/// </summary>
	public IEnumerator FinInit()
	{
		fieldUI.gameObject.SetActive(true);
		//_________

		bool createdField = false;
		fieldGudetama.Init(stepCount, (int)m_fieldMap.cell_size, () => m_tileMapData);
		// The brave-walker look needs the player to hold all four constant items. A missing
		// constant table counts as not brave.
		bool isBraveWalker = DB.mConstantParam != null && 
		                     DB.IsHavingItem(DB.mConstantParam.brave_item_id_1) &&
		                     DB.IsHavingItem(DB.mConstantParam.brave_item_id_2) &&
		                     DB.IsHavingItem(DB.mConstantParam.brave_item_id_3) &&
		                     DB.IsHavingItem(DB.mConstantParam.brave_item_id_4);
		fieldGudetama.ChangeView(isBraveWalker);
		m_triggerRunner.SetBraveWalker(isBraveWalker);

		yield return CreateNpcField(() => {
			createdField = true;

			// Flags are cleared only after the NPCs exist, so the box flags set below reach
			// OnFieldFlagChange with the NPC views in place.
			fieldFlagDic.ClearFlag();

			if (DB.mUserStageProgress.fieldBox != null)
			{
				foreach (UserData.StageBox _box in DB.mUserStageProgress.fieldBox)
				{
					SetFieldBoxFlag(_box.boxId, _box.isCanOpen);
				}
			}
		});

		yield return new WaitUntil(() => createdField);
	}

	public void ForceCheckCellEvent()
	{
		CellEventCheck();
	}

	/// <summary>
	/// Preloads an effect for each usable field item whose text has an effect id and whose effect
	/// row has an id and a name. Items that fail either check are skipped.
	/// </summary>
	private void StartLoadItemEffects()
	{
		IEnumerable<GameData.ItemData> useFieldItemsList = DB.GetCanUseFieldItems();

		foreach (GameData.ItemData _itemData in useFieldItemsList)
		{
			s_item_text.Record record = StaticTextLoader.GetItemText(_itemData.itemId);

			if (record.effect_id <= 0)
			{
				continue;
			}

			s_field_eff_param.Record effRecord = StaticTextLoader.GetFieldEffParam(record.effect_id);
			if (effRecord.id <= 0 || StringUtil.IsNullOrEmptyOrWhiteSpace(effRecord.eff_name))
			{
				continue;
			}

			m_effectManager.AddEffect((StageEffectManager.eEffType)effRecord.field_eff_type, effRecord.eff_name);
		}
	}

	/// <summary>
	/// Entry point once the field is shown, including after coming back from a battle. The get-unit
	/// reward manga appears only when no Goal or Event is queued, so it cannot cover one.
	/// </summary>
	public void StartField()
	{
		m_isStartedStage = true;

		if (IsTriggeredGetTutorialGetUnit &&
			!m_cellActionTypes.Contains(eCellActionType.Goal) &&
			!m_cellActionTypes.Contains(eCellActionType.Event))
		{
			IsTriggeredGetTutorialGetUnit = false;
			bool isRequestedMoveToBook = false;
			// The two button callbacks only record the choice. The close callback then either
			// leaves for the book or carries on into _StartField.
			Tutorial_OpenGetUnitRewardMangaPopup(() =>
				{
					if (isRequestedMoveToBook)
					{
						OnRequestGoBook();
						return;
					}

					_StartField();
				},
				() => { isRequestedMoveToBook = true; },
				() => { isRequestedMoveToBook = false; });
		}
		else
		{
			_StartField();
		}
	}

	/// <summary>
	/// Removes a finished encounter from the head of the queue and shows any rewards in
	/// DB.mAssetData before running the next action. The removal does nothing unless an Encounter
	/// action is the one running.
	/// </summary>
	private void _StartField()
	{
		RemoveTopCellActionWithCheckType(eCellActionType.Encounter);

		UserData.AssetData assetData = NullCheckUtil.GetDataFromList(DB.mAssetData, 0);

		// 勇者化ガチャのチケットを取得させる際は、報酬のポップアップを出さないようにする
		if (assetData != null &&
		    assetData.type == GameClass.eAssetType.Item &&
		    assetData.id == DB.mConstantParam.brave_item_id_3)
		{
			// The asset data is left in place here, so LateUpdate does not drive the queue. OnGoal
			// checks the same item and shows the get-item popup before the goal screen.
			ExecCellAction();
		}
		else
		{
			CheckRecieveItemAndOpenGetItem(ExecCellAction);
		}
	}

	private void Init_Trigger(string _fieldName)
	{
		m_triggerRunner.triggerData = m_mAllTrigger.Where(_item => _item.fieldName == _fieldName).ToArray();
	}

	/// <summary>
	/// Uses m_maxLoadCount, so it must come after PreInit has loaded the tile map.
	/// </summary>
	public void EncounterStepInitialize()
	{
		stepCount = DB.GetStageStep();

		m_mapEncounterModel.OnRequireStageEnemies = DB.GetStageEnemies;
		m_mapEncounterModel.InitializeEncounterStep(m_maxLoadCount);
	}

	/// <summary>
	/// For example, a stage id of 0 or -3 loads the tile data of stage DEFAULT_STAGE_NAME. The
	/// progress bar denominator is the road tile count of whatever map was loaded.
	/// </summary>
	private IEnumerator CreateStaticField(int _stageName, System.Action _onEnd)
	{
		int stageName = _stageName;
		if (stageName <= 0)
		{
			stageName = DEFAULT_STAGE_NAME;
		}
		yield return LoadAndCreateTipData(stageName);

		m_maxLoadCount = m_tileMapData.GetRoadCount();

		m_fieldMap.Async_CreateStatic(m_tileMapData, _onEnd);
	}

	private IEnumerator CreateNpcField(System.Action _onEnd)
	{
		// NPC taps start their trigger. If that trigger becomes active, the walk press is
		// cancelled, so the tap does not also start walking.
		m_fieldMap.cb_onPressNPC =
			delegate (int _triggerId)
			{
				m_triggerRunner.OnTapNPC(_triggerId);

				// 踏んだだけで移動のONにならないように制御
				if (m_triggerRunner.activeTrigger != null)
				{
					m_isMovePressing = false;
				}
			};

		// NPCの表示位置調整
		m_fieldMap.cb_getEventNPCOffset =
			delegate (int _triggerId)
			{
				return m_triggerRunner.GetTriggerViewOffset(_triggerId);
			};


		m_fieldMap.Async_CreateNpc(m_tileMapData, _onEnd);

		yield break;
	}

	/// <summary>
	/// Loads one CSV text asset per tile layer, each named from the stage id and that layer's name.
	/// It waits until all are loaded, parses them into one TileMapData, applies the stage's bonded
	/// id and unloads the CSVs.
	/// </summary>
	private IEnumerator LoadAndCreateTipData(int _stageId)
	{
		ResourcePool<MapTip_Static.eLayer, TextAsset> csvResourcePool = new ResourcePool<MapTip_Static.eLayer, TextAsset>();

		TipCsvData csvData = new TipCsvData();

		foreach (MapTip_Static.eLayer _layerKey in Enum.GetValues(typeof(MapTip_Static.eLayer)))
		{
			// A copy for each loop pass, captured by the async callback so each text lands under
			// its own layer key.
			MapTip_Static.eLayer key = _layerKey;
			csvResourcePool.Load_Add(key, GameDataWarehouse.GetTileDataPath(_stageId.ToString()), GameDataWarehouse.GetTileDataName(_stageId.ToString(), NullCheckUtil.GetDataFromList(MapTip_Static.TILE_LAYER_NAMES, (int)_layerKey)));
			csvResourcePool.GetAsync(key, (TextAsset _asset) => { csvData[key] = _asset.text; });
		}
		// Polls once per frame. The coroutine only finishes after every layer's callback has
		// filled csvData.
		while (!csvResourcePool.IsLoaded())
		{
			yield return null;
		}

		TileMapData tileMapData = TiledDataAnalyzer.Analyze(csvData);

		s_stage_text.Record stageText = StaticTextLoader.GetStageText(_stageId);
		tileMapData.SetData_BondId(stageText.bonded_id);

		m_tileMapData = tileMapData;

		csvResourcePool.UnLoad();
	}

	private IEnumerator CreateEvent()
	{
		fieldEventRunner.flagManager = fieldFlagDic;
		// Added with +=, so calling Load twice makes the trigger runner receive two end notices
		// per event.
		fieldEventRunner.cb_onEnd += (int _option) => m_triggerRunner.OnEndEvent();
		fieldEventRunner.adventureEventDatas = StaticTextLoader.s_ADVEventDataList.ToArray();
		//_________

		yield break;
	}

	private IEnumerator CreateEventTrigger()
	{
		// Trigger
		m_mAllTrigger = StaticTextLoader.AdvEventTriggerDataList.ToArray();
		yield break;
	}



	/// <summary>
	/// Queues what entering a cell causes, in this order: a move trigger on the cell just left, a
	/// boss-defeat trigger, then the goal. Encounters are queued separately through OnEncounterMap.
	/// </summary>
	private void CellEventCheck()
	{
		// タイル情報の取得
		TileMapData.Tile tile = m_tileMapData.GetTile(fieldGudetama.ActiveIndex.Key, fieldGudetama.ActiveIndex.Value);

		// 動いたあとのイベントチェック
		bool triggerCheck = m_triggerRunner.Check_OnPlayerMovedCell(fieldGudetama.BeforeActiveIndex.Key, fieldGudetama.BeforeActiveIndex.Value);
		// The check only reports. MoveTriggerRun runs the trigger later, when the action reaches
		// the head of the queue.
		if (triggerCheck)
		{
			AddCellAction(eCellActionType.Event, MoveTriggerRun);
		}


		//________
		// Stage Encounter
		bool encounterCheck = m_mapEncounterModel.EncounterCheck();

		//_____________
		// ボス戦確認
		if (encounterCheck)
		{
			UserData.StageEnemy activeEnemy;
			// Boss-defeat triggers are checked only when an encounter fires and RequestActiveEnemy
			// returns an enemy flagged as boss.
			if (NullCheckUtil.Execute_Func(RequestActiveEnemy, out activeEnemy) && activeEnemy != null && activeEnemy.isBoss)
			{
				// ボス倒しトリガー確認
				bool bossDeadTrigger = m_triggerRunner.Check_OnDeadBoss();
				if (bossDeadTrigger)
				{
					AddCellAction(eCellActionType.Event, BossDeadTriggerRun);
				}
			}
		}

		//_____________
		// ゴール確認
		if (tile != null && tile.road_event == TileMapData.Tile.eRoadEvent.End)
		{
			AddCellAction(eCellActionType.Goal, OnGoal);
		}
	}

	/// <summary>
	/// Called by the character for each cell entered. The encounter gauge is added to before events
	/// are checked.
	/// </summary>
	private void OnMovedCell()
	{
		// エンカウントのゲージを加算
		m_mapEncounterModel.MoveCell();

		CellEventCheck();
	}

	/// <summary>
	/// The trigger runner calls this to start an event. A trigger with a box id first goes through
	/// the box flow, and the resulting box state flag is set before the event runs, so event text
	/// can branch on it. Every path returns true.
	/// </summary>
	private bool OnReceiveStartTrigger(int _triggerId, int _eventId)
	{
		// ボックス確認
		AdventureEventTrigger trigger = m_triggerRunner.GetActTrigger(_triggerId);
		if (trigger != null && trigger.boxID > 0)
		{
			int boxId = trigger.boxID;

			// ボックス種類の確認
			LockEncounterInput();
			// Input stays locked during the box popups. All three outcomes unlock it again and
			// then run the same event.
			OpenBoxSequence(boxId, () =>
			{
				UserData.StageBox stageBox = DB.GetStageBox(boxId);
				// Re-reads the box after opening, so the field_box flag shows whether it can still
				// be opened.
				SetFieldBoxFlag(boxId, stageBox != null && stageBox.isCanOpen);

				m_triggerRunner.SetBoxOpenStateFlag(FieldEventTriggerRunner.eBoxState.Opening);

				UnLockEncounterInput();
				fieldEventRunner.Run(_eventId);
			},
			() =>
			{
				m_triggerRunner.SetBoxOpenStateFlag(FieldEventTriggerRunner.eBoxState.Cancel);

				UnLockEncounterInput();
				fieldEventRunner.Run(_eventId);
			},
			() =>
			{
				m_triggerRunner.SetBoxOpenStateFlag(FieldEventTriggerRunner.eBoxState.Opened);

				UnLockEncounterInput();
				fieldEventRunner.Run(_eventId);
			});

			return true;
		}

		fieldEventRunner.Run(_eventId);

		return true;
	}

	/// <summary>
	/// Shows the goal result. The first clear of a stage with a manga shows that manga first. When
	/// the first reward asset is the third brave item, the get-item popup comes before the goal
	/// screen.
	/// </summary>
	private void OnGoal()
	{
		LockEncounterInput();

		if (!IsClearedStage && MangaId > 0)
		{
			OpenFirstClearMangaPopup(
				delegate
				{
					UserData.AssetData assetData = NullCheckUtil.GetDataFromList(DB.mAssetData, 0);

					if (assetData != null &&
						assetData.type == GameClass.eAssetType.Item &&
						assetData.id == DB.mConstantParam.brave_item_id_3)
					{
						CheckRecieveItemAndOpenGetItem(fieldResultUI.OpenGoal);
					}
					else
					{
						fieldResultUI.OpenGoal();
					}
				});
			return;
		}

		fieldResultUI.OpenGoal();
	}

	private void MoveTriggerRun()
	{
		// Uses the previous cell, which is the one CellEventCheck tested.
		m_triggerRunner.OnPlayerMovedCell(fieldGudetama.BeforeActiveIndex.Key, fieldGudetama.BeforeActiveIndex.Value);
	}

	private void BossDeadTriggerRun()
	{
		m_triggerRunner.OnDeadBoss();
	}



	private void Start()
	{
	}

	/// <summary>
	/// Each frame: step the character, update the progress bar, read touch, then handle menu flick
	/// and walking. Both are skipped, and walking stops, while a button press is not allowed or a
	/// trigger is active.
	/// </summary>
	private void Update()
	{
		fieldGudetama.UpdateRequest();

		// Progress is steps plus the fraction of the current step, over the road count. For
		// example, 3 steps, OnceNormalize 0.5 and 10 road tiles give 0.35. No road tiles gives 0.
		float percent = m_maxLoadCount == 0 ? 0f : ((float)stepCount + fieldGudetama.OnceNormalize) / (float)m_maxLoadCount;

		if (fieldUI)
		{
			fieldUI.UpdateLoadPercent(percent);
		}

		m_touchController.Update();

		if (ConditionForButtonPressUtil.CanCommonPress(CacheTransform) && m_triggerRunner.activeTrigger == null)
		{
			sysTouchController.TouchParam nowTouchParam = m_touchController.GetActiveTouchParam(0);
			Update_Menu(nowTouchParam);

			Update_MoveCharacter(nowTouchParam);
		}
		else
		{
			m_isMovePressing = false;
			Update_CharacterMove(false);
		}
	}

	private void Update_Menu(sysTouchController.TouchParam _param)
	{
		// No flick menu while any popup is open.
		if (PopupManager.Instance.GetCurrent() != null)
		{
			return;
		}

		if (m_enableTouch && m_isMovePressing)
		{
			// A leftward drag longer than MENU_FLICK_LENGTH during a walk press opens the menu.
			if (_param.deltaMoveVec.x < -GameDataWarehouse.MENU_FLICK_LENGTH)
			{
				OpenMenu();
			}
		}
	}

	private void Update_MoveCharacter(sysTouchController.TouchParam _param)
	{
		// Walking starts only after the press has been held, without dragging more than 20, for
		// INPUT_MAX_WAIT seconds. At 60 fps that is about six frames. Any break resets the wait.
		if (m_isMovePressing && !isDisableTouch && _param.isTouching && _param.deltaMoveDist <= 20F)
		{
			// 押しっぱなしだと移動を行わない仕様追加
			m_inputWait = Mathf.Clamp(m_inputWait + Time.deltaTime, 0f, INPUT_MAX_WAIT);
			bool nowPointerOn = m_inputWait >= INPUT_MAX_WAIT;
			Update_CharacterMove(nowPointerOn);
		}
		else
		{
			m_inputWait = 0;
			Update_CharacterMove(false);
		}
	}

	/// <summary>
	/// Opening the menu stops walking by disabling both the field UI and the walk button listener.
	/// It does nothing if the menu is already open.
	/// </summary>
	private void OpenMenu()
	{
		if (m_disableTouchByMenuOperation)
		{
			return;
		}

		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
		m_system_voice.Play(5, SerifVoice.VoiceType.system_voice);

		// Without a menu view, only the sound and voice play and the field stays usable.
		if (menu_ui != null)
		{
			menu_ui.Open();
			menu_ui.activeInput = true;
			m_disableTouchByMenuOperation = true;
			fieldUI.DisableInput();
			m_pressingButtonListener.DisableInput();
		}
	}

	/// <summary>
	/// Does the reverse of OpenMenu. It does nothing unless the menu flag is set.
	/// </summary>
	private void CloseMenu()
	{
		if (!m_disableTouchByMenuOperation)
		{
			return;
		}

		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);

		if (menu_ui != null)
		{
			menu_ui.Close();
			menu_ui.activeInput = false;
			m_disableTouchByMenuOperation = false;
			fieldUI.EnableInput();
			m_pressingButtonListener.EnableInput();
		}
	}

	/// <summary>
	/// Closes the menu without sound and without turning field input back on. Used during PreInit,
	/// where input is restored later.
	/// </summary>
	private void ForceCloseMenu()
	{
		if (menu_ui != null)
		{
			menu_ui.Close();
		}
		m_disableTouchByMenuOperation = false;
	}

	/// <summary>
	/// Runs after Update: refreshes the map around the character, then, once the stage has started
	/// and no reward asset is pending, tries to run the head cell action. ExecCellAction returns
	/// early while one is running, so each action is started once.
	/// </summary>
	private void LateUpdate()
	{
		if (m_isEnabledFirstFrame)
		{
			m_isEnabledFirstFrame = false;
			return;
		}

		m_fieldMap.Update(fieldGudetama.transform);

		if (!m_isStartedStage)
		{
			return;
		}

		if (NullCheckUtil.IsNullOrEmpty_Collection(DB.mAssetData))
		{
			ExecCellAction();
		}
	}

	/// <summary>
	/// Sets the delegates to null, which removes every handler, including the OnStop added in Load.
	/// </summary>
	private void OnDestroy()
	{
		m_mapEncounterModel.OnEncounter = null;
		fieldGudetama.OnMovedCell = null;
	}

	/// <summary>
	/// Encounters only queue an action. The battle starts when the action reaches the head, after
	/// any Event or Goal queued before it.
	/// </summary>
	private void OnEncounterMap()
	{
		AddCellAction(eCellActionType.Encounter, EncounterExec);
	}

	/// <summary>
	/// The action stays at the head while the battle runs. _StartField removes it when the field
	/// starts again.
	/// </summary>
	private void EncounterExec()
	{
		// 戦闘画面以外の操作ブロック
		LockEncounterInput();

		NullCheckUtil.Execute_Action(OnEncounter);
	}

	/// <summary>
	/// Blocks walking and field UI during battles, box popups, item effects, the goal and fade-out.
	/// Each caller is matched by UnLockEncounterInput or by the scene changing.
	/// </summary>
	public void LockEncounterInput()
	{
		m_enableTouch = false;

		if (fieldUI)
		{
			fieldUI.DisableInput();
		}

		if (m_pressingButtonListener != null)
		{
			m_pressingButtonListener.DisableInput();
		}
	}

	public void UnLockEncounterInput()
	{
		m_enableTouch = true;

		if (fieldUI)
		{
			fieldUI.EnableInput();
		}

		if (m_pressingButtonListener != null)
		{
			m_pressingButtonListener.EnableInput();
		}
	}

	private void Update_CharacterMove(bool _isMove)
	{
		fieldGudetama.UpdateMoveMoveState(_isMove);
	}

	/// <summary>
	/// Pressing counts as walking only when buttons may be pressed and no cell action is running.
	/// On stage 1, the first such press after IsFirstViewStage is set shows the first-stage
	/// tutorial, once.
	/// </summary>
	private void OnChangeMovePressing(bool _isPressing)
	{
		if (!ConditionForButtonPressUtil.CanCommonPress(CacheTransform))
		{
			m_isMovePressing = false;
			return;
		}

		m_isMovePressing = _isPressing && !m_isCallingCellAction;

		if (m_isMovePressing && m_isNeedToShowFirstView)
		{
			// チュートリアル
			if (m_stageId == 1)
			{
				Tutorial_CheckAndCauseFirstStage();
			}

			m_isNeedToShowFirstView = false;
			return;
		}
	}

	/// <summary>
	/// The press is ignored when common button conditions fail, so the listener never sees a down
	/// without the matching state.
	/// </summary>
	public void OnWalkButtonDown()
	{
		if (!ConditionForButtonPressUtil.CanCommonPress(CacheTransform))
		{
			return;
		}

		// デモ表示するならシーン側で表示を切りかえる
		m_pressingButtonListener.OnButtonDown();
	}

	public void OnWalkButtonUp()
	{
		if (!ConditionForButtonPressUtil.CanCommonPress(CacheTransform))
		{
			return;
		}

		// デモ非表示するならシーン側で表示を切りかえる
		m_pressingButtonListener.OnButtonUp();
	}

	/// <summary>
	/// Flag changes show or hide every NPC whose trigger uses that flag name as its view flag. The
	/// brave-walker flag also switches the character's look.
	/// </summary>
	private void OnFieldFlagChange(string _flagName, bool _value)
	{
		//____________________
		// NPCのViewFlag関連
		int[] triggerIds = m_triggerRunner.GetTriggerIdsByViewFlag(_flagName).ToArray();

		m_fieldMap.SetNPCState(_value, triggerIds);


		//______________
		// ブレイブウォーカー化変化
		if (fieldGudetama && _flagName == FieldEventTriggerRunner.BRAVE_WALKER_FLAG_NAME)
		{
			fieldGudetama.ChangeView(_value);
		}
	}


	private void OnDisable()
	{

	}

	/// <summary>
	/// Reads touch once on enable so input held from before does not look like a new touch on the
	/// next frame.
	/// </summary>
	private void OnEnable()
	{
		m_isEnabledFirstFrame = true;
		m_touchController.Update();
	}




	/// <summary>
	/// Appends to both lists at once, keeping their indexes aligned.
	/// </summary>
	private void AddCellAction(eCellActionType _cellActionType, System.Action _action)
	{
		m_cellActions.Add(_action);
		m_cellActionTypes.Add(_cellActionType);
	}

	/// <summary>
	/// Removes the head only when an action is running and its type matches. Otherwise it does
	/// nothing, so a trigger ending for an Encounter head leaves that encounter queued.
	/// </summary>
	private void RemoveTopCellActionWithCheckType(eCellActionType _cellActionType)
	{
		if (!m_isCallingCellAction)
		{
			return;
		}

		// On an empty list this yields None, which never equals a real type passed in.
		eCellActionType nowTop = m_cellActionTypes.FirstOrDefault();
		if (nowTop != _cellActionType)
		{
			return;
		}

		int actionCount = m_cellActions.Count;
		if (actionCount > 0)
		{
			m_cellActions.RemoveAt(0);
		}

		int typeCount = m_cellActionTypes.Count;
		if (typeCount > 0)
		{
			m_cellActionTypes.RemoveAt(0);
		}

		m_isCallingCellAction = false;
	}

	private void ClearCellActions()
	{
		m_cellActions.Clear();
		m_cellActionTypes.Clear();
		m_isCallingCellAction = false;
	}

	/// <summary>
	/// Starts the head action if none is running and marks it running. The action stays in the list
	/// until its type-specific completion removes it.
	/// </summary>
	private void ExecCellAction()
	{
		if (m_isCallingCellAction)
		{
			return;
		}

		System.Action nowAction = m_cellActions.FirstOrDefault();
		if (nowAction == null)
		{
			return;
		}

		// The running flag is set only after the call returns.
		NullCheckUtil.Execute_Action(nowAction);

		m_isCallingCellAction = true;
	}



	//_________________
	//
	private static readonly List<string[]> POPUP_FIELD_OUT_WARING_PARTS_KEY = new List<string[]>()
	{
		new string[] { "StageOutWarningWindow", "Home" },
		new string[] { "StageOutWarningWindow", "Map" },
		new string[] { "StageOutWarningWindow", "Book" },

		new string[] { "StageOutWarningWindow", "Gacha" },
		new string[] { "StageOutWarningWindow", "Shop" },
		new string[] { "StageOutWarningWindow", "Treasure" },
		new string[] { "StageOutWarningWindow", "Setting" },
		new string[] { "StageOutWarningWindow", "Help" },
	};

	/// <summary>
	/// Shows an OK/Cancel warning with the destination name filled into both the window text and
	/// the bottom warning text. Only OK runs _onPressOk. The handler is created first so the
	/// buttons can close the queued popup later.
	/// </summary>
	private void OpenOutWarningPopup(eOutReason _reason, System.Action _onPressOk)
	{
		s_window_text.Record wRecord = StaticTextLoader.GetWindowText(GameDataWarehouse.POPUP_FIELD_OUT_WARING_CONTENT_KEY);
		PopupQueHander handler = new PopupQueHander();

		string gotoName = StaticTextLoader.GetBranchText(POPUP_FIELD_OUT_WARING_PARTS_KEY[(int)_reason]);

		string bwcText = string.Format(StaticTextLoader.GetBranchText(GameDataWarehouse.POPUP_FIELD_OUT_WARING_TEXT_KEY), gotoName);

		// A missing window text becomes an empty string before formatting.
		string content = wRecord.content == null ? string.Empty : wRecord.content;
		content = string.Format(content, gotoName);

		Popup_Common.PopupCommonParam param = new Popup_Common.PopupCommonParam()
		{
			bottomWarningContent = bwcText,
			enableWarningIcon = true,
			title = wRecord.title,
			content = content,
			buttonType = Popup_Common.eButtonType.OkCancel,

			onPressCancel = () =>
			{
				PopupManager.Instance.Close(handler);
			},

			onPressOk = () =>
			{
				PopupManager.Instance.Close(handler);
				NullCheckUtil.Execute_Action(_onPressOk);
			}
		};

		PopupQueHander popup = PopupManager.Instance.Open<Popup_Common>(param);
		handler.OverrideQue(popup);
	}

	/// <summary>
	/// Shows the first-clear manga full screen and calls _onClosed when it is dismissed. A missing
	/// manga record calls it straight away.
	/// </summary>
	private void OpenFirstClearMangaPopup(System.Action _onClosed)
	{
		s_manga.Record mangaData = StaticTextLoader.GetMangaData(MangaId);
		if (mangaData == null)
		{
			NullCheckUtil.Execute_Action(_onClosed);
			return;
		}

		PopupQueHander handler = new PopupQueHander();

		Popup_AllScreenMultipleImage.Param param = new Popup_AllScreenMultipleImage.Param(StaticTextLoader.GetMangaPageNames(mangaData),
		() =>
		{
			NullCheckUtil.Execute_Action(_onClosed);
		}, null, null, MangaId);

		PopupQueHander popup = PopupManager.Instance.Open<Popup_AllScreenMultipleImage>(param);
		handler.OverrideQue(popup);
	}

	/// <summary>
	/// The menu's Party action closes the menu before the deck popup, so input comes back when that
	/// popup is dismissed. Home and Map ask for confirmation, while Gacha, Shop and Book leave
	/// directly.
	/// </summary>
	private void SetMenuEvents()
	{
		if (menu_ui == null)
		{
			return;
		}

		menu_ui.onPressClose += CloseMenu;

		menu_ui.onPressParty += () =>
		{
			CloseMenu();
			PopupManager.Instance.Open<Popup_PartyChange>(new System.Action<UserData.DeckData>(delegate (UserData.DeckData _deck)
					{
						NullCheckUtil.Execute_Action(OnChangeDeck);
					}));
		};
		menu_ui.onPressHome = OnRequestGoHome;
		menu_ui.onPressAdventure = OnRequestGoWorldMap;
        menu_ui.onPressGacha = OnRequestGoGacha;
        menu_ui.onPressShop = OnRequestGoShop;
		menu_ui.onPressMap = OnRequestGoTreasure;
		menu_ui.onPressBook = OnRequestGoBook;
		menu_ui.onPressSettings = OnRequestGoSettings;
		menu_ui.onPressHelp = OnRequestGoHelp;

		menu_ui.onPressTools = OnRequestUiItem;
	}

	/// <summary>
	/// Lists field items with the amount left after stage use, plus owned material items.
	/// </summary>
	private void OnRequestUiItem()
	{
		List<UIIcon.IconItem.IconItemData> remainItemsList = GetRemainFieldItems();

		PopupManager.Instance.Open<Popup_ItemList>(new System.Action<int, int>(OnRequestUseItem), null, StaticResourcePool.ItemIconSpritePool, remainItemsList, GetMaterialItems(), UseBattleItemCheck);
	}

	/// <summary>
	/// Remaining is owned minus used in this stage, never below zero. For example, 5 owned and 2
	/// used gives 3, while 2 owned and 3 used gives 0 and the item is left out.
	/// </summary>
	private List<UIIcon.IconItem.IconItemData> GetRemainFieldItems()
	{
		List<UIIcon.IconItem.IconItemData> result = new List<UIIcon.IconItem.IconItemData>();

		StageUsedItem usedItems = GetStageUsedItem();

		IEnumerable<GameData.ItemData> useFieldItemsList = DB.GetCanUseFieldItems();
		foreach (GameData.ItemData _itemData in useFieldItemsList)
		{
			UserData.UserItem userItem = DB.GetUserItemData(_itemData.itemId);

			int ownCountByMaster = userItem == null ? 0 : userItem.amount;

			int usedCountByField = usedItems == null ? 0 : usedItems.Get(_itemData.itemId);

			int remainCount = Mathf.Max(0, ownCountByMaster - usedCountByField);
			if (remainCount <= 0)
			{
				continue;
			}

			UIIcon.IconItem.IconItemData item = new UIIcon.IconItem.IconItemData()
			{
				itemId = _itemData.itemId,
				itemCount = remainCount
			};

			result.Add(item);
		}

		return result;
	}

	private List<UIIcon.IconItem.IconItemData> GetMaterialItems()
	{
		List<UIIcon.IconItem.IconItemData> result = new List<UIIcon.IconItem.IconItemData>();

		IEnumerable<GameData.ItemData> materials = DB.GetCategoryItemDatas(GameClass.eItemCategory.Material);
		foreach (GameData.ItemData _item in materials)
		{
			UserData.UserItem userItem = DB.GetUserItemData(_item.itemId);
			if (userItem == null || userItem.amount <= 0)
			{
				continue;
			}

			UIIcon.IconItem.IconItemData item = new UIIcon.IconItem.IconItemData()
			{
				itemId = _item.itemId,
				itemCount = userItem.amount
			};

			result.Add(item);
		}

		return result;
	}

	/// <summary>
	/// Movement and the menu are disabled while the item request runs. If the first request reports
	/// false, the second takes over: success goes to OnEndUseItem, and cancel turns the UI back on.
	/// </summary>
	private void OnRequestUseItem(int _itemId, int _count)
	{
		//_________
		// 移動停止
		fieldUI.DisableInput();
		menu_ui.activeInput = false;

		//_________
		// アイテム使用処理
		bool isAdaptionOnField = false;
		NullCheckUtil.Execute_Func(RequestUseItem_NotAdaptionOnField, _itemId, _count, out isAdaptionOnField);
		if (!isAdaptionOnField)
		{
			RequestUseItem_AdaptionOnField(_itemId,
				() =>
				{
					OnEndUseItem(_itemId);
				}, 
				() =>
				{
					fieldUI.EnableInput();
					menu_ui.activeInput = true;
				});
		}
		else
		{
			OnEndUseItem(_itemId);
		}

	}

	/// <summary>
	/// CloseMenu turns field input back on, so the lock right after it is needed to keep the field
	/// frozen for the effect or popup. Both paths end in OnEndUseItemWithEffect.
	/// </summary>
	private void OnEndUseItem(int _itemId)
	{
		CloseMenu();


		LockEncounterInput();
		menu_ui.activeInput = false;

		if (!StartFieldItemUseEff(_itemId, OnEndUseItemWithEffect))
		{
			// ポップアップを出して終了する
			OpenUsedItemPopup(_itemId, OnClosedConfirmPopup);
		}
	}

	// フィールドのアイテムのエフェクトを再生
	private bool StartFieldItemUseEff(int _itemId, System.Action _onPlayedEff)
	{
		// アイテムデータ
		s_item_text.Record itemRecord = StaticTextLoader.GetItemText(_itemId);
		if (itemRecord.effect_id <= 0)
		{
			return false;
		}

		// エフェクトデータ
		s_field_eff_param.Record effRecord = StaticTextLoader.GetFieldEffParam(itemRecord.effect_id);
		if (StringUtil.IsNullOrEmptyOrWhiteSpace(effRecord.eff_name))
		{
			return false;
		}

		// エフェクトを開始
		int taskKey = m_effectManager.StartEffect((StageEffectManager.eEffType)effRecord.field_eff_type, effRecord.eff_name);

		// 開始できなかったら終了
		if (taskKey < 0)
		{
			return false;
		}

		// ボイス開始
		List<string> ItemVoices = StaticTextLoader.GetItemVoices(_itemId, StaticTextLoader.IsGyudeJob(DB.GetDeckJobId()));
		// One voice is played as is. With more than one, a random index from 0 to Count-1 is
		// chosen.
		if (ItemVoices.Count > 0)
		{
			string voice = ItemVoices[0];
			if (ItemVoices.Count > 1)
			{
				voice = ItemVoices[UnityEngine.Random.Range(0, ItemVoices.Count)];
			}

			m_buff_debuff_voice.Play(voice, false);
		}

		// イベントを終了時に終わる処理を登録
		m_effectManager.OnEndEffect = delegate(int _taskKey)
		{
			if (taskKey != _taskKey)
			{
				return;
			}

			// 終了したら終了の設定をリセット
			m_effectManager.OnEndEffect = null;

			NullCheckUtil.Execute_Action(_onPlayedEff);
		};

		return true;
	}

	// ポップアップを閉じる際の処理
	private void OnClosedConfirmPopup()
	{
		OnEndUseItemWithEffect();
	}

	private void OnEndUseItemWithEffect()
	{
		UnLockEncounterInput();
		menu_ui.activeInput = true;

		NullCheckUtil.Execute_Action(OnEndUseItemEffect);
	}

	/// <summary>
	/// Shows an OK-only popup with the item's name. _onClosed runs from onClosed, after the popup
	/// has actually gone.
	/// </summary>
	private void OpenUsedItemPopup(int _itemId, System.Action _onClosed)
	{
		PopupQueHander handler = new PopupQueHander();

		s_window_text.Record wRecord = StaticTextLoader.GetWindowText("FieldItemUsed");

		string content = wRecord.content == null ? string.Empty : wRecord.content;
		string itemName = StaticTextLoader.GetItemText(_itemId).name;
		content = string.Format(content, itemName == null ? string.Empty : itemName);

		PopupQueHander popup = PopupManager.Instance.Open<Popup_Common>(
			new Popup_Common.PopupCommonParam()
			{
				buttonType = Popup_Common.eButtonType.OkOnly,
				title = wRecord.title,
				content = content,
				onPressOk = () =>
				{
					PopupManager.Instance.Close(handler);
				},
				onClosed = (bool _notUse) =>
				{
					NullCheckUtil.Execute_Action(_onClosed);
				}
			}
		);
		handler.OverrideQue(popup);
	}

	private void OpenNotImplementedPopup()
	{
		s_window_text.Record wRecord = StaticTextLoader.GetWindowText("NotImplemented");
		PopupQueHander handler = new PopupQueHander();
		Popup_Common.PopupCommonParam param = new Popup_Common.PopupCommonParam()
			{
				enableWarningIcon = false,
				title = wRecord.title,
				content = wRecord.content,
				buttonType = Popup_Common.eButtonType.OkOnly,

				onPressOk = () =>
				{
					PopupManager.Instance.Close(handler);
				}
			};

		PopupQueHander popup = PopupManager.Instance.Open<Popup_Common>(param);
		handler.OverrideQue(popup);
	}

	/// <summary>
	/// Red boxes use the constant red-box item. A missing item id cancels at once. Not holding the
	/// item shows a not-enough popup that cancels on OK. Otherwise a use-item popup opens or
	/// cancels the box.
	/// </summary>
	private void OpenRedBoxPopup(int _boxId, System.Action _onOpen, System.Action _onCancel)
	{
		int itemId = DB.mConstantParam == null ? 0 : DB.mConstantParam.redBoxOpenItemId;
		if (itemId <= 0)
		{
			NullCheckUtil.Execute_Action(_onCancel);
			return;
		}

		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		PopupQueHander handler = new PopupQueHander();

		UserData.UserItem userItem = DB.GetUserItemData(itemId);
		if (userItem == null || userItem.amount <= 0)
		{
			s_item_text.Record itemRecord = StaticTextLoader.GetItemText(itemId);

			s_window_text.Record wRecord = StaticTextLoader.GetWindowText(GameDataWarehouse.COMMON_ITEM_NOT_ENOUGH);

			Popup_Common.PopupCommonParam param = new Popup_Common.PopupCommonParam()
			{
				buttonType = Popup_Common.eButtonType.OkOnly,
				title = wRecord.title == null ? string.Empty : wRecord.title,
				content = string.Format(wRecord.content == null ? string.Empty : wRecord.content, itemRecord.name == null ? string.Empty : itemRecord.name),

				onPressOk = () =>
				{
					PopupManager.Instance.Close(handler);
					NullCheckUtil.Execute_Action(_onCancel);
				}
			};

			PopupQueHander notEnoughPopup = PopupManager.Instance.Open<Popup_Common>(param);
			handler.OverrideQue(notEnoughPopup);
			
			return;
		}

		Popup_UseBattleItem.UseItemDataParam useItemDataParam = new Popup_UseBattleItem.UseItemDataParam
		(
			new UIIcon.IconItem.IconItemData()
			{
				itemId = itemId,
				itemCount = userItem.amount,
			},

			(int _count) =>
			{
				PopupManager.Instance.Close(handler);
				NullCheckUtil.Execute_Action(_onOpen);
			},

			() =>
			{
				PopupManager.Instance.Close(handler);
				NullCheckUtil.Execute_Action(_onCancel);
			},

			UseBattleItemCheck
		);

		PopupQueHander popup = PopupManager.Instance.Open<Popup_UseBattleItem>(useItemDataParam);
		handler.OverrideQue(popup);
	}

	/// <summary>
	/// Blue boxes go through the lucky chance popup. Its first callback opens the box and its
	/// second cancels.
	/// </summary>
	private void OpenBlueBoxPopup(int _boxId, System.Action _onOpen, System.Action _onCancel)
	{
		PopupQueHander handler = new PopupQueHander();

		PopupQueHander popup = PopupManager.Instance.Open<Popup_LuckyChance>
		(
			new System.Action(() =>
			{
				PopupManager.Instance.Close(handler);
				NullCheckUtil.Execute_Action(_onOpen);
			}),
			new System.Action(() =>
			{
				PopupManager.Instance.Close(handler);
				NullCheckUtil.Execute_Action(_onCancel);
			}),
			false
		);
		handler.OverrideQue(popup);
	}

	/// <summary>
	/// Shows rewards waiting in DB.mAssetData, clears them on close, then continues. With no
	/// rewards it continues at once.
	/// </summary>
	private void CheckRecieveItemAndOpenGetItem(System.Action _onClosed)
	{
		if (NullCheckUtil.IsNullOrEmpty_Collection(DB.mAssetData))
		{
			NullCheckUtil.Execute_Action(_onClosed);
			return;
		}

		// 宝箱を開けたときモーダルウィンドウ内のボタンが使えないので編集
		GetPopupOpenner.Open(DB.mAssetData, () =>
			{
				DB.mAssetData = null;
				NullCheckUtil.Execute_Action(_onClosed);
			});
	}

	private void OnRequestUiGoBook()
	{
		OnOutField.Invoke(eOutReason.Book);
	}

	private void OnRequestGoHome()
	{
		m_system_voice.Play(36, SerifVoice.VoiceType.system_voice);
		OpenOutWarningPopup(eOutReason.Home,
			() =>
			{
				m_system_voice.Play(6, SerifVoice.VoiceType.system_voice);
				NullCheckUtil.Execute_Action(OnGiveUpField);
			});
	}

	/// <summary>
	/// Sets the home input adventure flag before the warning, so the flag stays set even if the
	/// player cancels.
	/// </summary>
	private void OnRequestGoWorldMap()
	{
		StaticHomeInputData.isAdventure = true;
		m_system_voice.Play(36, SerifVoice.VoiceType.system_voice);
		OpenOutWarningPopup(eOutReason.Map,
			() =>
			{
				m_system_voice.Play(9, SerifVoice.VoiceType.system_voice);
				NullCheckUtil.Execute_Action(OnGiveUpField);
			});
	}

    private void OnRequestGoGacha()
    {
        OnOutField.Invoke(eOutReason.Gacha);
    }

    private void OnRequestGoShop()
    {
        OnOutField.Invoke(eOutReason.Shop);
    }

	private void OnRequestGoTreasure()
	{
		MenuUICallBackTemplate.RequestGoTreasure(null);
	}

	private void OnRequestGoBook()
	{
		OnOutField.Invoke(eOutReason.Book);
	}

	private void OnRequestGoSettings()
	{
		Singleton<SceneManager>.Instance.ChangeScene(SceneManager.eScene.Settings);
	}

	private void OnRequestGoHelp()
	{
		s_window_text.Record wRecord = StaticTextLoader.GetWindowText("WabPageConfirm");
		// The help URL comes from common text and is opened only after OK and only if it is not
		// empty.
		PopupManager.Instance.CreateCommonPopup(wRecord, Popup_Common.eButtonType.OkCancel, () => { }, null, false, (bool _selectOk) =>
		{
			if (_selectOk)
			{
				string url = StaticTextLoader.GetCommonText("Help_URL");
				if (!string.IsNullOrEmpty(url))
				{
					Application.OpenURL(url);
				}
			}
		});
	}

	/// <summary>
	/// For example, box 12 sets the flag "field_box_12".
	/// </summary>
	private void SetFieldBoxFlag(int _boxId, bool _isCanOpen)
	{
		fieldFlagDic.SetFlag("field_box_" + _boxId, _isCanOpen);
	}

	public void SetBossAlive(bool _alive)
	{
		m_triggerRunner.SetBossAlive(_alive);
	}

	/// <summary>
	/// A missing box, a box that cannot be opened, type None or an unknown type all end in
	/// _canNotOpen. Wood boxes open at once. Blue and red boxes first need their popup to agree.
	/// </summary>
	private void OpenBoxSequence(int _boxId, System.Action _onOpen, System.Action _onCanceled, System.Action _canNotOpen)
	{
		UserData.StageBox boxData = DB.GetStageBox(_boxId);
		if (boxData == null)
		{
			NullCheckUtil.Execute_Action(_canNotOpen);
			return;
		}
		else if (!boxData.isCanOpen)
		{
			NullCheckUtil.Execute_Action(_canNotOpen);
			return;
		}

		switch (boxData.type)
		{
			case GameClass.eStageBoxType.None:
				NullCheckUtil.Execute_Action(_canNotOpen);
				return;

			case GameClass.eStageBoxType.BlueBox:
				OpenBlueBoxPopup(_boxId,
					() =>
					{
						RequestOpenBox(_boxId, _onOpen);
					},
					() =>
					{
						NullCheckUtil.Execute_Action(_onCanceled);
					});
				return;

			case GameClass.eStageBoxType.WoodBox:
				RequestOpenBox(_boxId, _onOpen);
				return;

			case GameClass.eStageBoxType.RedBox:
				OpenRedBoxPopup(_boxId,
					() =>
					{
						RequestOpenBox(_boxId, _onOpen);
					},
					() =>
					{
						NullCheckUtil.Execute_Action(_onCanceled);
					});
				return;

			default:
				NullCheckUtil.Execute_Action(_canNotOpen);
				return;
		}
	}

	/// <summary>
	/// After the outside box request finishes, event text arguments are filled from the rewards,
	/// the get popup is shown, and the rewards are cleared before _onEndOpen.
	/// </summary>
	private void RequestOpenBox(int _boxId, System.Action _onEndOpen)
	{
		NullCheckUtil.Execute_Action(OnUseRequestBoxOpen, _boxId,
			() =>
			{
				OverrideArgDataByAssetData();

				GetPopupOpenner.Open(DB.mAssetData, 
					() =>
					{
						DB.mAssetData = null;
						NullCheckUtil.Execute_Action(_onEndOpen);
					});
			});
	}

	/// <summary>
	/// Only the first reward fills the event text arguments. With no rewards, all three are set to
	/// empty strings.
	/// </summary>
	private void OverrideArgDataByAssetData()
	{
		if (NullCheckUtil.IsNullOrEmpty_Collection(DB.mAssetData))
		{
			fieldEventRunner.OverrideArgData(AdventureTextArgData.eFormatArg.AssetName, string.Empty);
			fieldEventRunner.OverrideArgData(AdventureTextArgData.eFormatArg.AssetCount, string.Empty);
			fieldEventRunner.OverrideArgData(AdventureTextArgData.eFormatArg.AssetNameWithCount, string.Empty);
			return;
		}

		string name = null;
		string desc = null;
		StaticTextLoader.GetAssetNameAndDescription(DB.mAssetData[0].type, DB.mAssetData[0].id, DB.mAssetData[0].num, out name, out desc);
		fieldEventRunner.OverrideArgData(AdventureTextArgData.eFormatArg.AssetName, name);
		fieldEventRunner.OverrideArgData(AdventureTextArgData.eFormatArg.AssetCount, DB.mAssetData[0].num.ToString());

		string template = GameDataWarehouse.GetAssetNameWithNumTemplate(DB.mAssetData[0].type, DB.mAssetData[0].num);
		// The template is chosen by asset type and count, then filled with the name as argument 0
		// and the count as argument 1.
		fieldEventRunner.OverrideArgData(AdventureTextArgData.eFormatArg.AssetNameWithCount, string.Format(template, name, DB.mAssetData[0].num));
	}

	private StageUsedItem GetStageUsedItem()
	{
		StageUsedItem result = null;
		NullCheckUtil.Execute_Func(RequestGetStageUseItem, out result);
		return result;
	}




	public void OnBeginFadeOut()
	{
		LockEncounterInput();
	}


	/// <summary>
	/// Returns true, and so holds back the next cell action, only when the ended trigger's box
	/// matches getFirstTicketBoxId, the box_state_Opening flag is set and the manga exists. OK goes
	/// to the gacha and cancel just closes.
	/// </summary>
	private bool Tutorial_CheckAndCauseGetFirstPonTicket(int _triggerKey)
	{
		AdventureEventTrigger triggerData = m_triggerRunner.GetTrigger(_triggerKey);

		int getFirstTicketBoxId = 301;

		if (triggerData == null || 
			triggerData.boxID != getFirstTicketBoxId || 
			!fieldFlagDic.CheckFlag("box_state_Opening"))
		{
			return false;
		}

		s_manga.Record record = StaticTextLoader.GetMangaData("Tutorial_GetFirstPonTicket");
		if (record == null)
		{
			return false;
		}

		PopupQueHander handler = new PopupQueHander();

		string title = record.title;
		Popup_MultipleImage.Param param = new Popup_MultipleImage.Param(Popup_MultipleImage.Param.eButtonType.OkCancel, title, StaticTextLoader.GetMangaPageNames(record), null,
			() =>
			{
				SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

				// ポップアップを閉じる
				PopupManager.Instance.Close(handler);

				// ガチャ画面に飛ばす
				OnRequestGoGacha();
			},
			() =>
			{
				SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);

				// ポップアップを閉じる
				PopupManager.Instance.Close(handler);
			});

		PopupQueHander popup = PopupManager.Instance.Open<Popup_MultipleImage>(param);
		handler.OverrideQue(popup);

		return true;
	}

	/// <summary>
	/// Shows the first-stage manga with a single close button. The return value is not used by its
	/// caller.
	/// </summary>
	private bool Tutorial_CheckAndCauseFirstStage()
	{
		s_manga.Record record = StaticTextLoader.GetMangaData("Tutorial_First_Stage");
		if (record == null)
		{
			return false;
		}

		PopupQueHander handler = new PopupQueHander();

		string title = record.title;
		Popup_MultipleImage.Param param = new Popup_MultipleImage.Param(Popup_MultipleImage.Param.eButtonType.CloseOnly, title, StaticTextLoader.GetMangaPageNames(record), null, null,
			() =>
			{
				// ポップアップを閉じる
				PopupManager.Instance.Close(handler);
			});

		PopupQueHander popup = PopupManager.Instance.Open<Popup_MultipleImage>(param);
		handler.OverrideQue(popup);

		return true;
	}

	/// <summary>
	/// OK and Cancel run their callbacks before closing, so the choice is recorded before _onClosed
	/// runs from the popup's close callback.
	/// </summary>
	private void Tutorial_OpenGetUnitRewardMangaPopup(System.Action _onClosed, System.Action _selectMoveBook, System.Action _selectNo)
	{
		s_manga.Record record = StaticTextLoader.GetMangaData("Tutorial_GetUnitReward");
		if (record == null)
		{
			NullCheckUtil.Execute_Action(_onClosed);
			return;
		}

		PopupQueHander handler = new PopupQueHander();

		Popup_MultipleImage.Param param = new Popup_MultipleImage.Param(Popup_MultipleImage.Param.eButtonType.OkCancel, record.title, StaticTextLoader.GetMangaPageNames(record), 
			() => 
			{
				NullCheckUtil.Execute_Action(_onClosed);
			},
			() => 
			{
				NullCheckUtil.Execute_Action(_selectMoveBook);
				PopupManager.Instance.Close(handler);
			},
			() =>
			{
				NullCheckUtil.Execute_Action(_selectNo);
				PopupManager.Instance.Close(handler);
			});

		PopupQueHander popup = PopupManager.Instance.Open<Popup_MultipleImage>(param);
		handler.OverrideQue(popup);
	}
}
