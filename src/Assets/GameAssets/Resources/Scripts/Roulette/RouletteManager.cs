/*
 * Runs one scout roulette round and its result screens. Load builds the roulette and result views
 * from prefabs and wires their callbacks. ChangeUnit sets the target unit and circle data, Init
 * resets to the start-tap view, and taps go through OnPressScreen to the circle view. When the
 * circle stops, OnResultRoulette picks the success, "?" or fail path. Each path raises an event
 * and, on the success and "?" paths, waits on m_waitingResultResponse until the host calls back
 * before finishing with OnEnd. The item popup rewrites the circle percentages through
 * CalcUsedItemValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UIIcon;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ルーレットマネージャー
/// </summary>
public class RouletteManager:MonoBehaviour {
	#region events

	/// <summary>
	/// Gets the enemy id and a callback; the host must invoke the callback to clear
	/// m_waitingResultResponse, which holds back the success confirm screen and keeps taps ignored.
	/// </summary>
	public Action<int, Action> OnSuccess;
	/// <summary>
	/// Gets the enemy id and a callback that clears m_waitingResultResponse; NormalFail ends the
	/// round on its own animation and does not wait for this callback.
	/// </summary>
	public Action<int, Action> OnFail;
	/// <summary>
	/// Gets the enemy id and a callback taking an item id and count; these go to the item confirm
	/// view, whose completion clears m_waitingResultResponse.
	/// </summary>
	public Action<int, Action<int, int>> OnHappen;
	/// <summary>
	/// Raised through OnEndRoulette with the enemy id, after DB.mAssetData is cleared.
	/// </summary>
	public Action<int> OnEnd;
	public Action OnRetry;
	public Action OnChangeDeck;

	#endregion events

	#region フィールド(SerializeField)

	/// <summary>
	/// ルーレット canvas
	/// </summary>
	[SerializeField]
	private Canvas m_canvas;

	/// <summary>
	/// If left empty, Load falls back to a Camera on this GameObject; SetCamera disables it once
	/// the canvas is given another camera.
	/// </summary>
	[SerializeField]
	private Camera m_base_canvas_camera;

	/// <summary>
	/// ルーレットビュー
	/// </summary>
	[SerializeField]
	private RouletteViewCircle m_roulette;

	[SerializeField]
	private RouletteViewUI m_roulette_ui;

	/// <summary>
	/// ルーレットの結果演出（失敗)
	/// </summary>
	[SerializeField]
	private Animator m_rouletteFail;

	/// <summary>
	/// ルーレットの結果演出（失敗→復活）
	/// </summary>
	[SerializeField]
	private Animator m_rouletteFailRessuction;

	#endregion フィールド(SerializeField)

	#region フィールド

	/// <summary>
	/// Created in Load from Resources prefabs under m_canvas and kept inactive until a result is
	/// shown.
	/// </summary>
	private RouletteResultEff m_rouletteSuccessEff;
	private RouletteResultEff m_rouletteItemEff;

	/// <summary>
	/// Load creates these confirm views; LockInput and UnLockInput skip them while they are null.
	/// </summary>
	private RouletteResultSuccessConfirm m_rouletteResultSuccessConfirm;
	private RouletteResultItemConfirm m_rouletteResultItemConfirm;

	/// <summary>
	/// ルーレットの結果
	/// </summary>
	private RouletteViewCircle.eRouletteResult m_result = RouletteViewCircle.eRouletteResult.Success;

	/// <summary>
	/// Set by ChangeUnit; enemyId reads 0 while it is null.
	/// </summary>
	private GameData.EnemyData m_enemy_unit_param;

	/// <summary>
	/// 失敗時の選択
	/// </summary>
	private SelectView m_fail_select;

	private int enemyId {
		get {
			if (m_enemy_unit_param == null) {
				return 0;
			}
			return m_enemy_unit_param.enemyId;
		}
	}

	/// <summary>
	/// Picks the default or tutorial circle data and caps secret items at zero when the unit is
	/// already owned.
	/// </summary>
	private bool m_isHavingUnit = false;

	/// <summary>
	/// Built in ChangeUnit from the chosen data; item use writes addItem and addSuccess into it,
	/// and the circle view is refreshed from it. The code treats sumSuccess and sumItem as shares
	/// of 10000, with the rest being fail.
	/// </summary>
	private GameDataWarehouse.ScoutCircleData m_scoutCircleData;

	/// <summary>
	/// Filled from the item popup's result and passed back to the popup as the prior selection;
	/// cleared by _Init and ClearUsedItems.
	/// </summary>
	private IconItem.IconItemData[] m_usedItems = null;
	public IconItem.IconItemData[] UsedItems {
		get {
			return m_usedItems;
		}
	}

	/// <summary>
	/// Set when a result event is raised and cleared by the host's callback; while it is set, taps
	/// are ignored and the result effect and confirm keep waiting.
	/// </summary>
	private bool m_waitingResultResponse = false;

	/// <summary>
	/// キャラ調査が初めてか
	/// </summary>
	private bool m_isTutorial = false;

	public bool IsTutorial {
		set { m_isTutorial = value; }
		get { return m_isTutorial; }
	}

	/// <summary>
	/// Ticked each frame from Update; each PlayInfo callback fires once the state reaches its
	/// normalize_call_point.
	/// </summary>
	private AnimatorPlayer m_animator_player = new AnimatorPlayer();

	#endregion フィールド

	#region プロパティ

	/// <summary>
	/// Starts false, so taps do nothing until UnLockInput is called.
	/// </summary>
	private bool isEnableInput = false;

	#endregion プロパティ

	#region メソッド

	public void ClearUsedItems() {
		m_usedItems = null;
	}

	/// <summary>
	/// スクリーンの入力ロックを解除
	/// </summary>
	public void UnLockInput() {
		isEnableInput = true;
		if (m_rouletteResultSuccessConfirm) {
			// The confirm views hold the inverse flag, so a lock also stops their buttons.
			m_rouletteResultSuccessConfirm.lockInput = !isEnableInput;
		}
		if (m_rouletteResultItemConfirm) {
			m_rouletteResultItemConfirm.lockInput = !isEnableInput;
		}
	}

	/// <summary>
	/// スクリーンの入力をロックする
	/// </summary>
	public void LockInput() {
		isEnableInput = false;
		if (m_rouletteResultSuccessConfirm) {
			m_rouletteResultSuccessConfirm.lockInput = !isEnableInput;
		}
		if (m_rouletteResultItemConfirm) {
			m_rouletteResultItemConfirm.lockInput = !isEnableInput;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init() {
		_Init();
	}

	/// <summary>
	/// Clears the used items and pending animator plays, hides every result view and shows the
	/// circle at the start-tap view. Both Init and the retry choice use it. m_roulette is used
	/// without a null check, so it must be assigned in the inspector or by Load first.
	/// </summary>
	private void _Init() {
		m_usedItems = null;
		m_animator_player.Clear();

		if (m_rouletteSuccessEff != null) m_rouletteSuccessEff.getGameObject.SetActive(false);
		if (m_rouletteResultSuccessConfirm != null) m_rouletteResultSuccessConfirm.gameObject.SetActive(false);
		if (m_rouletteResultItemConfirm != null) m_rouletteResultItemConfirm.gameObject.SetActive(false);
		if (m_rouletteFail != null) m_rouletteFail.gameObject.SetActive(false);
		if (m_rouletteFailRessuction != null) m_rouletteFailRessuction.gameObject.SetActive(false);
		m_roulette.gameObject.SetActive(true);
		m_roulette.ResetRoulette();
		if (m_roulette_ui) {
			m_roulette_ui.ChangeUIView(RouletteViewUI.eViewKey.StartTap);
			m_roulette_ui.SetActiveEnemy(true);
			m_roulette_ui.SetActiveRollView(true);
		}
	}

	/// <summary>
	/// 新たにキャラメインの指定
	/// </summary>
	public void ChangeUnit(GameData.EnemyData _enemyUnitParam) {
		m_enemy_unit_param = _enemyUnitParam;
		this.m_isHavingUnit = false;
		if (m_enemy_unit_param == null) { return; }
		m_isHavingUnit = DB.IsHavingUnit(m_enemy_unit_param.unitId);
		// The level gap is the enemy level minus the player level; for example, an enemy at level
		// 12 and a player at level 10 pass 2.
		GameDataWarehouse.ScoutCircleData circleData = GameDataWarehouse.GetDefaultScoutData(m_enemy_unit_param.level - DB.GetPlayerLevel(), m_isHavingUnit);
		// Tutorial data replaces the level-based data outright.
		if (m_isTutorial) {
			circleData = GameDataWarehouse.GetTutorialScoutData(m_isHavingUnit);
		}
		m_scoutCircleData = new GameDataWarehouse.ScoutCircleData(circleData);
		if (m_roulette_ui) {
			m_roulette_ui.ChangeUnit(m_enemy_unit_param.unitId, m_isHavingUnit);
		}
		if (m_roulette) {
			m_roulette.SetCirclePercent(m_scoutCircleData);
		}
		if (m_rouletteResultSuccessConfirm) {
			m_rouletteResultSuccessConfirm.Init(m_enemy_unit_param.unitId);
		}
	}

	/// <summary>
	/// Finishes in a single step. Each view is instantiated only when it is not already assigned,
	/// so inspector-set references are kept. The roulette prefab supplies both the circle view and
	/// the UI view from its children.
	/// </summary>
	public IEnumerator Load() {
		if (m_base_canvas_camera == null) {
			m_base_canvas_camera = this.GetComponent<Camera>();
		}

		if (m_roulette == null) {
			GameObject obj = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Roulette/Roulette"), m_canvas.transform) as GameObject;
			m_roulette = TransformUtil.FindComponentChildrenWithSelf<RouletteViewCircle>(obj.transform, true);
			m_roulette_ui = TransformUtil.FindComponentChildrenWithSelf<RouletteViewUI>(obj.transform, true);
		}
		if (m_rouletteSuccessEff == null) m_rouletteSuccessEff = GameObject.Instantiate(Resources.Load<RouletteResultEff>("Prefabs/Roulette/Roulette_Success"), m_canvas.transform) as RouletteResultEff;
		if (m_rouletteSuccessEff != null) m_rouletteSuccessEff.gameObject.SetActive(false);

		if (m_rouletteItemEff == null) m_rouletteItemEff = GameObject.Instantiate(Resources.Load<RouletteResultEff>("Prefabs/Roulette/Roulette_Success_Item"), m_canvas.transform) as RouletteResultEff;
		if (m_rouletteItemEff != null) m_rouletteItemEff.gameObject.SetActive(false);

		if (m_rouletteResultSuccessConfirm == null) m_rouletteResultSuccessConfirm = GameObject.Instantiate(Resources.Load<RouletteResultSuccessConfirm>("Prefabs/Roulette/Roulette_Success_Get"), m_canvas.transform) as RouletteResultSuccessConfirm;
		if (m_rouletteResultSuccessConfirm != null) m_rouletteResultSuccessConfirm.gameObject.SetActive(false);

		if (m_rouletteResultItemConfirm == null) m_rouletteResultItemConfirm = GameObject.Instantiate(Resources.Load<RouletteResultItemConfirm>("Prefabs/Roulette/Roulette_Success_Item_Get"), m_canvas.transform) as RouletteResultItemConfirm;
		if (m_rouletteResultItemConfirm != null) m_rouletteResultItemConfirm.gameObject.SetActive(false);

		if (m_rouletteFail == null) m_rouletteFail = GameObject.Instantiate(Resources.Load<Animator>("Prefabs/Roulette/Roulette_Error"), m_canvas.transform) as Animator;
		if (m_rouletteFail != null) m_rouletteFail.gameObject.SetActive(false);

		if (m_rouletteFailRessuction == null) m_rouletteFailRessuction = GameObject.Instantiate(Resources.Load<Animator>("Prefabs/Roulette/Roulette_Retry"), m_canvas.transform) as Animator;
		if (m_rouletteFailRessuction != null) {
			m_rouletteFailRessuction.gameObject.SetActive(false);
			m_fail_select = null;
			// The retry animator's SelectView reports the retry-or-quit choice to OnSelectFail.
			m_fail_select = m_rouletteFailRessuction.GetComponent<SelectView>();
			if (m_fail_select) {
				m_fail_select.onPress = OnSelectFail;
			}
		}

		if (m_roulette != null) {
			m_roulette.OnStopped += OnResultRoulette;
		}
		if (m_roulette_ui) {
			m_roulette_ui.onPressScreen += OnPressScreen;
			m_roulette_ui.onPressItem = OnRequestOpenItemUse;
		}

		yield break;
	}

	/// <summary>
	/// Only acts when a canvas exists; the fallback camera is disabled so that two cameras do not
	/// both draw it.
	/// </summary>
	public void SetCamera(Camera _camera) {
		if (m_canvas != null) {
			m_canvas.worldCamera = _camera;
			if (m_base_canvas_camera != null) {
				m_base_canvas_camera.enabled = false;
			}
		}
	}

	public Camera GetCamera() {
		if (m_canvas != null) {
			return m_canvas.worldCamera;
		}
		return null;
	}

	/// <summary>
	/// ルーレットの結果
	/// </summary>
	private void OnResultRoulette(RouletteViewCircle.eRouletteResult _result) {
		// Stored so that the confirm's return handler can tell a success, which may offer adding
		// the unit to the deck, from a "?" result.
		m_result = _result;
		m_roulette_ui.ChangeUIView(RouletteViewUI.eViewKey.None);
		switch (_result) {
			case RouletteViewCircle.eRouletteResult.Success:    //成功した場合
				StartCoroutine(SuccessRoulette());
				break;
			case RouletteViewCircle.eRouletteResult.Happening: //「？」を引いた
				StartCoroutine(ItemRoulette());
				break;
			default:                                            //失敗した場合
				StartCoroutine(FailRoulette());
				break;
		}
	}

	private void OnEndRoulette(int _enemyId) {
		DB.mAssetData = null;
		NullCheckUtil.Execute_Action(OnEnd, _enemyId);
	}

	private void Update() {
		m_animator_player.Update();
	}

	/// <summary>
	/// 画面のタップを押した
	/// </summary>
	private void OnPressScreen() {
		// Taps are dropped while input is locked or while a result is still waiting on the host.
		if (!isEnableInput) {
			return;
		}

		if (m_waitingResultResponse) {
			return;
		}

		m_roulette.OnPressScreen();
		// After the tap reaches the circle, the UI view follows the circle's new state: stopping,
		// or waiting for the stop tap.
		if (m_roulette.getRouletteState == RouletteViewCircle.eRouletteState.Stopping) {
			m_roulette_ui.ChangeUIView(RouletteViewUI.eViewKey.Stopping);
		} else if (m_roulette.getRouletteState == RouletteViewCircle.eRouletteState.Starting || m_roulette.getRouletteState == RouletteViewCircle.eRouletteState.StartWait) {
			m_roulette_ui.ChangeUIView(RouletteViewUI.eViewKey.WaitStopTap);
		}
	}

	/// <summary>
	/// アイテムを押した
	/// </summary>
	private void OnPressItem() {
		if (!isEnableInput) {
			return;
		}

		if (m_waitingResultResponse) {
			return;
		}

		// Acts only while the circle waits to start, and then locks input.
		if (m_roulette.getRouletteState != RouletteViewCircle.eRouletteState.StartWait) { return; }
		isEnableInput = false;
	}

	/// <summary>
	/// 成功時の演出
	/// </summary>
	private IEnumerator SuccessRoulette() {
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_SCOUT_SUCCEED);
		// The flag is raised before the event because the host may call back at once, inside
		// Execute_Action.
		m_waitingResultResponse = true;
		NullCheckUtil.Execute_Action(OnSuccess, enemyId, () => {
			m_waitingResultResponse = false;
		});
		yield return SuccessResultEff(OnEndRoulette);
	}

	private IEnumerator SuccessResultEff(Action<int> _onEnd) {
		m_roulette.gameObject.SetActive(false);
		m_roulette_ui.SetActiveEnemy(false);
		m_roulette_ui.SetActiveRollView(false);
		yield return ResultEffWithConfirm(m_rouletteSuccessEff, m_rouletteResultSuccessConfirm, _onEnd);
	}


	/// <summary>
	/// Hides the circle, then plays the effect and then the confirm. When the success confirm view
	/// is missing, _onEnd runs straight after the effect, without waiting for the host.
	/// </summary>
	private IEnumerator ResultEffWithConfirm(IRouletteEff _rouletteEff, IRouletteConfirm _rouletteConfirm, Action<int> _onEnd) {
		m_roulette.gameObject.SetActive(false);
		m_roulette_ui.SetActiveEnemy(false);
		m_roulette_ui.SetActiveRollView(false);
		yield return RunResultEff(_rouletteEff);

		if (!m_rouletteResultSuccessConfirm) {
			NullCheckUtil.Execute_Action(_onEnd, enemyId);
			yield break;
		}

		// The confirm must not open before the host has answered the result event.
		yield return new WaitWhile(() => m_waitingResultResponse);

		yield return RunResultConfirm(_rouletteConfirm);
		NullCheckUtil.Execute_Action(_onEnd, enemyId);
	}

	/// <summary>
	/// Returns at once if the effect, its object, its animator or its state name is missing.
	/// Otherwise it plays the open state, counts it done at 90% of the state, waits for the host's
	/// answer and hides the effect.
	/// </summary>
	private IEnumerator RunResultEff(IRouletteEff _rouletteEff) {
		if (_rouletteEff == null) {
			yield break;
		}

		if (!_rouletteEff.getGameObject) {
			yield break;
		}

		if (!_rouletteEff.getAnimator) {
			yield break;
		}

		if (StringUtil.IsNullOrEmptyOrWhiteSpace(_rouletteEff.openStateName)) {
			yield break;
		}

		_rouletteEff.getGameObject.SetActive(true);
		_rouletteEff.getAnimator.Rebind();
		var effAnimated = false;
		m_animator_player.Play(new AnimatorPlayer.PlayInfo {
			animator = _rouletteEff.getAnimator,
			state_name = _rouletteEff.openStateName,
			normalize_call_point = 0.9f,
			call_back = () => {
				effAnimated = true;
			}
		});

		while (!effAnimated) {
			yield return null;
		}

		yield return new WaitWhile(() => m_waitingResultResponse);
		_rouletteEff.getGameObject.SetActive(false);
	}

	/// <summary>
	/// Skips the same missing-part cases as RunResultEff. It waits until the return button is
	/// pressed; on a success with a free deck slot the auto-add popup opens first, and adding or
	/// cancelling both finish.
	/// </summary>
	private IEnumerator RunResultConfirm(IRouletteConfirm _rouletteConfirm) {
		if (_rouletteConfirm == null) {
			yield break;
		}

		if (!_rouletteConfirm.getGameObject) {
			yield break;
		}

		if (!_rouletteConfirm.getAnimator) {
			yield break;
		}

		if (StringUtil.IsNullOrEmptyOrWhiteSpace(_rouletteConfirm.openStateName)) {
			yield break;
		}

		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_GET_JG);
		var isGetConfirm = false;
		_rouletteConfirm.getGameObject.SetActive(true);
		_rouletteConfirm.onPressReturn = () => {
			if (m_result == RouletteViewCircle.eRouletteResult.Success) {
				if (IsHavingEmptyUnitSlot()) {
					OpenPopupUnitAutoAdd(() => {
						isGetConfirm = true;
					}, () => {
						isGetConfirm = true;
					});
				} else {
					isGetConfirm = true;
				}
			} else {
				isGetConfirm = true;
			}
		};
		_rouletteConfirm.onPressChangeDeck = OnRequestChangeParty;
		_rouletteConfirm.onPressSns = OnRequestSns;
		var confirmAnimator = _rouletteConfirm.getAnimator;
		confirmAnimator.Rebind();
		m_animator_player.Play(new AnimatorPlayer.PlayInfo {
			animator = confirmAnimator,
			state_name = _rouletteConfirm.openStateName,
			normalize_call_point = 1.0f,
		});

		yield return new WaitUntil(() => isGetConfirm);
	}

	/// <summary>
	/// ？を引いた時の演出
	/// </summary>
	/// <returns></returns>
	private IEnumerator ItemRoulette() {
		// The item callbacks may arrive after this component is destroyed, so each checks this
		// before touching fields.
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_SCOUT_SUCCEED);
		m_waitingResultResponse = true;
		NullCheckUtil.Execute_Action(OnHappen, enemyId, (_itemId, _count) => {
			//ルーレットが破棄されていた場合はreturn
			if (!this) return;
			if (!this.gameObject) return;
			m_rouletteResultItemConfirm.SetItem(_itemId, _count, () => {
				//ルーレットが破棄されていた場合はreturn
				if (!this) return;
				if (!this.gameObject) return;
				m_waitingResultResponse = false;
			});
		});
		yield return ItemResultEff(OnEndRoulette);
	}

	private IEnumerator ItemResultEff(Action<int> _onEnd) {
		m_roulette.gameObject.SetActive(false);
		m_roulette_ui.SetActiveEnemy(false);
		m_roulette_ui.SetActiveRollView(false);
		yield return ResultEffWithConfirm(m_rouletteItemEff, m_rouletteResultItemConfirm, _onEnd);
	}

	/// <summary>
	/// 失敗時
	/// </summary>
	/// <returns></returns>
	private IEnumerator FailRoulette() {
		// The host's callback only clears the flag; NormalFail goes on without waiting for it.
		m_waitingResultResponse = true;
		NullCheckUtil.Execute_Action(OnFail, enemyId, () => {
			m_waitingResultResponse = false;
		});

		yield return NormalFail();
	}

	/// <summary>
	/// Plays "Open" on the retry animator and readies the retry-or-quit choice when the state ends;
	/// the coroutine itself returns at once.
	/// </summary>
	private IEnumerator ResurrectionFail() {
		m_rouletteFailRessuction.gameObject.SetActive(true);
		m_rouletteFailRessuction.Rebind();
		m_animator_player.Play(new AnimatorPlayer.PlayInfo {
			animator = m_rouletteFailRessuction,
			state_name = "Open",
			normalize_call_point = 1.0f,
			call_back = () => {
				m_fail_select.Ready();
			}
		});
		yield break;
	}

	/// <summary>
	/// Ends the round once the error animation finishes, with no further input.
	/// </summary>
	private IEnumerator NormalFail() {
		m_rouletteFail.gameObject.SetActive(true);
		m_rouletteFail.Rebind();
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_SCOUT_FAILED);
		var is_wait_fail_input = false;
		m_animator_player.Play(new AnimatorPlayer.PlayInfo {
			animator = m_rouletteFail,
			state_name = "Roulette_Error",
			normalize_call_point = 1.0f,
			call_back = () => {
				is_wait_fail_input = true;
			}
		});

		while (!is_wait_fail_input) {
			yield return null;
		}

		OnEndRoulette(enemyId);
	}

	/// <summary>
	/// ルーレットで再抽選するか
	/// </summary>
	/// <param name="_select"></param>
	private void OnSelectFail(bool _select) {
		// Retry raises OnRetry and resets through _Init; quitting ends the round.
		if (_select) {
			NullCheckUtil.Execute_Action(OnRetry);
			//もう一度ルーレット
			_Init();
		} else {
			//終了
			OnEndRoulette(enemyId);
		}
	}

	/// <summary>
	/// With a free slot the unit is offered for auto-add; otherwise the party change popup opens,
	/// and OnChangeDeck is raised when it returns a deck.
	/// </summary>
	private void OnRequestChangeParty() {
		if (IsHavingEmptyUnitSlot()) {
			OpenPopupUnitAutoAdd();
		} else {
			PopupManager.Instance.Open<Popup_PartyChange>(new Action<UserData.DeckData>((_deck) => {
				NullCheckUtil.Execute_Action(OnChangeDeck);
			}));
		}
	}

	private bool IsHavingEmptyUnitSlot() {
		// True only for a positive unit id, a deck with at least one empty slot and a deck that
		// does not yet hold this unit.
		return m_enemy_unit_param.unitId > 0 && 0 < DB.GetDeckEmptyUnitSlotCount() && !DB.IsDeckContainsUnitId(m_enemy_unit_param.unitId);
	}

	private void OpenPopupUnitAutoAdd(Action _onAdded = null, Action _onCancel = null) {
		// On confirmation the unit goes into the first empty deck slot, then OnChangeDeck and
		// _onAdded run; cancelling runs only _onCancel.
		DeckChangeUiUtil.OpenUnitChangeSoonPopup(m_enemy_unit_param.unitId, () => {
			var emptyUnitSlotIndex = DB.GetDeckFirstEmptyUnitSlotIndex();
			DB.SetDeckUnitId(emptyUnitSlotIndex, m_enemy_unit_param.unitId);
			NullCheckUtil.Execute_Action(OnChangeDeck);
			NullCheckUtil.Execute_Action(_onAdded);
		}, () => {
			NullCheckUtil.Execute_Action(_onCancel);
		});
	}

	private void OnRequestSns() {

	}

	/// <summary>
	/// Builds one icon array per item category, skipping item ids of 0 or less. Each count is the
	/// cap from GetRouletteItemMaxCount. tempIcons is reused and cleared after each group.
	/// </summary>
	private void OnRequestOpenItemUse() {
		var input = new Popup_UseRouletteItem.UseRouletteItemInput {
			usedItems = m_usedItems,
		};
		var useItemGroups = DB.GetRouletteUseItems();
		var tempIcons = new List<IconItem.IconItemData>();
		foreach (var group in useItemGroups) {
			foreach (var item in group) {
				if (item.itemId <= 0) {
					continue;
				}

				var userItem = DB.GetUserItemData(item.itemId);
				var maxCount = GetRouletteItemMaxCount(group.Key, item, userItem, m_isHavingUnit);
				tempIcons.Add(new IconItem.IconItemData {
					itemId = item.itemId,
					itemCount = maxCount
				});
			}

			input[group.Key] = tempIcons.ToArray();
			tempIcons.Clear();
		}

		PopupManager.Instance.Open<Popup_UseRouletteItem>(input, new Action<Popup_UseRouletteItem.UseRouletteItemExport>(OnDecisionUseItem));
	}

	/// <summary>
	/// Secret items need ceil((10000 − sumSuccess)·360 / effectValue / 100); for sumSuccess 6000
	/// and effectValue 3600 that is ceil(1440000/3600/100) = 4, so owning 10 gives 4. Strange items
	/// use sumItem the same way. Education-free items need ceil(10000·(1 − MIN_MAGNIFICATION) /
	/// effectValue). An owned unit, a missing user item or another category gives 0.
	/// </summary>
	private int GetRouletteItemMaxCount(GameClass.eItemUseCategory _category, GameData.ItemData _itemData, UserData.UserItem _userItem, bool _isHavingUnit) {
		var maxCount = 0;
		switch (_category) {
			case GameClass.eItemUseCategory.RouletteSecret:
				if (_isHavingUnit) {
					maxCount = 0;
				} else {
					var shortPercent = (10000 - m_scoutCircleData.sumSuccess) * 360f;
					var effectValue = _itemData.effectValue;
					var needItemCount = Mathf.CeilToInt(shortPercent / effectValue / 100f);
					maxCount = Mathf.Min(_userItem == null ? 0 : _userItem.amount, needItemCount);
				}
				break;
			case GameClass.eItemUseCategory.RouletteStrange:
				var shortPercent_st = (10000 - m_scoutCircleData.sumItem) * 360f;
				var effectValue_st = _itemData.effectValue;
				var needItemCount_st = Mathf.CeilToInt(shortPercent_st / effectValue_st / 100f);
				maxCount = Mathf.Min(_userItem == null ? 0 : _userItem.amount, needItemCount_st);
				break;
			case GameClass.eItemUseCategory.RouletteEducationFree:
				maxCount = Mathf.Min(_userItem == null ? 0 : _userItem.amount, Mathf.CeilToInt((10000f - RouletteViewCircle.MIN_MAGNIFICATION * 10000f) / ((float)_itemData.effectValue)));
				break;
		}
		return maxCount;
	}

	private void OnDecisionUseItem(Popup_UseRouletteItem.UseRouletteItemExport _data) {
		m_usedItems = _data.usedItems;
		// Strange and secret are exclusive: only one of them is applied, and both read
		// rouletteSecretOrStrangeItems.
		if (_data.isUseStrange) {
			ApplyItemUse_Strange(_data);
		} else {
			ApplyItemUse_Secret(_data);
		}

		// Turns the summed education-free effect into a multiplier; a sum of 2000 gives (10000 −
		// 2000)/10000 = 0.8.
		var magnification_educationFree = (10000 - SumUsedItemEffect(_data.rouletteEducationFreeItems)) / 10000f;
		if (m_roulette) {
			m_roulette.UpdateCirclePercent(m_scoutCircleData);
			m_roulette.loopApplyMagnification = magnification_educationFree;
		}
	}

	private void ApplyItemUse_Strange(Popup_UseRouletteItem.UseRouletteItemExport _data) {
		var sumEffect = SumUsedItemEffect(_data.rouletteSecretOrStrangeItems);
		// Rescales the effect to the 10000 scale; a sum of 3600 becomes round(3600·10000/36000) =
		// 1000.
		sumEffect = Mathf.RoundToInt(sumEffect * 10000 / 36000f);
		var deltaItem = 0;
		var deltaSuccess = 0;
		var deltaFail = 0;
		// Item is the share raised here, taking from fail first and then from success; the fail
		// delta is not stored.
		CalcUsedItemDeltaValue(sumEffect, m_scoutCircleData.sumItem, m_scoutCircleData.sumSuccess, out deltaItem, out deltaSuccess, out deltaFail);
		m_scoutCircleData.addItem = deltaItem;
		m_scoutCircleData.addSuccess = deltaSuccess;
	}

	private void ApplyItemUse_Secret(Popup_UseRouletteItem.UseRouletteItemExport _data) {
		var sumEffect = SumUsedItemEffect(_data.rouletteSecretOrStrangeItems);
		sumEffect = Mathf.RoundToInt(sumEffect * 10000 / 36000f);
		var deltaSuccess = 0;
		var deltaItem = 0;
		var deltaFail = 0;
		// The mirror of the strange case: success is raised, taking from fail first and then from
		// item.
		CalcUsedItemDeltaValue(sumEffect, m_scoutCircleData.sumSuccess, m_scoutCircleData.sumItem, out deltaSuccess, out deltaItem, out deltaFail);
		m_scoutCircleData.addSuccess = deltaSuccess;
		m_scoutCircleData.addItem = deltaItem;
	}

	/// <summary>
	/// A null array gives 0; otherwise each item adds its effectValue times its count.
	/// </summary>
	private int SumUsedItemEffect(IconItem.IconItemData[] _items) {
		if (_items == null) {
			return 0;
		}

		var sumEffect = 0;
		for (int i = 0; i < _items.Length; i++) {
			var item = DB.GetItemData(_items[i].itemId);
			sumEffect += item.effectValue * _items[i].itemCount;
		}

		return sumEffect;
	}

	/// <summary>
	/// Reports how far each share moves from its current value; fail's old value is taken as 10000
	/// − main − sub.
	/// </summary>
	private void CalcUsedItemDeltaValue(int _sumEffect, int _main, int _sub, out int _outDeltaMain, out int _outDeltaSub, out int _outDeltaFail) {
		var outMain = 0;
		var outSub = 0;
		var outFail = 0;
		CalcUsedItemValue(_sumEffect, _main, _sub, out outMain, out outSub, out outFail);
		_outDeltaMain = outMain - _main;
		_outDeltaSub = outSub - _sub;
		_outDeltaFail = outFail - (10000 - _main - _sub);
	}

	/// <summary>
	/// Moves effect into main from fail first, then from sub. For main 6000, sub 1000 (so fail
	/// 3000) and effect 3500: fail gives 3000 and reaches 0, main becomes 9000, and the remaining
	/// 500 comes from sub, leaving 500 and main at 9500. The total stays 10000.
	/// </summary>
	private void CalcUsedItemValue(int _sumEffect, int _main, int _sub, out int _outMain, out int _outSub, out int _outFail) {
		_outMain = _main;
		_outFail = 10000 - (_main + _sub);
		_outSub = _sub;
		var subEffect = Mathf.Min(_sumEffect, _outFail); // まずは「失敗」値を消費する
		_outFail = _outFail - subEffect;
		// 失敗値が差し引かれた分を_outMainに足す
		_outMain = _outMain + subEffect;
		var remainEffect = _sumEffect - subEffect;
		if (remainEffect <= 0) {
			return;
		}

		// Sub cannot drop below 0; any effect beyond fail plus sub is dropped.
		var subValue = Mathf.Min(remainEffect, _outSub);
		_outSub = _outSub - subValue;
		_outMain = _outMain + subValue;
	}

	#endregion メソッド
}
