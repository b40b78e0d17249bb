using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class BattleUI : BackButtonBaseComponent
{
	[SerializeField]
	TextMeshProUGUI m_enemy_name_text;
	[SerializeField]
	RectTransform				m_safeAreaUI;					/// セーフエリア対応。各ビューのコンテナになる
	[SerializeField]
	Slider						m_enemyHPSlider;				/// 敵のHPスライダー
	[SerializeField]
	Slider						m_enemyHPDamageSlider;			/// 敵のダメージスライダー
	[SerializeField]
	BattleBuffUIView			m_enemyBuffStatus;				/// 敵のビルドアップステータス
	[SerializeField]
	BattlePartyHP				m_party_hp;						/// パーティHPビュー
	[SerializeField]
	ShieldView					m_shield_view;					/// シールドビュー
	[SerializeField]
	ShieldIcon					m_shield_icon;					/// シールドアイコン
	[SerializeField]
	Button						m_auto_button;					/// オート行動ボタン
	[SerializeField]
	Button						m_escape_button;				/// 逃げるボタン
	[SerializeField]
	Button						m_tools_button;					/// アイテム使用ボタン
	[SerializeField]
	Button						m_atk_button;					/// 攻撃ボタン
	[SerializeField]
	BattleClearEffect			m_clearEffect;					/// クリア結果ビュー
	[SerializeField]
	BattleAttackCircleView		m_original_circle;
	[SerializeField]
	Transform					m_battle_companion_parent;
	[SerializeField]
	CompanionBattleIcon			m_original_battle_companion;
	[SerializeField]
	Image						m_party_warning;
	[SerializeField]
	BattleDropItemViewManager	m_drop_view_manager;
	[SerializeField]
	BattleSerifController		m_serif_controller;
	[SerializeField]
	BattlePartyDamageHPEffManager	m_party_damage_eff;
	[SerializeField]
	BattleComboView				m_combo_view;
	[SerializeField]
	Image						m_jobImage;
	[SerializeField]
	Transform					m_jobEffParent;
	[SerializeField]
	Transform					m_enemyEffParent;
	[SerializeField]
	Transform					m_windowEffParent;

	/// <summary>
	/// The lose-screen views below are filled in by Init's prefab loads when they are still null.
	/// </summary>
	LoseView					m_loseView				= null;					/// 敗北ビュー
	Animator					m_loseRetryAnim			= null;					/// 敗北後リトライ確認アニメーター
	LoseSelect					m_lose_select			= null;
	SelectView					m_lose_retry_select		= null;					/// 敗北後リトライ確認アニメーション
	LoseTips					m_lose_tips				= null;					/// 諦める確認

	/// <summary>
	/// Follows the enemy HP at a smoothed rate so the damage slider trails the HP slider, which
	/// jumps straight to the new value.
	/// </summary>
	SmoothNormalize				m_enemyDamageSmooth		= new SmoothNormalize();		/// 敵のダメージスムーズ補完

	/// <summary>
	/// Polled first in Update; touch 0 is what the shield view follows.
	/// </summary>
	sysTouchController			m_touch					= new sysTouchController(1);	/// ユーザーからの入力情報受け取り

	/// <summary>
	/// Must be ticked from Update; HideResultView clears any pending playback.
	/// </summary>
	AnimatorPlayer				m_animator_player		= new AnimatorPlayer();

	/// <summary>
	/// Set by the clear animation's callback. While true, a left click or the back button ends the
	/// clear view, and OnPressCleared resets it so the end is reported once.
	/// </summary>
	bool isWaitClearInput = false;

	/// <summary>
	/// List position is the companion slot number used by SetParty, SetSkillPoint and the position
	/// getters.
	/// </summary>
	List<CompanionBattleIcon>	m_companion_icons		= new List<CompanionBattleIcon>();

	SerifVoice m_system_voice = new SerifVoice();


	/// <summary>
	/// Host hooks, set before Init; the drop-view hooks are read during Init itself.
	/// </summary>
	public System.Action		OnEscape					{get;set;}

	public System.Action		OnRequestAttack				{get;set;}
	public System.Action		OnEndClearView				{get;set;}
	public System.Action<GameClass.eRevivalPlan> OnEndLoseView {get;set;}
	public System.Action<GameClass.eRevivalPlan> OnSelectRevival {get;set;}
	public System.Action<bool>	OnSelectScout				{get;set;}
	public System.Action		RequestOpenShield			{get;set;}
	public System.Action		RequestCloseShield			{get;set;}
	public System.Func<float>	RequestShieldPower			{get;set;}
	public System.Func<float>	RequestShieldMaxPower		{get;set;}
	public System.Func<string, AttackCircleInfo>
								RequestCircleInfo			{get;set;}
	public System.Func<int, Vector3?>	RequestGetDropEndPoint	{get;set;}
	public System.Action<int, bool>		OnEndDropView		{get;set;}
	public System.Func<BattleDrop[]>	RequestGetDropTableArray{ get; set; }
	public System.Action<int>			RequestCompanionSkill	{get;set;}
	public System.Action<int, int>		RequestUseItem			{get;set;}
	public System.Func<BattleBuffModel.BuffChangeParam>
										RequestEnemyBuffChangeData {get;set;}
	// バトルアイテム使用用のアイテム情報リクエスト
	public System.Func<List<UIIcon.IconItem.IconItemData> >
										RequestBattleUseItems	{get;set;}
	// 重要アイテム情報リクエスト
	public System.Func<List<UIIcon.IconItem.IconItemData> >
										RequestImportantItems	{get;set;}
	// アイテム使用のチェック
	public System.Func<IUseBattleItemCheck>
									RequestUseItem_Checker				{ get; set; }

	// アイテムメニューを開けない？
	public System.Func<bool>
									RequestShouldNotOpenMenu				{ get; set; }

	/// <summary>
	/// Null when no clear effect is assigned; OnClear then reports OnEndClearView at once.
	/// </summary>
	Animator					m_clearAnim				{ get{ return null == m_clearEffect ? null : m_clearEffect.getAnimator; } }


	/// <summary>
	/// Seconds the attack button has been held, clamped to ATTACK_LONG_PRESS_SEC.
	/// </summary>
	float				m_attack_button_press_sec	= 0f;
	bool				is_count_attack_press_sec	= false;
	/// <summary>
	/// Once a press reaches this length, the click no longer attacks, whatever the shield power. If
	/// the shield power is also positive, the shield view opens.
	/// </summary>
	const float			ATTACK_LONG_PRESS_SEC		= 0.2f;
	/// <summary>
	/// Gates OnClickAttack, OnPointerDownAttack, OnPressOpenItem and the back button.
	/// </summary>
	bool				is_enable_battle_ui			= false;

	/// <summary>
	/// Offsets of m_shake_target saved when a shake starts, written back by FinishShake.
	/// </summary>
	Vector2				m_base_min_offset,
						m_base_max_offset;

	/// <summary>
	/// Last shield ratio shown. Each frame's new ratio is compared with it to decide whether to
	/// refresh and which icon animation to play.
	/// </summary>
	float				m_normalize_shield			= 0f;



	/// <summary>
	/// Only one shake runs at a time; starting another first restores the running target.
	/// </summary>
	Coroutine			m_shake_coroutine			= null;
	RectTransform		m_shake_target				= null;



	/// <summary>
	/// Circle lifecycle: active by key, then closing in m_remove_circle_list while the end
	/// animation plays, then hidden in m_circle_pool for reuse.
	/// </summary>
	Dictionary<string, BattleAttackCircleView>		m_active_circles		= new Dictionary<string, BattleAttackCircleView>();
	List<BattleAttackCircleView>					m_remove_circle_list	= new List<BattleAttackCircleView>();
	List<BattleAttackCircleView>					m_circle_pool			= new List<BattleAttackCircleView>();

	Canvas												m_canvas				= null;
	/// <summary>
	/// Looks up the Canvas on this object on first use and keeps it.
	/// </summary>
	Canvas												m_main_canvas
	{
		get
		{
			if (null == m_canvas)
			{
				m_canvas	= GetComponent<Canvas>();
			}
			return	m_canvas;
		}
	}


	public Transform jobEffparent
	{
		get	{	return	m_jobEffParent;	}
	}
	public Transform enemyEffparent
	{
		get	{	return	m_enemyEffParent;	}
	}
	public Transform windowEffparent
	{
		get	{	return	m_windowEffParent;	}
	}

	/// <summary>
	/// Hides the templates, starts the lose prefab loads, and creates the companion icons. It then
	/// loads speech, drop and shield-icon resources in turn. Finally it waits for the three lose
	/// loads, whose callbacks may fire during any of the earlier yields.
	/// </summary>
	public IEnumerator Init()
	{
		if ((bool)m_original_circle)
		{
			m_original_circle.gameObject.SetActive(false);
		}

		m_party_hp.Init();
		if ((bool)m_party_warning)
		{
			m_party_warning.gameObject.SetActive(false);
		}


		bool			loaded_lose			= false;
		bool			loaded_lose_retry	= false;
		bool			loaded_lose_tips	= false;

		// If the field is already set, the callback runs immediately with that instance instead of
		// loading.
		StartFindAndCreateObject<LoseView>		(m_loseView,
													"Prefabs", "Lose",
													(LoseView _view) =>
													{
														m_loseView	= _view;
														InitLoadedLose();
														loaded_lose	= true;
													}
												);
		StartFindAndCreateObject<SelectView>	(m_lose_retry_select,
													"Prefabs", "Lose_Retry_No",
													(SelectView _select) =>
													{
														m_lose_retry_select	= _select;
														// The retry Animator is searched on the loaded
														// object and its children, and InitLoadedLoseRetry
														// depends on finding it.
														m_loseRetryAnim	= TransformUtil.FindComponentChildrenWithSelf<Animator>(m_lose_retry_select.transform, true);

														InitLoadedLoseRetry();
														loaded_lose_retry	= true;
													}
												);
		StartFindAndCreateObject<LoseTips>		(m_lose_tips,
													"Prefabs", "Lose_Tips",
													(LoseTips _tips) =>
													{
														m_lose_tips			= _tips;
														InitLoadedLoseTips();
														loaded_lose_tips	= true;
													}
												);



		CompanionBattleIcon.LoadStaticResource();
		if ((bool)m_original_battle_companion)
		{
			m_original_battle_companion.gameObject.SetActive(false);
			// Always four slots. SetParty fills these and never adds more.
			for (int i=0; i<4; ++i)
			{
				CompanionBattleIcon companion	= Instantiate(m_original_battle_companion, m_battle_companion_parent) as CompanionBattleIcon;
				m_companion_icons.Add(companion);
				companion.Ready();
				companion.gameObject.SetActive(true);
			}
		}

		if ((bool)m_serif_controller)
		{
			yield return m_serif_controller.Load();
		}


		// Shield view starts hidden; a long press or the host opens it later.
		OnCloseShield();

		if ((bool)m_drop_view_manager)
		{
			// Copies the current delegate references, so reassigning these properties after Init
			// does not reach the drop manager.
			m_drop_view_manager.call_world_pickend	= RequestGetDropEndPoint;
			m_drop_view_manager.onEndMove			= OnEndDropView;

			BattleDrop[] drop_table	= null;

			// The drop table is loaded only when the host's table function ran; otherwise the drop
			// manager gets no Load call.
			bool exec_result = NullCheckUtil.Execute_Func<BattleDrop[]>(
				RequestGetDropTableArray
				, out drop_table
				);
			
			if( exec_result )
				yield return	m_drop_view_manager.Load(drop_table);
		}
		if ((bool)m_shield_icon)
		{
			yield return	m_shield_icon.Load();
		}

		// The buff view pulls enemy buff data on demand through this bridge to
		// RequestEnemyBuffChangeData.
		m_enemyBuffStatus.callback_GetBuffChangeParam	= GetEnemyBuffChangeParam;

		// Callbacks set these flags, so Init ends only after every lose view has been created and
		// wired.
		while (!loaded_lose)	{	yield return null;	}
		while (!loaded_lose_retry)	{	yield return null;	}
		while (!loaded_lose_tips)	{	yield return null;	}
	}

	/// <summary>
	/// Hides the loaded lose view and hooks its LoseSelect, searched in the view and its children,
	/// to OnLoseSelect.
	/// </summary>
	void InitLoadedLose()
	{
		if (null != m_loseView)
		{
			m_loseView.gameObject.SetActive(false);

			if (null == m_lose_select)
			{	m_lose_select	= TransformUtil.FindComponentChildrenWithSelf<LoseSelect>(m_loseView.transform, true);	}
			if (null != m_lose_select)
			{	m_lose_select.onPress	+= OnLoseSelect;	}
		}

	}

	/// <summary>
	/// Does its work only when Init found an Animator on the retry prefab. It hides the
	/// confirmation and routes its answer to OnLoseRetrySelect.
	/// </summary>
	void InitLoadedLoseRetry()
	{

		if (null != m_loseRetryAnim)
		{
			m_lose_retry_select.gameObject.SetActive(false);

			if (null == m_lose_retry_select)
			{	m_lose_retry_select	= m_loseRetryAnim.GetComponent<SelectView>();	}
			if (null != m_lose_retry_select)
			{	m_lose_retry_select.onPress	+= OnLoseRetrySelect;	}

		}

	}

	/// <summary>
	/// Closing the tips reports eRevivalPlan.None through OnEndLoseView, the give-up path. The tips
	/// start closed.
	/// </summary>
	void InitLoadedLoseTips()
	{
		if (!m_lose_tips)
		{	return;	}

		m_lose_tips.onEnd	= () =>
		{
			NullCheckUtil.Execute_Action<GameClass.eRevivalPlan>(
				OnEndLoseView
				, GameClass.eRevivalPlan.None );
		};

		m_lose_tips.Close();
	}

	/// <summary>
	/// If before_result is null, loads the T prefab at _path/_name through ResourceManager. It
	/// instantiates a copy under this transform, resets its local position, rotation and scale, and
	/// puts it on the Default layer. It then hands the copy's T component to _onFinish. Otherwise
	/// _onFinish gets before_result straight away, with no load.
	/// </summary>
	void StartFindAndCreateObject<T>(T before_result, string _path, string _name, System.Action<T> _onFinish) where T : Component
	{
		if ((T)null == before_result)
		{
			ResourceManager.ResourceLoadQue<T> que = new ResourceManager.ResourceLoadQue<T>(_path, _name, (T _comp) =>
			{
				// Clones the loaded prefab's GameObject; the loaded component itself is never
				// parented to this UI.
				GameObject new_window	= Instantiate(_comp.gameObject, transform);

				new_window.transform.localPosition	= Vector3.zero;
				new_window.transform.localRotation	= Quaternion.identity;
				new_window.transform.localScale		= Vector3.one;

				new_window.layer	= LayerMask.NameToLayer("Default");

				if (null != _onFinish)
				{
					NullCheckUtil.Execute_Action<T>(
						_onFinish
						, new_window.GetComponent<T>()
						);
				}
			});

			ResourceManager.Instance.Load<T>(que);
		}
		else
		{
			if (null != _onFinish)
			{
				NullCheckUtil.Execute_Action<T>(
					_onFinish
					, before_result
					);
			}
		}
	}

	public void UpdatePlayerLevel()
	{
		if ((bool)m_party_hp)
		{
			m_party_hp.UpdatePlayerLevel();
		}
	}

	/// <summary>
	/// Fills each companion slot i with the i-th companion and its active skill. It then wires the
	/// icon's press to RequestCompanionSkill with that slot number, shows the job sprite and
	/// reinitialises the party HP view.
	/// </summary>
	public void SetParty(BattlePartyData _data)
	{
		for (int i=0; i<m_companion_icons.Count; ++i)
		{
			GameData.UnitData companion		= NullCheckUtil.GetDataFromList<GameData.UnitData>(_data.companionDatas, i);
			m_companion_icons[i].SetData(companion);

			GameData.UnitSkill skill_data	= NullCheckUtil.GetDataFromList<GameData.UnitSkill>(_data.companionActiveStaticSkillDatas, i);

			bool is_valid_skill		= UnitSkillUtil.IsValid_Simple(skill_data);

			// The skill cost is passed only for a valid skill; otherwise the icon gets null and
			// false.
			m_companion_icons[i].SetUpPoint(
				null
				, is_valid_skill ? skill_data.skillCost : null
				, is_valid_skill
				);

			// Copies i so each lambda keeps its own slot; a for-loop variable is shared by every
			// closure made in the loop.
			int	index = i;
			m_companion_icons[i].onPress	= 
				() =>
				{
					RequestCompanionSkill.Invoke(index);
				};
		}

		StartChangeJobTexture(_data.jobId);

		m_party_hp.Init();
	}

	/// <summary>
	/// Clears the image at once so the previous job is not shown while the sprite loads. A job id
	/// of 0 or less leaves it blank.
	/// </summary>
	void StartChangeJobTexture(int _jobId)
	{
		if (!m_jobImage)
		{	return;	}

		m_jobImage.sprite	= null;
		m_jobImage.color	= Color.clear;

		if( 0 < _jobId )
		{
			StaticResourcePool.GetAsync_JobSprite(
				_jobId
				, SetJobTexture
				);
		}
	}
	/// <summary>
	/// Async callback that may arrive after this component or its image is destroyed, hence the
	/// checks before assigning.
	/// </summary>
	void SetJobTexture(Sprite _sp)
	{
		if (!this)
		{	return;	}
		if (!gameObject)
		{	return;	}
		if (!m_jobImage)
		{	return;	}
		if (null == _sp)
		{	return;	}
		m_jobImage.sprite	= _sp;
		m_jobImage.color	= Color.white;
	}

	public void SetGp(int _gp)
	{
		if (!m_clearEffect)
		{	return;	}

		m_clearEffect.SetGp(_gp);
	}

	/// <summary>
	/// Returns without effect when no icon is found for slot _num.
	/// </summary>
	public void SetSkillPoint(int[] _points, int[] _max_skill_points, int _num)
	{
		CompanionBattleIcon icon	= NullCheckUtil.GetDataFromList<CompanionBattleIcon>(m_companion_icons, _num);
		if (null == icon)
		{	return;	}

		icon.SetPoint(_points, _max_skill_points);
	}


	/// <summary>
	/// Switches the canvas to camera space. Update_ShieldMove and CauseDropView rely on this
	/// worldCamera to map between screen and world.
	/// </summary>
	public void SetCamera(Camera _camera)
	{
		if (null != m_main_canvas)
		{
			m_main_canvas.worldCamera	= _camera;
			m_main_canvas.renderMode	= RenderMode.ScreenSpaceCamera;
		}
	}

	/// <summary>
	/// Resets the result screens: clear animation back to Idle, lose views hidden, queued
	/// animations dropped, combo hidden, input disabled.
	/// </summary>
	public void HideResultView()
	{
		if (null != m_clearAnim)
		{
			m_clearAnim.Play("Idle");
		}
		if (null != m_loseView)
		{
			m_loseView.gameObject.SetActive(false);
		}
		if (null != m_loseRetryAnim)
		{
			m_lose_retry_select.gameObject.SetActive(false);
		}
		if (null != m_lose_tips)
		{
			m_lose_tips.Close();
		}


		m_animator_player.Clear();


		HideCombo();

		DisableBattleUI();
	}

	public void SetEnemyName(string _name)
	{
		if (!m_enemy_name_text)
		{	return;	}
		m_enemy_name_text.text	= _name;
	}


	/// <summary>
	/// _before_hp is not used; the party view receives _after_hp in both of its first two
	/// arguments.
	/// </summary>
	public void OnChangePartyHP(int _before_hp, int _after_hp, int _max_hp)
	{
		if ((bool)m_party_hp)
		{
			m_party_hp.SetHP(_after_hp, _after_hp, _max_hp);
		}
	}
	public void OnChangeEnemyHP(int _before_hp, int _after_hp, int _max_hp)
	{
		// Example: 250 of 1000 gives 0.25. A max of 0 gives 0 with no division, and values above
		// max are clamped to 1.
		UpdateEnemyHP(0 == _after_hp || 0 == _max_hp ? 0f : Mathf.Clamp01(((float)_after_hp) / ((float)_max_hp)));
	}
	/// <summary>
	/// The main slider jumps; the damage slider eases toward the same value in Update_EnemyDamage.
	/// </summary>
	public void UpdateEnemyHP(float _normalizeHP)
	{
		m_enemyHPSlider.value	= _normalizeHP;

		m_enemyDamageSmooth.SetTargetNormal(_normalizeHP);
	}


	public void OnChangeCombo(int _combo_count)
	{
		if (!m_combo_view)
		{	return;	}

		// A count of 0 or less starts hiding the combo; any positive count shows it and shakes it.
		if (0 >= _combo_count)
		{
			m_combo_view.StartHide();
		}
		else
		{
			m_combo_view.Show();
			m_combo_view.SetCombo(_combo_count);

			RectTransform rect_transform	= m_combo_view.transform as RectTransform;
			if ((bool)rect_transform)
			{	StartShake(rect_transform);	}
		}
	}


	/// <summary>
	/// Resolves the voice text and plays it at the world position. Unit voices come from the unit
	/// table and every other type from the general voice table. A missing message plays as an empty
	/// string. With no speech controller, _on_end runs immediately so the caller's sequence still
	/// advances.
	/// </summary>
	public void ShowSerif(Vector3 _world_position, System.Action _on_end, int _voiceId, SerifVoice.VoiceType type)
	{
		if (!m_serif_controller)
		{
			NullCheckUtil.Execute_Action(_on_end);
			return;
		}

		string message	= string.Empty;

		// ボイスタイプによって参照テーブルが違う。
		if (type == SerifVoice.VoiceType.unit_voice)
		{
			s_unit_voice.Record voice_data	= StaticTextLoader.GetUnitVoice(_voiceId);
			if (null != voice_data.message)
			{
				message	= voice_data.message;
			}
		}
		else
		{
			s_temp_voice.Record voice_data	= StaticTextLoader.GetVoice(_voiceId);
			if (null != voice_data.message)
			{
				message	= voice_data.message;
			}
		}

		m_serif_controller.Play(_world_position, _on_end, message);
	}

	/// <summary>
	/// Like ShowSerif but looked up by unit and index, with no end callback.
	/// </summary>
	public void ShowOtherSerif(Vector3 _world_position, int _unit_id, int _voice_index)
	{
		if (!m_serif_controller)
		{
			return;
		}

		string message	= string.Empty;
		s_unit_other_voice.Record voice_data	= StaticTextLoader.GetUnitOtherVoice(_unit_id, _voice_index);
		if (null != voice_data.message)
		{
			message	= voice_data.message;
		}
		m_serif_controller.Play(_world_position, null, message);
	}

	/// <summary>
	/// Disables input and plays Clear_Before. When AnimatorPlayer reaches call point 1.2, it starts
	/// waiting for a click or the back button, and that input then reports OnEndClearView.
	/// </summary>
	public void OnClear()
	{
		DisableBattleUI();

		if (null == m_clearAnim)
		{
			NullCheckUtil.Execute_Action(OnEndClearView);
			return;
		}

		m_animator_player.Play
		(
			new AnimatorPlayer.PlayInfo()
			{
				animator				= m_clearAnim
				, layer					= 0
				, state_name			= "Clear_Before"
				, normalize_call_point	= 1.2f
				, call_back				= () =>
				{
					isWaitClearInput	= true;
				}
			}
		);
	}

	/// <summary>
	/// Disables input and opens the lose view. Without a lose view, it reports eRevivalPlan.None at
	/// once. m_lose_select is readied before Open.
	/// </summary>
	public void OnLose()
	{
		DisableBattleUI();

		if (null == m_loseView)
		{
			NullCheckUtil.Execute_Action<GameClass.eRevivalPlan>(
				OnEndLoseView
				, GameClass.eRevivalPlan.None
				);
			return;
		}		

		m_lose_select.Ready();
		m_loseView.Open();
	}

	/// <summary>
	/// Positive damage shakes the whole safe area and, for criticals, shows the damage effect. Zero
	/// damage shakes only the shield view, and only if the hit was blocked.
	/// </summary>
	public void OnPartyDamaged(DamageData _data)
	{
		if (0 < _data.point)
		{
			StartShake(m_safeAreaUI);

			if (_data.isCritical)
			{
				CauseCriticalDamageEff(_data.point);
			}
		}
		else
		{
			// 吸収予定だったか
			if (_data.isBlocked && m_shield_view)
			{
				StartShake(m_shield_view.GetComponent<RectTransform>());
			}
		}
	}

	void Start()
	{
	}

	/// <summary>
	/// Touch is read first so the shield follows this frame's touch, and queued animations advance
	/// before the views that depend on them.
	/// </summary>
	void Update()
	{
		m_touch.Update();

		m_animator_player.Update();

		Update_PartyDamage();
		Update_EnemyDamage();
		Update_AttackButtonPress();

		Update_ShieldMove();

		UpdateShieldPowerView();

		Update_Cleared();

		Update_LiveAttackCircle();
		Update_ClosingCircle();
	}

	void Update_Cleared()
	{
		if (!isWaitClearInput)
		{	return;	}

		// Any left mouse press ends the clear view while isWaitClearInput is set.
		if (Input.GetKeyDown(KeyCode.Mouse0))
		{
			OnPressCleared();
		}
	}
	/// <summary>
	/// Shared by the click and the back button; the flag reset makes sure OnEndClearView fires
	/// once.
	/// </summary>
	void OnPressCleared()
	{
		if (!isWaitClearInput)
		{	return;	}
		isWaitClearInput	= false;

		NullCheckUtil.Execute_Action(OnEndClearView);
	}


	/// <summary>
	/// Moves the shield view to the active touch. The screen point is placed 3 world units in front
	/// of the canvas camera. It does nothing until SetCamera has given the canvas a camera.
	/// </summary>
	void Update_ShieldMove()
	{
		if (null == m_shield_view)
		{	return;	}
		if (null == m_main_canvas)
		{	return;	}
		if (null == m_main_canvas.worldCamera)
		{	return;	}

		Vector2 screen_position			= GetScreenPosition_Shield();
		Vector3 world_position			= m_main_canvas.worldCamera.ScreenToWorldPoint(new Vector3(screen_position.x, screen_position.y, 3f));
		m_shield_view.transform.position= world_position;
	}
	/// <summary>
	/// Computes the shield ratio from the host. Example: power 30 of 120 gives 0.25; a max of 0 or
	/// less gives 0. The shield view and icon are refreshed only on change, and the icon plays its
	/// up animation when the ratio rises or stays equal. The warning style applies below
	/// PARTY_WARNING_HP_LINE.
	/// </summary>
	void UpdateShieldPowerView()
	{
		// 現在のシールドパワーを算出
		float	power			= 0f;
		NullCheckUtil.Execute_Func<float>(RequestShieldPower, out power);

		float	max_power		= 0f;
		NullCheckUtil.Execute_Func<float>(RequestShieldMaxPower, out max_power);
		
		float	normal_power	= max_power <= 0f ? 0f : power / max_power;
		if (normal_power != m_normalize_shield)
		{
			if ((null != m_shield_view))
			{	m_shield_view.SetNormal(normal_power);	}

			if ((null != m_shield_icon))
			{
				if (m_normalize_shield <= normal_power)
				{	m_shield_icon.OnUpPower();	}
				else
				{	m_shield_icon.OnDownPower();	}
			}

			m_normalize_shield	= normal_power;
		}

		if (null != m_shield_view)
		{
			m_shield_view.UpdateHP();
			m_shield_view.SetView(normal_power < GameDataWarehouse.PARTY_WARNING_HP_LINE ? ShieldView.eViewType.Warning : ShieldView.eViewType.Normal);
		}

		if (null != m_shield_icon)
		{
			m_shield_icon.UpdateShieldIcon(normal_power, power);
		}
	}

	/// <summary>
	/// Uses unscaled time so a held press still counts while the game time scale is slowed or
	/// stopped. Example: release at 0.15 s and the click attacks; hold to 0.2 s with power above 0
	/// and the shield view opens.
	/// </summary>
	void Update_AttackButtonPress()
	{
		if (is_count_attack_press_sec)
		{
			m_attack_button_press_sec = Mathf.Clamp(m_attack_button_press_sec + Time.unscaledDeltaTime, 0f, ATTACK_LONG_PRESS_SEC);

			float power = 0f;
			NullCheckUtil.Execute_Func<float>(RequestShieldPower, out power);

			if (m_attack_button_press_sec >= ATTACK_LONG_PRESS_SEC
				&& power > 0f )
			{
				OnOpenShield();
			}
		}
	}

	/// <summary>
	/// Only asks the host; the shield view itself is shown by OnOpenShield.
	/// </summary>
	void RequestShield(bool _show)
	{
		bool do_show	= _show;

		if (do_show)
		{
			NullCheckUtil.Execute_Action( RequestOpenShield );
		}
		else
		{
			NullCheckUtil.Execute_Action( RequestCloseShield );
		}
	}

	public void OnOpenShield()
	{
		if( m_shield_view )
			m_shield_view.gameObject.SetActive(true);
	}

	public void OnCloseShield()
	{
		if( m_shield_view )
			m_shield_view.gameObject.SetActive( false );
	}

	/// <summary>
	/// Fires after pointer up. A press that reached ATTACK_LONG_PRESS_SEC counts as a shield hold,
	/// not an attack.
	/// </summary>
	public void OnClickAttack()
	{
		if (!is_enable_battle_ui)
		{	return;	}

		if (m_attack_button_press_sec < ATTACK_LONG_PRESS_SEC)
		{
			NullCheckUtil.Execute_Action( OnRequestAttack );
		}
	}

	/// <summary>
	/// Starts a new press count and asks the host to open the shield at once.
	/// </summary>
	public void OnPointerDownAttack()
	{
		if (!is_enable_battle_ui)
		{	return;	}

		is_count_attack_press_sec	= true;
		m_attack_button_press_sec	= 0f;

		RequestShield(true);
	}

	/// <summary>
	/// Not gated by is_enable_battle_ui, so a release always stops counting and asks the host to
	/// close the shield.
	/// </summary>
	public void OnPointerUpAttack()
	{
		is_count_attack_press_sec	= false;
		RequestShield(false);
	}

	public Vector2 GetScreenPosition_Shield()
	{
		return	m_touch.GetActiveTouchParam(0).currentPos;
	}

	/// <summary>
	/// Finishes any running shake first so its target gets its offsets back. StartCoroutine needs
	/// an active object, so nothing starts while this UI is inactive.
	/// </summary>
	void StartShake(RectTransform _rectTransform)
	{
		if( null != m_shake_coroutine )
		{
			FinishShake();
		}
		if( null == _rectTransform )
		{
			return;
		}
		if (!gameObject.activeInHierarchy)
		{
			return;
		}

		m_shake_target	= _rectTransform;

		m_base_min_offset	= m_shake_target.offsetMin;
		m_base_max_offset	= m_shake_target.offsetMax;

		m_shake_coroutine	= StartCoroutine(DamageShake(0.1f));
	}

	void FinishShake()
	{
		if( null == m_shake_coroutine )
		{
			return;
		}

		StopCoroutine(m_shake_coroutine);
		m_shake_coroutine	= null;
		m_shake_target.offsetMin	= m_base_min_offset;
		m_shake_target.offsetMax	= m_base_max_offset;
		m_shake_target		= null;
	}

	/// <summary>
	/// Shakes m_shake_target vertically for _sec seconds of scaled time. The offset alternates sign
	/// each frame: the first frame moves 5 to 60 down, the next 5 to 60 up. FinishShake restores
	/// the saved offsets at the end.
	/// </summary>
	IEnumerator DamageShake(float _sec)
	{
		float	time = 0f;
		float	move = 0f;
		while (time < _sec)
		{
			// timeScaleが指定以下になると、コルーチンはまとめて実行される。
			if (1e-5f >= Time.timeScale)
			{	yield return null;	continue;	}

			time	+= Time.deltaTime;
			if (move < 0f){	move	= UnityEngine.Random.Range(5f, 60f);	}
			else{	move	= UnityEngine.Random.Range(-60f, -5f);	}

			Vector2	offset_min	= new Vector2(m_base_min_offset.x, m_base_min_offset.y + move);
			Vector2	offset_max	= new Vector2(m_base_max_offset.x, m_base_max_offset.y + move);
			m_shake_target.offsetMin	= offset_min;
			m_shake_target.offsetMax	= offset_max;
			yield return	null;
		}

		FinishShake();
	}

	void Update_PartyDamage()
	{
		if ((bool)m_party_hp)
		{
			m_party_hp.UpdateHP();
		}
	}

	/// <summary>
	/// The smoother is advanced even when no damage slider is assigned.
	/// </summary>
	void Update_EnemyDamage()
	{
		m_enemyDamageSmooth.Update();

		if (null == m_enemyHPDamageSlider)
		{	return;	}

		m_enemyHPDamageSlider.value	= m_enemyDamageSmooth.smoothNormalize;
	}

	public void OnShieldBreak()
	{
		OnCloseShield();
	}


	/// <summary>
	/// Choice 0 is the give-up path. With the retry Animator, it plays system voice 36 and the
	/// confirmation animation, and readies the confirmation when the animation ends. Without it, it
	/// goes straight to the tips. Any other value is cast to eRevivalPlan and sent to
	/// OnSelectRevival.
	/// </summary>
	void OnLoseSelect(int _select)
	{
		if (0 == _select)
		{
			if (null != m_loseRetryAnim)
			{
				// 揃えてる場合は、撤退選択音が始めからかかる。
				m_system_voice.Play(36	, SerifVoice.VoiceType.system_voice, false);

				m_lose_retry_select.Stop();
				m_lose_retry_select.gameObject.SetActive(true);
				m_loseRetryAnim.Rebind();

				m_animator_player.Play
				(
					new AnimatorPlayer.PlayInfo()
					{
						animator				= m_loseRetryAnim
						, state_name			= "New Animation"
						, normalize_call_point	= 1.0f
						, call_back				= () =>
						{
							m_lose_retry_select.Ready();
						}
					}
				);
			}
			else
			{
				OpenLoseTips();
			}
		}
		else
		{
			NullCheckUtil.Execute_Action<GameClass.eRevivalPlan>(
				OnSelectRevival
				, (GameClass.eRevivalPlan)_select
				);
		}
	}

	/// <summary>
	/// onClosed is set before Close so the callback is in place when the view closes. It hides the
	/// view, reports the chosen plan and turns battle input back on.
	/// </summary>
	public void ContinueRevivalLose(GameClass.eRevivalPlan _select)
	{
		m_loseView.onClosed	=
			() =>
			{
				m_loseView.gameObject.SetActive(false);

				NullCheckUtil.Execute_Action<GameClass.eRevivalPlan>
				(
					OnEndLoseView
					, _select
				);

				EnableBattleUI();
			};
		m_loseView.Close();
	}

	/// <summary>
	/// Confirming opens the tips. Cancelling plays the cancel sound, pauses the lose selection,
	/// plays the retry dismissal, then hides the confirmation and readies the lose selection again.
	/// </summary>
	void OnLoseRetrySelect(bool _select)
	{
		if (_select)
		{
			OpenLoseTips();
		}
		else
		{
			// 取り消した
			SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);

			m_lose_select.Stop();

			m_animator_player.Play
				(
					new AnimatorPlayer.PlayInfo()
					{
						animator				= m_loseRetryAnim
						, state_name			= "Battle_Lose_Retry_No_02"
						, normalize_call_point	= 1.0f
						, call_back				= () =>
						{
							m_lose_retry_select.gameObject.SetActive(false);

							m_lose_select.Ready();
						}
					}
				);
		}
	}

	/// <summary>
	/// Plays system voice 37 and opens the tips. Without tips, it ends the lose flow with
	/// eRevivalPlan.None.
	/// </summary>
	void OpenLoseTips()
	{
		m_system_voice.Play(
			37
			, SerifVoice.VoiceType.system_voice
			, false
		);

		if (null == m_lose_tips)
		{
			NullCheckUtil.Execute_Action<GameClass.eRevivalPlan>(
				OnEndLoseView
				, GameClass.eRevivalPlan.None
			);

			return;
		}

		m_lose_tips.Open();
	}

	/// <summary>
	/// Clears the input gate and makes the four battle buttons non-interactable; EnableBattleUI is
	/// its exact inverse.
	/// </summary>
	public void DisableBattleUI()
	{
		is_enable_battle_ui	= false;

		if ((bool)m_auto_button)
		{	m_auto_button.interactable		= false;	}
		if ((bool)m_escape_button)
		{	m_escape_button.interactable	= false;	}
		if ((bool)m_tools_button)
		{	m_tools_button.interactable		= false;	}
		if ((bool)m_atk_button)
		{	m_atk_button.interactable		= false;	}
	}
	public void EnableBattleUI()
	{
		is_enable_battle_ui	= true;

		if ((bool)m_auto_button)
		{	m_auto_button.interactable		= true;		}
		if ((bool)m_escape_button)
		{	m_escape_button.interactable	= true;		}
		if ((bool)m_tools_button)
		{	m_tools_button.interactable		= true;		}

		if ((bool)m_atk_button)
		{	m_atk_button.interactable		= true;		}
	}

	/// <summary>
	/// Passed to the item popup so a chosen item and count go to RequestUseItem.
	/// </summary>
	void OnRequestUseItem(int _itemId, int _useCount)
	{
		NullCheckUtil.Execute_Action(RequestUseItem, _itemId, _useCount);
	}

	/// <summary>
	/// Opens the item popup. It stops when input is disabled, when the host blocks the menu, or
	/// when the battle-item request reports failure. Important items and the use checker are
	/// optional and may stay null.
	/// </summary>
	public void OnPressOpenItem()
	{
		if (!is_enable_battle_ui)
		{	return;	}

		// チュートリアル演出中とかで開けなくしたいとき用
		{
			bool nanka = false;
			NullCheckUtil.Execute_Func(
				RequestShouldNotOpenMenu,
				out nanka);

			if (nanka)
				return;
		}


		List<UIIcon.IconItem.IconItemData>	battle_use_items	= null;
		bool	b	= NullCheckUtil.Execute_Func(RequestBattleUseItems, out battle_use_items);
		// アイテムをバトルで使えない
		if (!b) return;

		List<UIIcon.IconItem.IconItemData>	important_items	= null;
		NullCheckUtil.Execute_Func(RequestImportantItems, out important_items);

		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		IUseBattleItemCheck	useItemChecker	= null;
		NullCheckUtil.Execute_Func(RequestUseItem_Checker, out useItemChecker);

		PopupManager.Instance.Open
			<Popup_ItemList>
			(
				new System.Action<int, int>(OnRequestUseItem)
				, null
				, StaticResourcePool.ItemIconSpritePool
				, battle_use_items
				, important_items
				, useItemChecker
			);
	}

	public void OnPressEscape()
	{
		NullCheckUtil.Execute_Action(OnEscape);
	}

	/// <summary>
	/// Shows a warning circle for _key unless the host has no info for it, a circle with that
	/// attack name is active, or there is no template. It reuses the oldest pooled view or clones
	/// the template. The host position's x and y, at the template's z, are converted into the
	/// parent's local space.
	/// </summary>
	public void OpenAttackCircle(string _key)
	{
		AttackCircleInfo circle_info	= null;
		NullCheckUtil.Execute_Func<string, AttackCircleInfo>(RequestCircleInfo, _key, out circle_info);
		if (null == circle_info)
		{	return;	}

		if (m_active_circles.ContainsKey(circle_info.attack_name))
		{	return;	}

		if (!m_original_circle)
		{	return;	}
		
		BattleAttackCircleView circle_view	= null;

		if (0 >= m_circle_pool.Count)
		{
			circle_view	= Instantiate(m_original_circle, m_original_circle.transform.parent) as BattleAttackCircleView;
		}
		else
		{
			circle_view	= m_circle_pool[0];
			m_circle_pool.RemoveAt(0);
		}

		circle_view.gameObject.SetActive(true);
		circle_view.ResetState();

		circle_view.SetPos(m_original_circle.transform.parent.InverseTransformPoint(new Vector3(circle_info.position.x, circle_info.position.y, m_original_circle.transform.position.z)));

		m_active_circles.Add(_key, circle_view);


		SoundManager.PlaySe(SoundManager.SE_IDS.SE_BATTLE_EMERGENCY);
	}

	/// <summary>
	/// Does not hide the circle; it moves to the closing list so Update_ClosingCircle can play its
	/// end before pooling it.
	/// </summary>
	public void CloseAttackCircle(string _key)
	{
		if (!m_active_circles.ContainsKey(_key))
		{	return;	}

		if (m_active_circles[_key])
		{	m_remove_circle_list.Add(m_active_circles[_key]);	}

		m_active_circles.Remove(_key);
	}

	/// <summary>
	/// Immediate version: every active and closing circle is force-ended, hidden and pooled.
	/// </summary>
	public void CloseAttackCircle_All()
	{
		foreach (var pair in m_active_circles)
		{
			pair.Value.gameObject.SetActive(false);
			pair.Value.ForceEndState();

			m_circle_pool.Add(pair.Value);
		}
		m_active_circles.Clear();

		foreach (var remove in m_remove_circle_list)
		{
			remove.gameObject.SetActive(false);
			remove.ForceEndState();

			m_circle_pool.Add(remove);
		}
		m_remove_circle_list.Clear();
	}

	/// <summary>
	/// Refreshes each active circle's progress from the host. Keys whose info is gone are collected
	/// and closed afterwards, because removing from a dictionary while enumerating it throws.
	/// </summary>
	void Update_LiveAttackCircle()
	{
		List<string>	end_list	= new List<string>();

		foreach (var pair in m_active_circles)
		{
			if (!pair.Value)
			{	continue;	}

			AttackCircleInfo circle_info	= null;
			NullCheckUtil.Execute_Func<string, AttackCircleInfo>(RequestCircleInfo, pair.Key, out circle_info);
			if (null == circle_info)
			{
				end_list.Add(pair.Key);
				continue;
			}

			pair.Value.SetNormalize(circle_info.normal);
		}

		foreach (var end in end_list)
		{
			CloseAttackCircle(end);
		}
	}

	/// <summary>
	/// Walks backwards so RemoveAt does not skip entries. Destroyed views are dropped. Others get
	/// TransitionEnd until isEnded, and are hidden and pooled once isFinished.
	/// </summary>
	void Update_ClosingCircle()
	{
		int	num	= m_remove_circle_list.Count;
		if (0 >= num)
		{	return;	}

		for (int i=(num-1); 0<=i; --i)
		{
			if (!m_remove_circle_list[i])
			{	m_remove_circle_list.RemoveAt(i);	continue;	}

			if (!m_remove_circle_list[i].isEnded)
			{	m_remove_circle_list[i].TransitionEnd();	}

			if (m_remove_circle_list[i].isFinished)
			{
				m_remove_circle_list[i].gameObject.SetActive(false);

				m_circle_pool.Add(m_remove_circle_list[i]);

				m_remove_circle_list.RemoveAt(i);
			}

		}
	}

	/// <summary>
	/// Returns the zero vector when no shield icon is assigned.
	/// </summary>
	public Vector3 GetShieldIconWorldPosition()
	{
		if (null == m_shield_icon)
		{
			return	Vector3.zero;
		}

		return	m_shield_icon.transform.position;
	}

	public Vector3 GetCompanionIconWorldPosition(int _num)
	{
		CompanionBattleIcon icon	= NullCheckUtil.GetDataFromList<CompanionBattleIcon>(m_companion_icons, _num);
		if (null == icon)
		{	return	Vector3.zero;	}

		return	icon.transform.position;
	}

	/// <summary>
	/// Returns false, with the zero vector, when the slot has no icon or the icon cannot place
	/// skill point _point.
	/// </summary>
	public bool GetCompanionSkillPointIconWorldPosition(int _num, int _point, out Vector3 _world_position)
	{
		_world_position		= Vector3.zero;

		CompanionBattleIcon icon	= NullCheckUtil.GetDataFromList<CompanionBattleIcon>(m_companion_icons, _num);
		if (null == icon)
		{	return	false;	}

		Vector3	point_location	= Vector3.zero;

		bool result	= icon.GetPointWorldPosition(_point, out point_location);
		if (!result)
		{	return	false;	}

		_world_position		= point_location;
		return	true;
	}


	public void HideCombo()
	{
		if (!m_combo_view)
		{	return;	}

		m_combo_view.ForceHide();
	}


	/// <summary>
	/// Uses the canvas camera, so drop views expect SetCamera to have run.
	/// </summary>
	public void CauseDropView(int _key, BattleDrop _data, Vector3 _world_start_pos, Vector3 _world_view_pos)
	{
		if (null == m_drop_view_manager)
		{	return;	}

		m_drop_view_manager.Cause(_key, _data, _world_start_pos, _world_view_pos, m_main_canvas.worldCamera);
	}

	void CauseCriticalDamageEff(int _damage)
	{
		if (!m_party_damage_eff)
		{	return;	}

		m_party_damage_eff.Open(_damage, true);
	}

	/// <summary>
	/// Releases the companion icon static resources that Init loaded.
	/// </summary>
	public IEnumerator Dispose()
	{
		CompanionBattleIcon.UnLoadStaticResource();

		yield break;
	}

	BattleBuffModel.BuffChangeParam GetEnemyBuffChangeParam()
	{
		BattleBuffModel.BuffChangeParam result	= null;
		NullCheckUtil.Execute_Func<BattleBuffModel.BuffChangeParam>(RequestEnemyBuffChangeData, out result);

		return	result;
	}

	/// <summary>
	/// Registers for the back button only while this UI is enabled.
	/// </summary>
	void OnEnable()
	{
		AddBackButton(false);
	}

	void OnDisable()
	{
		RemoveBackButton();
	}

	/// <summary>
	/// During battle, the back button opens the item menu. While the clear view waits, it finishes
	/// that view. Every branch returns false.
	/// </summary>
	override protected bool OnPushBackButton()
	{
		if( is_enable_battle_ui )
		{
			OnPressOpenItem();
			return	false;
		}
		else if( isWaitClearInput )
		{
			OnPressCleared();
			return	false;
		}
		return	false;
	}
}
