/*
 * Runs one battle scene in Unity: Load creates or finds the battle UI, scout UI, shield effects
 * and mirror ball, then wires the unit-parameter, damage, shield, enemy AI, combo, drop, skill and
 * buff models to one another and to the views through events, so most gameplay runs as callbacks.
 * Load must finish before ReadyBattle or StartBattle, which use the mirror-ball animator it loads.
 * A round is set up with SetParty, SetEnemyWithBackground and ReadyBattle, then AfterReadyBattle
 * and StartBattle, and WaitStartUpdate inside Update turns the pending start into a running
 * battle. Taps become attack views that fire bullets into DamageManager, whose events move HP,
 * sounds, effects and drops. Results go out through the public callback properties.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 戦闘の処理 
/// </summary>
public class BattleManager : MonoBehaviour
{
    /// <summary>
    /// Number of pooled shield-effect copies made from the template as soon as it loads;
    /// GetFreeEffShield adds more on demand when all are busy.
    /// </summary>
    const int FIRST_CREATE_SHIELD＿EFFECT_COUNT = 2;
    /// <summary>
    /// Threshold out of 100000 used by PlayerEscape: Random.Range(0, 100000) yields 0..99999, so
    /// 50000 of those values pass, an even chance.
    /// </summary>
    const int ESCAPE_PARCENT = 50000;

    [SerializeField]
    private BulletManager m_bulletManager;
    [SerializeField]
    private PartyAttackHitEffManager m_partyAttackDamageEffManager;

    private BattleUI m_battleUI;
    private Animator mirror_ball_animator;

    [SerializeField]
    private EnemyBody m_enemy_body;

    [SerializeField]
    private WorldShieldEventReceiver m_shieldEventReceiver;
    [SerializeField]
    private Transform m_shield_eff_parent;
    [SerializeField]
    private EnemyEffLongRangeManager m_enemy_eff_long_range_manager;
    [SerializeField]
    private Transform m_skill_eff_parent;
    [SerializeField]
    private Camera m_main_camera;
    [SerializeField]
    private Transform m_mirror_ball_parent;

    [SerializeField]
    private BattleBackGroundManager m_background;

    private Camera m_ui_camera;
    private ShieldEffView m_original_shield_eff_view;
    /// <summary>
    /// Set once WaitStartUpdate has enabled the UI and started the AI; attacks, skills, escape and
    /// the item menu are refused until it is true, and clear or final loss sets it back to false.
    /// </summary>
    private bool m_battle_started;
    /// <summary>
    /// Set by StartBattle and consumed by WaitStartUpdate, which waits for the enemy's ComeBack
    /// animation to end before starting the battle.
    /// </summary>
    private bool m_battle_startWait;
    /// <summary>
    /// True while this battle is the active screen; Update pauses the battle only when this is set
    /// and a popup is open.
    /// </summary>
    private bool m_is_current;
    /// <summary>
    /// True from PlayerEscape until the escape fails back or the next Ready call; while set, player
    /// damage, attack circles, skills and shield blocks are suppressed.
    /// </summary>
    private bool m_escaping;
    /// <summary>
    /// True during the enemy's attack that answers an escape attempt; it lets that one attack still
    /// deal damage while m_escaping is set, and EscapeFailReturned clears it.
    /// </summary>
    private bool m_wait_enemy_escape_attack;

    /// <summary>
    /// Remembered by OnSelectRevival so ContinueRevival can pass the same plan back to the UI.
    /// </summary>
    private GameClass.eRevivalPlan m_revivalSelect;

    /// <summary>
    /// Fired by OnGuard on a just guard; Load binds it to an immediate counterattack.
    /// </summary>
    private System.Action m_on_just_guard;

    /* ここから戦闘のパラメーター管理 */
    private BattleUnitParamModel m_battle_unit_param_model = new BattleUnitParamModel();
    /* ここまで戦闘のパラメーター管理 */

    /* ここからプレイヤーの攻撃(スワイプ処理など) */
    private PlayerAttackModel m_player_attack_model = new PlayerAttackModel();
    [SerializeField]
    private PlayerAttackView m_player_attack_view;
    /* ここまでプレイヤーの攻撃(スワイプ処理など) */

    /* ここから戦闘結果表示 */
    [SerializeField]
    private BattleScoutUI m_battleScoutUI;
    /* ここまで戦闘結果表示 */

    /* ここからダメージ計算処理 */
    private DamageManager m_damage_manager = new DamageManager();
    /* ここまでダメージ計算処理 */

    private ResourcePool<string, GameObject> m_resourcePool = new ResourcePool<string, GameObject>();

    /// <summary>
    /// Invoked with true when the clear view ends and with false when the lose view ends without a
    /// revival plan.
    /// </summary>
    public System.Action<bool> OnFinish { get; set; }
    public System.Action<bool> OnSelectScout { get; set; }
    public System.Action OnEscapeEnemy { get; set; }
    /// <summary>
    /// Receives the escape roll from PlayerEscape: true when the random draw is under
    /// ESCAPE_PARCENT.
    /// </summary>
    public System.Action<bool> OnEscape { get; set; }
    /// <summary>
    /// The out parameters let the handler report which id and voice type it really played, and
    /// StartBattle shows the serif for those values.
    /// </summary>
    public delegate void PlayUnitVoice(int id, out int playedId, out SerifVoice.VoiceType playedType);
    public PlayUnitVoice OnVoice { get; set; }
    public System.Action<int, int> OnOtherVoice { get; set; }
    public System.Action OnEnemyKilled { get; set; }

    /// <summary>
    /// Read through GetStageUsedItem; item use counts and remaining item counts are both taken from
    /// the object it returns.
    /// </summary>
    public System.Func<StageUsedItem> RequestGetStageUseItem { get; set; }
    public System.Action<GameClass.eRevivalPlan> RequestRevival { get; set; }

    /* ここから敵の処理 */
    private EnemyAI m_enemyAI = new EnemyAI();
    /* ここまで敵の処理 */

    /* ここから盾 */
    private ShieldModel m_shield_model = new ShieldModel();
    [SerializeField]
    private SoundPlayer soundPlayer;
    /* ここまで盾 */

    /* プレイヤーの攻撃が当てた位置 */
    private List<Vector3> m_hit_player_attack_pos = new List<Vector3>();

    /* ここから攻撃範囲 */
    private AttackCircleModel m_attack_circle_model = new AttackCircleModel();
    /* ここまで攻撃範囲 */

    private List<ShieldEffView> m_shield_eff_pool = new List<ShieldEffView>();

    /* ここからコンボ処理 */
    private ComboModel m_combo_model = new ComboModel();
    /* ここまでコンボ処理 */

    /* ここからドロップ処理 */
    private BattleItemDropModel m_battle_item_drop_model = new BattleItemDropModel();
    /* ここまでドロップ処理 */

    private BattleSkillAdaptationModel m_skill_adaption_model = new BattleSkillAdaptationModel();
    private StageEffectManager m_effectManager = new StageEffectManager();
    private PartyAttackSpeedShieldModel m_player_attack_shield_speed_model = new PartyAttackSpeedShieldModel();
    private BattleBuffModel m_buffModel = new BattleBuffModel();

    /// <summary>
    /// Key of this object's entry in TimerScaler; -1 means none yet, so Load adds it only once and
    /// Dispose removes it.
    /// </summary>
    private int m_pose_time_scale_key = -1;

    /// <summary>
    /// Builds one UnitSkillPoints per companion slot, for as many slots as CompanionSkillPoints
    /// holds. Each point is the stored value plus the drop model's orb count for that companion and
    /// key, capped at the skill's cost; stored 2, orb count 1, cost 3 gives 3, and stored 3, orb
    /// count 2, cost 3 also gives 3.
    /// </summary>
    public UserData.UnitSkillPoints[] GetSkillPointsWithPlaying()
    {
        var key_count = (int)EnumUtil.GetLength<GameClass.eSkillCostKey>();
        var ret_skill_points = new List<UserData.UnitSkillPoints>();
        int eff_count = 0;
        if (!NullCheckUtil.IsNullOrEmpty_Collection(m_battle_unit_param_model.CompanionSkillPoints))
            eff_count = m_battle_unit_param_model.CompanionSkillPoints.Count;
        var active_skills = m_battle_unit_param_model.GetBattlePartyData().companionActiveStaticSkillDatas;
        var units = m_battle_unit_param_model.GetBattlePartyData().companionDatas;

        // The entry is added before any check, so skipped slots keep their place in the array with
        // unit_id left unset and every point zero.
        for (var i = 0; i < eff_count; ++i)
        {
            var skill_point_data = new UserData.UnitSkillPoints();
            ret_skill_points.Add(skill_point_data);
            skill_point_data.points = new int[key_count];

            var unit_data = NullCheckUtil.GetDataFromList(units, i);
            if (unit_data == null)
                continue;
            // Slots with no unit, a unit id of 0 or less, no stored points or no skill cost are
            // left as empty entries.
            if (unit_data.unitId <= 0)
                continue;
            skill_point_data.unit_id = unit_data.unitId;

            int[] points = m_battle_unit_param_model.CompanionSkillPoints[i];
            if (NullCheckUtil.IsNullOrEmpty_Collection(points))
                continue;

            GameData.UnitSkill skill_data = NullCheckUtil.GetDataFromList(active_skills, i);
            var need_skill_points = skill_data == null ? null : skill_data.skillCost;
            if (need_skill_points == null)
                continue;//スキルデータがおかしいので未使用扱い

            for (var j = 0; j < key_count; ++j)
            {
                // int.MaxValue - 1 is passed in the position where GetDropEndPoint passes a drop
                // key.
                var used_orb_count = m_battle_item_drop_model.GetDropOrbCountTargetCompanion(i, (GameClass.eSkillCostKey)j, int.MaxValue - 1);
                skill_point_data.points[j] = Mathf.Min(NullCheckUtil.GetDataFromList(points, j) + used_orb_count, NullCheckUtil.GetDataFromList(need_skill_points, j));
            }
        }
        return ret_skill_points.ToArray();
    }


    /// <summary>
    /// Maps the key returned by BattleSkillAdaptationModel.StartAttack to the companion slot that
    /// used the skill; OnSkillAdaption reads it and OnEndSkill removes it.
    /// </summary>
    private Dictionary<int, int> m_companion_skill_exec_data = new Dictionary<int, int>();
    /// <summary>
    /// Skill effect key (attack key + 10000) to companion slot; present only when the skill has an
    /// effect name.
    /// </summary>
    private Dictionary<int, int> m_companion_skill_eff_key_data = new Dictionary<int, int>();
    /// <summary>
    /// Effect parameters stored under the same offset key so OnEndSkill can end the effect with the
    /// right effect type.
    /// </summary>
    private Dictionary<int, s_battle_eff_param.Record> m_companion_skill_eff_param = new Dictionary<int, s_battle_eff_param.Record>();

    /// <summary>
    /// Long-range effect data per effect id, filled by StartPreLoadLongRangeEffectData and read by
    /// GetActiveEnemyLongRangeDataObject.
    /// </summary>
    private ResourcePool<int, EnemyLongRangeEffectDataObject> m_longEffResources = new ResourcePool<int, EnemyLongRangeEffectDataObject>();

    /// <summary>
    /// Start voices for companion skills, readied in SetParty for the current party.
    /// </summary>
    private SerifVoice m_attack_skill_voice = new SerifVoice();
    /// <summary>
    /// Voices for items and buffs; OnRequestCompanionSkill also uses it when a skill's voice path
    /// is an item voice.
    /// </summary>
    private SerifVoice m_buff_debuff_voice = new SerifVoice();

    /// <summary>
    /// 先にこちらをすべて一通りすべてロードする
    /// </summary>
    /// <returns></returns>
    public IEnumerator Load()
    {
        // The UI camera is fetched first because InitializeBattleUi hands it to the battle UI.
        m_ui_camera = GameManager.Instance.GetUICamera();
        // The battle UI must exist before InitializeBattleUi and before the event wiring further
        // down, which subscribes its methods directly.
        yield return CreateBattleUi();
        yield return InitializeBattleUi();

        yield return CreateBattleScoutUi();

        // The shield effect and mirror ball load in parallel with the wiring below; their flags
        // are waited on at the end of Load.
        bool createdShieldEff = false;
        StartCreateShieldEff(() =>
        {
            createdShieldEff = true;
        });
        
        bool isLoadedMirrorBall = false;
        StartCreateMirrorBall(() =>
        {
            isLoadedMirrorBall = true;
        });

        m_battle_item_drop_model.callback_getBattleItem = StaticTextLoader.GetBattleDropData;

        // Every drop the model adds is shown by CauseDropView.
        m_battle_item_drop_model.callback_onAdded += CauseDropView;

        yield return m_battleScoutUI.Load();
        m_battleScoutUI.ResetView();

        // Start, end and clear of any buff all recompute the enemy animation scale and the player
        // attack speed from the combined buff results.
        m_buffModel.onStartBuff = (_key, _data) =>
        {
            OnStartAnyBuff(_data);
        };
        m_buffModel.onCloseBuff = (_key, _data) =>
        {
            OnEndAnyBuff(_data);
        };
        m_buffModel.onClearedBuff = () =>
        {
            OnEndAnyBuff(null);
        };

        m_player_attack_model.callback_get_party_data += m_battle_unit_param_model.GetBattlePartyData;

        if(m_shieldEventReceiver)
        {
            m_shieldEventReceiver.onTriggerEnter2D += m_shield_model.OnEnterShield;
            m_shieldEventReceiver.onTriggerExit2D += m_shield_model.OnExitShield;
        }

        // Shield events feed the UI, the break effect and sound, and, through
        // ChangeDefenceJobAttackSpeed, the attack speed of the Defence job.
        m_shield_model.onDelayedShieldOpen += m_battleUI.OnOpenShield;
        m_shield_model.onShieldClose += m_battleUI.OnCloseShield;
        m_shield_model.onShieldBreak += m_battleUI.OnShieldBreak;
        m_shield_model.onShieldBreak += OpenShieldBreakEff;
        m_shield_model.onShieldBreak += () =>
        {
            SoundManager.PlaySe(SoundManager.SE_IDS.SE_BATTLE_BROKEN_SHIELD);
        };

        m_shield_model.onShieldValueChanged += ChangeDefenceJobAttackSpeed;

        m_attack_circle_model.OnStartCircle += m_battleUI.OpenAttackCircle;
        m_attack_circle_model.OnEndCircle += m_battleUI.CloseAttackCircle;

        m_combo_model.onChangeCombo += m_battleUI.OnChangeCombo;

        // The skill model asks the effect manager whether a skill's effect has finished before it
        // reports the end through OnEndSkill.
        m_skill_adaption_model.shouldEndSkill += m_effectManager.IsEndSkillEffect;
        m_skill_adaption_model.onEndSkill += OnEndSkill;
        m_skill_adaption_model.onAdaptation += OnSkillAdaption;

		m_effectManager.SetParent(StageEffectManager.eEffType.Skill, m_skill_eff_parent);
		m_effectManager.SetParent(StageEffectManager.eEffType.Unit, m_battleUI.jobEffparent);
		m_effectManager.SetParent(StageEffectManager.eEffType.Enemy, m_battleUI.enemyEffparent);
        m_effectManager.SetParent(StageEffectManager.eEffType.Item, m_skill_eff_parent);
		m_effectManager.SetParent(StageEffectManager.eEffType.Attach, m_skill_eff_parent);
		m_effectManager.SetParent(StageEffectManager.eEffType.Window, m_battleUI.windowEffparent);

        m_battle_unit_param_model.OnPartyHPChange += m_battleUI.OnChangePartyHP;
        m_battle_unit_param_model.OnEnemyHPChange += m_battleUI.OnChangeEnemyHP;
        m_battleScoutUI.onEndViewWithScoutSelect += SelectScoutWithView;
        m_battleScoutUI.onScoutSelect += SelectScout;

        m_battle_unit_param_model.OnEnemyDead += OnEnemyDead;
        m_battle_unit_param_model.OnPartyDead += OnPartyDead;

        // Bullets hitting a target are the entry point into DamageManager.Damage for player
        // attacks and companion damage skills.
        m_bulletManager.onBulletCauseDamage += m_damage_manager.Damage;

        m_enemyAI.RequestGetBattleEnemyData += m_battle_unit_param_model.GetBattleEnemyData;
        m_enemyAI.RequestGetBattlePartyData += m_battle_unit_param_model.GetBattlePartyData;
        m_enemyAI.RequestGetEnemyHP += () => { return m_battle_unit_param_model.enemyHP; };
        m_enemyAI.RequestGetPartyHP += () => { return m_battle_unit_param_model.partyHp; };

        // A just guard fires a counterattack that skips the cooldown, keeps the combo on a miss
        // and marks its bullets as a just counter.
        m_on_just_guard += () =>
        {
            ExecPlayerAttack(true, false, true);
        };

        if(m_enemy_eff_long_range_manager)
        {
            m_enemy_eff_long_range_manager.onCircle += OnEnemyLongRangeCircle;
            m_enemy_eff_long_range_manager.onAttack += OnEnemyLongRangeAttack;
        }

        InitializeDamageManager();
        InitializeEnemyBody();

        LoadStartItemEffects();

        // Both async loads must have called back before the battle can use the shield pool or the
        // mirror ball.
        while(!createdShieldEff)
            yield return null;

        while(!isLoadedMirrorBall)
            yield return null;

        if(m_player_attack_view)
        {
            // Activating and then deactivating the template lets Unity run its first activation
            // during loading, and leaves it hidden, since ExecPlayerAttack only clones it.
            m_player_attack_view.gameObject.SetActive(true);
            m_player_attack_view.gameObject.SetActive(false);
        }

        // The guard stops a second Load from adding a second TimerScaler entry.
        if (m_pose_time_scale_key < 0)
            m_pose_time_scale_key = TimerScaler.Add(1f, gameObject);

        // Item voices are readied only once; a later Load leaves the requested ones as they are.
        if (!m_buff_debuff_voice.HasRequestedLoadVoice())
        {
            m_buff_debuff_voice.StartReadySkillVoices(StaticTextLoader.GetAllItemVoices());
        }

        soundPlayer.OnPlayUnitOtherVoice = PlayOtherVoice;
        yield break;
    }

    /// <summary>
    /// Uses the BattleUI already in the children if there is one; otherwise loads the BattleUi
    /// prefab, instantiates it under this object and waits until the async callback has stored it.
    /// </summary>
    private IEnumerator CreateBattleUi()
    {
        if (m_battleUI != null)
        {
            yield break;
        }

        m_battleUI = GetComponentInChildren<BattleUI>();
        bool isLoadingUi = false;
        if (m_battleUI == null)
        {
            isLoadingUi = true;
            m_resourcePool.Load_Add("BattleUi", "Prefabs", "BattleUi");
            m_resourcePool.GetAsync("BattleUi", (_asset) =>
            {
                var obj = GameObject.Instantiate(_asset, transform);
                m_battleUI = obj.GetComponent<BattleUI>();
                isLoadingUi = false;
            });
        }
        yield return new WaitWhile(() => { return isLoadingUi; });

    }

    /// <summary>
    /// Connects the battle UI's requests and events to the models and handlers here, then runs its
    /// Init and gives it the UI camera; does nothing when no UI was found or loaded.
    /// </summary>
    private IEnumerator InitializeBattleUi()
    {
        if(m_battleUI == null)
        {
            yield break;
        }

        m_battleUI.RequestGetDropEndPoint += GetDropEndPoint;
        // Every record in the battle drop dictionary is returned, not only those of the current
        // enemy's table.
        m_battleUI.RequestGetDropTableArray = () =>
        {
            return StaticTextLoader.s_battleDropDic.Select(_item => _item.Value).ToArray();
        };

        m_battleUI.OnEndDropView += OnEndDropView;

        yield return m_battleUI.Init();

        m_battleUI.SetCamera(m_ui_camera);

        m_battleUI.RequestOpenShield += () =>
        {
            m_shield_model.ShieldOpen();
        };
        m_battleUI.RequestCloseShield += m_shield_model.ShieldClose;
        m_battleUI.RequestShieldPower += m_shield_model.GetShieldPower;
        m_battleUI.RequestShieldMaxPower += m_shield_model.GetMaxShieldPower;
        m_battleUI.RequestCircleInfo += m_attack_circle_model.GetAttackCircleInfo;

        m_battleUI.RequestCompanionSkill += OnRequestCompanionSkill;
        m_battleUI.RequestShouldNotOpenMenu = ShouldNotOpenItemMenu;

        m_battle_unit_param_model.onChangeSkillPoint += (int _key, int[] _before, int[] _now, int[] _max) =>
          {
              m_battleUI.SetSkillPoint(_now, _max, _key);
          };
        // Taps routed from the UI use the cooldown and lower the combo when they miss.
        m_battleUI.OnRequestAttack += () => { ExecPlayerAttack(false, true, false); };

        m_battleUI.OnEndClearView += OnEndGameClearView;
        m_battleUI.OnEndLoseView += OnEndGameLoseView;

        m_battleUI.OnSelectRevival += OnSelectRevival;

        m_battleUI.OnEscape += PlayerEscape;

        m_battleUI.RequestUseItem = (_itemId, _useCount) =>
        {
            RequestItemUse(_itemId, _useCount);
        };

        m_battleUI.RequestEnemyBuffChangeData = () => { return m_buffModel.ResultEnemyBuffChangeParam; };
        m_battleUI.RequestBattleUseItems = GetRemainBattleItems;
        m_battleUI.RequestImportantItems = GetImportantItems;

        m_battleUI.RequestUseItem_Checker = BattleUiRequestUseItemChecker;
    }

    /// <summary>
    /// Returns whatever the outer RequestUseItem_Checker supplies, through
    /// NullCheckUtil.Execute_Func.
    /// </summary>
    IUseBattleItemCheck BattleUiRequestUseItemChecker()
    {
        IUseBattleItemCheck ret;
        NullCheckUtil.Execute_Func(RequestUseItem_Checker, out ret);
        return ret;
    }

    public Func<IUseBattleItemCheck> RequestUseItem_Checker { get; set; }

    /// <summary>
    /// 何も処理しないと変な動きをするので初期化しておく
    /// </summary>
    /// <returns></returns>
    private IEnumerator CreateBattleScoutUi()
    {
        // Same pattern as CreateBattleUi: reuse a child BattleScoutUI, else load and instantiate
        // the BattleScoutUI prefab and wait for it.
        if (m_battleScoutUI != null)
        {
            yield break;
        }

        m_battleScoutUI = GetComponentInChildren<BattleScoutUI>();
        bool isLoadingUi = false;
        if (m_battleScoutUI == null)
        {
            isLoadingUi = true;
            m_resourcePool.Load_Add("BattleScoutUi", "Prefabs", "BattleScoutUI");
            m_resourcePool.GetAsync("BattleScoutUi", (_asset) =>
            {
                var obj = GameObject.Instantiate(_asset, transform);
                m_battleScoutUI = obj.GetComponent<BattleScoutUI>();
                isLoadingUi = false;
            });
        }
        yield return new WaitWhile(() => { return isLoadingUi; });

    }


    /// <summary>
    /// Calls back at once if the template already exists. Otherwise it loads the shield-effect
    /// prefab, keeps one instance as the template, clones FIRST_CREATE_SHIELD＿EFFECT_COUNT copies
    /// into the pool, and hides the template before calling back.
    /// </summary>
    private void StartCreateShieldEff(System.Action _onCreated)
    {
        if (m_original_shield_eff_view != null)
        {
            NullCheckUtil.Execute_Action(_onCreated);
            return;
        }
        m_resourcePool.Load_Add("Eff_Shield", "Prefabs", "Eff_Shield");

        m_resourcePool.GetAsync("Eff_Shield", (_asset) =>
        {
            var _obj = GameObject.Instantiate(_asset, m_shield_eff_parent);
            _obj.gameObject.SetActive(true);
            m_original_shield_eff_view = _obj.GetComponent<ShieldEffView>();
            for (int i = 0; i < FIRST_CREATE_SHIELD＿EFFECT_COUNT; ++i)
            {
                CreateEffShield();
            }
            _obj.gameObject.SetActive(false);
            NullCheckUtil.Execute_Action(_onCreated);
        });
    }
    
    /// <summary>
    /// Calls back at once if the animator is already known; otherwise instantiates the mirror-ball
    /// prefab and takes the first Animator found on it or its children.
    /// </summary>
    private void StartCreateMirrorBall(System.Action _onCreated)
    {
        if (mirror_ball_animator != null)
        {
            NullCheckUtil.Execute_Action(_onCreated);
            return;
        }
        m_resourcePool.Load_Add("MirrorBall", "Prefabs", "Mirrorball");

        m_resourcePool.GetAsync("MirrorBall", (_asset) =>
        {
            var _obj = GameObject.Instantiate(_asset, m_mirror_ball_parent);
            _obj.gameObject.SetActive(true);
            mirror_ball_animator = TransformUtil.FindComponentChildrenWithSelf<Animator>(_obj.transform, true);
            NullCheckUtil.Execute_Action(_onCreated);
        });
    }



    /// <summary>
    /// 外部参照無しでDPSの計算が出来る
    /// </summary>
    private void InitializeDamageManager()
    {
        // Handlers run in the order added: UI damage display, the shield and sound handler, then
        // the HP change in the parameter model.
        m_damage_manager.OnPartyDamaged += m_battleUI.OnPartyDamaged; ;
        m_damage_manager.RequestIsShieldBlock = IsShieldBlock;
        m_damage_manager.RequestComboPowerRate = m_combo_model.GetMagicComboPowerRate;
        m_damage_manager.RequestBattleEnemyData = m_battle_unit_param_model.GetBattleEnemyData;
        m_damage_manager.RequestBattlePartyData = m_battle_unit_param_model.GetBattlePartyData;
        m_damage_manager.RequestBattlePartyHp = () => { return m_battle_unit_param_model.partyHp; };
        m_damage_manager.RequestBattleEnemyHp = () => { return m_battle_unit_param_model.enemyHP; };


        m_damage_manager.OnPartyDamaged += (_damageData) =>
        {
            // A blocked hit always costs the shield, but the guard sound plays only if some shield
            // power is left after OnDamageHit; the block effect uses the same remaining-power
            // check.
            if(_damageData.isBlocked)
            {
                m_shield_model.OnDamageHit();
                if(m_shield_model.GetShieldPower() > 0)
                {
                    SoundManager.PlaySe(SoundManager.SE_IDS.SE_BATTLE_GUARD);
                    if (_damageData.isCritical)
                    {
                        SoundManager.PlaySe(SoundManager.SE_IDS.SE_BATTLE_FATAL_STRIKE);
                    }
                }
                ShieldBlockEff(_damageData);
            }else
            {
                if(_damageData.isCritical)
                {
                    SoundManager.PlaySe(SoundManager.SE_IDS.SE_BATTLE_FATAL_STRIKE);
                }else
                {
                    SoundManager.PlaySe(SoundManager.SE_IDS.SE_BATTLE_DAMAGE);
                }
            }
        };


        m_damage_manager.OnPartyDamaged += m_battle_unit_param_model.Damage;
        m_damage_manager.OnEnemyDamaged += m_battle_unit_param_model.Damage;
        m_damage_manager.OnEnemyDamaged += CauseEnemyDamageEff;
        // Every enemy damage event, including companion damage skills, asks for a drop roll and
        // plays a hit sound.
        m_damage_manager.OnEnemyDamaged += _damageData =>
        {
            RequestDrop();
            if (_damageData.isCritical)
            {
                SoundManager.PlaySe(SoundManager.SE_IDS.SE_BATTLE_CRITICAL_HIT);
            }
            else
            {
                SoundManager.PlaySe(SoundManager.SE_IDS.SE_BATTLE_ATTACK);
            }
        }; 

        // No damage is applied once either side is dead, the enemy has escaped, or the player is
        // escaping, apart from the enemy's own attack that answers the escape.
        m_damage_manager.CB_ShouldNotCauseDamage = () =>
        {
            return (m_escaping && !m_wait_enemy_escape_attack)
            || m_battle_unit_param_model.isEnemyDead
            || m_battle_unit_param_model.isPartyDead
            || m_battle_unit_param_model.isEnemyEscape;
        };
    }


    /// <summary>
    /// Wires enemy body animations to the AI and damage. Does nothing without an enemy body, so the
    /// AI's death and win requests and damage animations then stay unconnected.
    /// </summary>
    private void InitializeEnemyBody()
    {
        if (m_enemy_body == null)
        {
            return;
        }

        m_battle_unit_param_model.OnEnemyDead += m_enemyAI.RequestDead;
        m_battle_unit_param_model.OnPartyDead += m_enemyAI.RequestWin;
        m_enemy_body.OnAttack += () =>
        {
            // A melee hit is sent as a normal-formula enemy attack that carries the body's
            // Rigidbody2D, which the damage manager can test against the shield.
            var attack = new AttackData {AttackFormulaID=eAttackFormulaID.Normal, isEnemy=true, rigidbody2d = m_enemy_body.getRigidbody2D};
            m_damage_manager.Damage(attack);
        };
        // The enemy's animation scale also drives the long-range effect manager, so projectiles
        // speed up or slow down with the body.
        m_enemy_body.OnChangeMainAnimScale += (float _scale) =>
          {
              if (m_enemy_eff_long_range_manager)
              {
                  m_enemy_eff_long_range_manager.timeScale = _scale;
              }
          };

        m_enemy_body.OnEndMainAnimation += OnEndEnemyMainAnimation;

        m_enemy_body.OnCircle += (_value) =>
        {
            if (m_escaping)
                return;
            m_attack_circle_model.StartAttackCircle(_value, m_enemy_body.transform.parent);
        };

        // Any change of main animation drops the pending attack circle info.
        m_enemy_body.OnChangeMainAnimBefore += (EnemyBody.eAnimations _key) =>
        {
            m_attack_circle_model.ClearAttackCircleInfo();
        };
            
        m_damage_manager.OnEnemyDamaged += EnemyBodyDamageAnim;

        // A normal attack picks a random attack animation and plays the long-range effect bound to
        // that same animation key.
        m_enemyAI.onAttack += () =>
        {
            var anim_key = m_enemy_body.AttackRandomKey();
            m_enemy_body.PlayAnimation(anim_key);
            CauseEnemyLongRangeAttack(anim_key);
        };

        m_enemyAI.onForceAttack += () =>
        {
            m_enemy_body.PlayAnimation(EnemyBody.eAnimations.Attack0);
            CauseEnemyLongRangeAttack(EnemyBody.eAnimations.Attack0);
        };

        m_enemyAI.onIdle += () =>
        {
            m_enemy_body.PlayAnimation(EnemyBody.eAnimations.Idle);
        };
        m_enemyAI.onComeback += () =>
        {
            m_enemy_body.PlayAnimation(EnemyBody.eAnimations.ComeBack);
        };

        m_enemyAI.onComing += () =>
        {
            m_enemy_body.PlayAnimation(EnemyBody.eAnimations.Coming);
        };

        m_enemyAI.onMove += () =>
        {
            m_enemy_body.PlayAnimation(m_enemy_body.MoveRandomKey());
        };

        m_enemyAI.onDead += () =>
        {
            SoundManager.PlaySe(SoundManager.SE_IDS.SE_BATTLE_ENEMY_ESCAPE);
            m_enemy_body.PlayAnimation(EnemyBody.eAnimations.Dead);
        };
        
        m_enemyAI.onWin += () =>
        {
            m_enemy_body.PlayAnimation(EnemyBody.eAnimations.Win);
        };
            
        // Escape plays the Dead animation, marks the enemy as escaped, which stops further damage,
        // and tells the outer handler.
        m_enemyAI.onEscape += () =>
        {
            m_enemy_body.PlayAnimation(EnemyBody.eAnimations.Dead);
            m_battle_unit_param_model.isEnemyEscape = true;
            NullCheckUtil.Execute_Action(OnEscapeEnemy);
        };
        m_enemyAI.onSadOut = () =>
        {
            m_enemy_body.PlayAnimation(EnemyBody.eAnimations.SadOut);
        };
    }

    /// <summary>
    /// Preloads the screen effect of every usable battle item, skipping items whose text, effect id
    /// or effect param has an id of 0 or less.
    /// </summary>
    private void LoadStartItemEffects()
    {
        var items = DB.GetCanUseBattleItems();
        foreach(var item in items)
        {
            var t = StaticTextLoader.GetItemText(item.itemId);
            if(t.id <= 0)
            {
                continue;
            }

            if(t.effect_id <= 0)
            {
                continue;
            }

            var param = StaticTextLoader.GetBattleEffParam(t.effect_id);
            if(param.id <= 0)
            {
                continue;
            }

            m_effectManager.AddEffect((StageEffectManager.eEffType)param.battle_eff_type, param.eff_name);
        }
    }

    /// <summary>
    /// Removes the pause entry from TimerScaler, disposes the battle UI, then unloads all stage
    /// effects.
    /// </summary>
    public IEnumerator Dispose()
    {
        TimerScaler.RemoveAt(m_pose_time_scale_key);
        yield return m_battleUI.Dispose();
        m_effectManager.UnLoadAll();
    }

    /// <summary>
    /// Looks up the current enemy's long_range_eff_id in the preloaded pool; returns null when that
    /// id was never loaded.
    /// </summary>
    private EnemyLongRangeEffectDataObject GetActiveEnemyLongRangeDataObject()
    {
        EnemyLongRangeEffectDataObject enemy_long_range_eff_data = null;
        var battle_enemy_data = m_battle_unit_param_model.GetBattleEnemyData();
        var enemy_text = StaticTextLoader.GetEnemyText(battle_enemy_data.EnemyParam.enemyId);
        m_longEffResources.Get(enemy_text.long_range_eff_id, out enemy_long_range_eff_data);
        return enemy_long_range_eff_data;
    }

    /// <summary>
    /// Plays the critical damage animation for critical hits and the normal one otherwise,
    /// including a null damage data.
    /// </summary>
    void EnemyBodyDamageAnim(DamageData _damageData)
    {
        var anim = EnemyBody.eAnimations.Damaged;
        if (_damageData != null && _damageData.isCritical)
            anim = EnemyBody.eAnimations.DamagedCritical;
        m_enemy_body.PlayAnimation(anim);
    }

    /// <summary>
    /// Attack circles from long-range effects are ignored while escaping; a destroyed object passes
    /// a null parent.
    /// </summary>
    void OnEnemyLongRangeCircle(GameObject _game_object, string _info)
    {
		if (m_escaping)
			return;
        m_attack_circle_model.StartAttackCircle(_info, _game_object ? _game_object.transform : null);
    }

    /// <summary>
    /// 敵の遠距離攻撃が当たった
    /// </summary>
    /// <param name="_game_object"></param>
    /// <param name="_info"></param>
    void OnEnemyLongRangeAttack(GameObject _game_object, string _info)
    {
        // Same escape rule as CB_ShouldNotCauseDamage: only the escape-answer attack gets through.
        if (m_escaping && !m_wait_enemy_escape_attack)
            return;

        if (!_game_object)
            return;
        if (m_battle_unit_param_model.isEnemyDead)
            return;

        // _info names a child of the effect object; when given, the Rigidbody2D is searched from
        // that child, otherwise from the object itself.
        var root = _game_object.transform;
        if (!string.IsNullOrEmpty(_info))
            root = root.Find(_info);
        var attack_rb =  TransformUtil.FindComponentChildrenWithSelf<Rigidbody2D>(root, true);
        var attack = new AttackData {AttackFormulaID=eAttackFormulaID.Normal, isEnemy=true, rigidbody2d = attack_rb};
        m_damage_manager.Damage(attack);
    }

    /// <summary>
    /// 遠距離攻撃
    /// </summary>
    /// <param name="_animation_key"></param>
    void CauseEnemyLongRangeAttack(EnemyBody.eAnimations _animation_key)
    {
        var current_obj = GetActiveEnemyLongRangeDataObject();
        if (m_enemy_eff_long_range_manager && current_obj)
        {
            // Among entries whose AnimationKey matches the enum name, sorting by a random number
            // picks one at random; nothing plays when none match.
            var eff_data = current_obj.Datas.Where(_item => _item.AnimationKey == _animation_key.ToString()).OrderBy(_item => UnityEngine.Random.Range(0, 10000)).FirstOrDefault();
            if (eff_data != null)
                m_enemy_eff_long_range_manager.Play(eff_data.EffectName, eff_data.StateName);
        }
    }

    /// <summary>
    /// 敵の遠距離攻撃をすべて停止(敵が死亡したときなど)
    /// </summary>
    void ForceStopLongRangeAttack()
    {
        m_enemy_eff_long_range_manager.StopAll();
    }

    /// <summary>
    /// True only when the current enemy's long-range data is loaded, readied in the manager, and
    /// the last requested background is ready.
    /// </summary>
    public bool IsReadiedBattle()
    {
        var enemy_eff = GetActiveEnemyLongRangeDataObject();
        if (enemy_eff == null)
            return false;
        if (!m_enemy_eff_long_range_manager.IsReadied(enemy_eff))
            return false;
        return IsReadyBackground();
    }

    /// <summary>
    /// 戦闘前の準備
    /// List > 実行してから数フレームで戦闘を開始できる
    ///      > 必要なロードは別に済ませてある状態
    /// </summary>
    public void ReadyBattle()
    {
        // Shows the battle UI and enemy and resets the scout view, then clears everything left
        // from a previous round: AI cooldown and state, effects, buffs, skills, escape flags,
        // combo, long-range attacks and attack circles.
        if (m_battleUI)
        {
            m_battleUI.gameObject.SetActive(true);
            m_battleUI.UpdatePlayerLevel();
        }

        if (m_enemy_body)
        {
            m_enemy_body.gameObject.SetActive(true);
        }

        if (m_battleScoutUI)
        {
            m_battleScoutUI.ResetView();
        }

        m_is_current = true;
        // Unpaused explicitly so a previous round cannot leave the time scale at 0.
        SetPauseBattle(false);
        m_enemyAI.ResetCoolTime();
        HideResultView();
        m_enemyAI.StopAI();
        m_effectManager.EndEffectAll();
        m_buffModel.CloseAllBuff();
        m_skill_adaption_model.ClearAttack();
        m_battleUI.DisableBattleUI();
        m_escaping = false;
        m_wait_enemy_escape_attack = false;
        ResetCombo();
        ForceStopLongRangeAttack();
        m_battleUI.CloseAttackCircle_All();
        // Starts the Close state at its last frame, so the ball is shown already closed.
        mirror_ball_animator.Play("Close", 0, 1);
    }

    /// <summary>
    /// 戦闘前の開始位置まで移動させる
    /// </summary>
    public void AfterReadyBattle()
    {
        //start_時のedge判定が消せないので、RequestComingを分けて対応
        m_enemyAI.RequestComing();
    }

    /// <summary>
    /// 敵が一通り作成ができておりすぐに戦闘を開始できる
    /// 戦闘を開始したらすべての処理を戦闘開始状態に戻す
    /// </summary>
    public void StartBattle()
    {
        // The battle does not start here; WaitStartUpdate starts it after the enemy's ComeBack
        // animation.
        m_battle_startWait = true;
        mirror_ball_animator.Play("Open", 0, 0);
        
        var serif_id = m_battle_unit_param_model.GetBattleEnemyData().EnemyParam.enemyId;
        var played_serif_type = SerifVoice.VoiceType.unit_voice;
        var played_serif_id = serif_id;
        // OnVoice is invoked directly, so it must be assigned before StartBattle; the serif then
        // shows the id and type it reports as played.
        OnVoice(serif_id, out played_serif_id, out played_serif_type);
		m_battleUI.ShowSerif(m_enemy_body.getRigidbody2D.transform.position + new Vector3(1.6f, 1.3f, 0f), null, played_serif_id, played_serif_type);
    }

    /// <summary>
    /// 敵の固有ボイスを再生する
    /// </summary>
    /// <param name="voice_index"></param>
    public void PlayOtherVoice(int voice_index)
    {
        // Plays the enemy's indexed extra voice and shows its serif at the same offset from the
        // enemy body as StartBattle.
        OnOtherVoice(m_battle_unit_param_model.GetBattleEnemyData().EnemyParam.enemyId, voice_index);
        m_battleUI.ShowOtherSerif(m_enemy_body.getRigidbody2D.transform.position + new Vector3(1.6f, 1.3f, 0), m_battle_unit_param_model.GetBattleEnemyData().EnemyParam.enemyId, voice_index);
    }

    /// <summary>
    /// 必要な処理が終わり次第Start処理を実行する
    /// </summary>
    private void WaitStartUpdate()
    {
        // Runs every frame from Update; it acts once per StartBattle call.
        if (!m_battle_startWait)
            return;

        if (m_enemy_body && m_enemy_body.IsPlayingAnimation(EnemyBody.eAnimations.ComeBack))
            return;

        if(m_battleUI)
        {
            m_battleUI.EnableBattleUI();
        }
        if(m_enemyAI != null)
        {
            m_enemyAI.StartAI();
            m_enemyAI.ChangeState();
        }
        m_battle_startWait = false;
        m_battle_started = true;

        // A death that happened before the battle was marked as started is replayed here so the
        // clear or lose flow still runs.
        if(m_battle_unit_param_model.isEnemyDead)
        {
            OnEnemyDead();
        }else if(m_battle_unit_param_model.isPartyDead)
        {
            OnPartyDead();
        }
    }

    /// <summary>
    /// スカウト選択処理の準備
    /// List > 実行してから数フレームで戦闘を開始できる
    ///      > 必要なロードは別に済ませてある状態
    /// </summary>
    public void ReadyScoutSelect()
    {
        // Unlike ReadyBattle this hides the battle UI, marks the battle as not current and sends
        // the enemy back with RequestComeBack.
        if (m_battleUI)
        {
            m_battleUI.gameObject.SetActive(false);
        }

        if (m_enemy_body)
        {
            m_enemy_body.gameObject.SetActive(true);
        }

        if (m_battleScoutUI)
        {
            m_battleScoutUI.ResetView();
        }

        m_is_current = false;
        m_effectManager.EndEffectAll();
        m_buffModel.CloseAllBuff();
        m_skill_adaption_model.ClearAttack();
        HideResultView();
        m_enemyAI.StopAI();
        m_enemyAI.RequestComeBack();
        m_escaping = false;
        m_wait_enemy_escape_attack = false;
        ResetCombo();
        ForceStopLongRangeAttack();
        m_battleUI.CloseAttackCircle_All();
    }

    /// <summary>
    /// Prepares the enemy's answer to an escape: the AI idles, then RequestEscapeAttack runs with
    /// EscapeFailReturned as its callback, while m_wait_enemy_escape_attack lets that attack deal
    /// damage.
    /// </summary>
    public void ReadyEscape()
    {
        m_is_current = true;
        m_enemyAI.StopAI();
        m_enemyAI.RequestIdle();
        ResetCombo();
        m_effectManager.EndEffectAll();
        m_buffModel.CloseAllBuff();
        m_skill_adaption_model.ClearAttack();
        m_wait_enemy_escape_attack = true;
        m_enemyAI.RequestEscapeAttack(EscapeFailReturned);
        ForceStopLongRangeAttack();
        m_battleUI.CloseAttackCircle_All();
        mirror_ball_animator.Play("MirrorBall", 0, 0);
    }


    public void StartEscapeBack()
    {
    }

    /// <summary>
    /// スカウト選択表示を有効にする
    /// </summary>
    public void StartScoutSelect()
    {
        m_battleScoutUI.OpenScoutChance();
    }

    /// <summary>
    /// 戦闘結果UIの非表示化
    /// </summary>
    public void HideResultView()
    {
        m_battleUI.HideResultView();
        m_battleScoutUI.ResetView();
    }

    /// <summary>
    /// UIの非表示化
    /// </summary>
    public void HideUI()
    {
        if (m_battleUI)
        {
            m_battleUI.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 敵を消す
    /// </summary>
    public void HideEnemy()
    {
        if (m_enemy_body)
        {
            m_enemy_body.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// JobUnitDataをセットし戦闘用のデータをセットしUIにもパラメータをセットする
    /// </summary>
    /// <param name="_job_data"></param>
    public void SetParty(GameData.JobUnitData _job_data, GameData.UnitData[] _companion_datas, bool _isInit)
    {
        // Party stats are built with the current buff results, so any active party buff is applied
        // to the new party.
        m_battle_unit_param_model.SetPartyUnits(_job_data, _companion_datas, m_buffModel.ResultBuffChangeParam, _isInit);
        var job_type = m_battle_unit_param_model.GetBattlePartyData().jobType;
        ChangePlayerAttackImageByJobType(job_type);

        m_player_attack_model.ChangeParty();

        if(m_battleUI)
        {
            m_battleUI.SetParty(m_battle_unit_param_model.GetBattlePartyData());
        }
        // Forces every skill point event so the UI shows the new party's points.
        m_battle_unit_param_model.ForceCallEvent_AllSkillPointChanged();
        ResetCombo();
        m_shield_model.SetMaxPower(job_type);

        // Registers the screen effects of the companions' active skills; ids with no matching
        // effect param are skipped.
        var eff_ids = m_battle_unit_param_model.GetBattlePartyData().companionActiveStaticSkillDatas
            .Where(_item => _item != null)
            .Where(_item => _item.effectId > 0)
            .Select(_item => _item.effectId).ToArray();

        foreach(var id in eff_ids)
        {
            var param = StaticTextLoader.GetBattleEffParam(id);
            if(param.id != id)
            {
                continue;
            }

            m_effectManager.AddEffect((StageEffectManager.eEffType)param.battle_eff_type, param.eff_name);
        }

        // The previous party's skill voices are unloaded before the new set is readied.
        m_attack_skill_voice.UnloadAll();
        var party_data = m_battle_unit_param_model.GetBattlePartyData();
        var companion_datas = party_data.companionDatas;
        var active_skills = party_data.companionActiveStaticSkillDatas;
        var start_voice_paths = new List<string>();

        foreach (var unit in companion_datas)
        {
            if (unit == null)
                continue;
            var skill_data = active_skills.Where(item => item != null && item.id == unit.skillId).FirstOrDefault();
            if (skill_data != null)
            {
                // The suffix is added for units StaticTextLoader.IsGyude reports true, and
                // duplicates are checked with the suffix included.
                var addValue = string.Empty;
                if (StaticTextLoader.IsGyude(unit.unitId))
                    addValue = "_gyude";
                if (!skill_data.startVoicePath.IsNullOrEmptyOrWhiteSpace() && !StaticTextLoader.IsItemVoice(skill_data.startVoicePath))
                {
                    if (!start_voice_paths.Contains(skill_data.startVoicePath + addValue))
                        start_voice_paths.Add(skill_data.startVoicePath + addValue);
                }
                if (!skill_data.startVoicePath2.IsNullOrEmptyOrWhiteSpace() && !StaticTextLoader.IsItemVoice(skill_data.startVoicePath2))
                {
                    if (!start_voice_paths.Contains(skill_data.startVoicePath2 + addValue))
                        start_voice_paths.Add(skill_data.startVoicePath2 + addValue);
                }
            }
        }
        m_attack_skill_voice.StartReadySkillVoices(start_voice_paths);
    }

    public void SetBackground(int _id)
    {
        if (m_background)
        {
            m_background.Async_ChangeBackGround(_id);
        }
    }

    public bool IsReadyBackground()
    {
        if (!m_background)
            return true;
        return m_background.IsReadiedLastRequestBackground();
    }
    /// <summary>
    /// UserData.StageEnemy_バックグラウンドを変える
    /// </summary>
    /// <param name="_enemyData"></param>
    public void SetEnemyWithBackground(UserData.StageEnemy _enemyData)
    {
        // Sets enemy stats with the enemy buff results, then the drop table, names, body,
        // background, gold display and sound set; a null enemy changes nothing.
        if (_enemyData == null)
        {
            return;
        }
        m_battle_unit_param_model.SetEnemy(_enemyData, m_buffModel.ResultEnemyBuffChangeParam);
        var battle_enemy_data = m_battle_unit_param_model.GetBattleEnemyData();
        var enemyData = battle_enemy_data.EnemyParam;
        var enemyText = StaticTextLoader.GetEnemyText(_enemyData.enemyId);
        var imageId = enemyText.image_id;
        var animId = enemyText.anim_id;
        // A drop_table_id of 0 or less clears the drop table, so this enemy drops nothing.
        if (enemyText.drop_table_id <= 0)
        {
            m_battle_item_drop_model.SetDropDatas(null);
        }
        else
        {
            var dropTable = StaticTextLoader.GetBattleDropTableData(enemyText.drop_table_id);
            m_battle_item_drop_model.SetDropDatas(dropTable);
        }

        m_battleUI.SetEnemyName(enemyText.name);
        m_battleScoutUI.SetEnemyName(enemyText.name);
        m_enemy_body.ChangeBody(imageId, enemyData.unitId, animId);
        if (enemyText.background_id > 0 && m_background)
        {
            m_background.Async_ChangeBackGround(enemyText.background_id);
        }
        m_battleUI.SetGp(_enemyData.dropGp);

        // When StaticTextLoader.GetSameSoundBossInfo returns a nonzero id, the animation sounds
        // are set up for that id instead of this enemy's.
        var enemy_id_for_sound_id = _enemyData.enemyId;
        var boss_info = StaticTextLoader.GetSameSoundBossInfo(enemy_id_for_sound_id);
        if (boss_info != 0)
            enemy_id_for_sound_id = boss_info;
        soundPlayer.InitCommonAnimSeInfo(enemy_id_for_sound_id);
    }
     
    /// <summary>
    /// Loads the long-range effect data for each id and readies it in the effect manager when
    /// loaded; the id is the pool key later used by GetActiveEnemyLongRangeDataObject.
    /// </summary>
    public void StartPreLoadLongRangeEffectData(IEnumerable<int> _effIds)
    {
        foreach(var _id in _effIds)
        {
            m_longEffResources.Load_Add(_id
                , "Prefabs/EnemyLongRangeEff"
                , "EnemyLongRangeEffectData_" + GameDataWarehouse.GetDataBreadID(_id));
            m_longEffResources.GetAsync(_id, (_asset) =>
            {
                if(m_enemy_eff_long_range_manager)
                {
                    m_enemy_eff_long_range_manager.ReadyEffect(_asset, null);
                }
            });
        }
    }

    public GameData.EnemyData GetEnemyParam()
    {
        var battle_enemy_data = m_battle_unit_param_model.GetBattleEnemyData();
        if (battle_enemy_data == null)
            return null;
        return battle_enemy_data.EnemyParam;
    }

    public float GetMaxPartyHp()
    {
        var party_data = m_battle_unit_param_model.GetBattlePartyData();
        float maxhp = party_data == null ? 0 : party_data.maxHP;
        return maxhp;
    }

    public float GetOverMaxShield()
    {
        return m_shield_model.GetOverMaxShieldPower();
    }

    public float GetShield()
    {
        return m_shield_model.GetShieldPower();
    }

    public float GetPartyHp()
    {
        var party_data = m_battle_unit_param_model.GetBattlePartyData();
        float maxhp = party_data == null ? 0 : party_data.maxHP;
        return m_battle_unit_param_model.partyHp;
    }


    /// <summary>
    /// Returns 0 when max HP is 0 or missing, avoiding a division by zero.
    /// </summary>
    public float GetPartyHpNormalized()
    {
        var party_data = m_battle_unit_param_model.GetBattlePartyData();
        float maxhp = party_data == null ? 0 : party_data.maxHP;
        return Math.Abs(maxhp) < 1e-05f ? 0 : m_battle_unit_param_model.partyHp / maxhp;
    }

    /// <summary>
    /// Rounds to whole HP: max 250 at 0.333 gives 83.25, stored as 83.
    /// </summary>
    public void SetPartyHpNormalized(float _normalizedHp)
    {
        var party_data = m_battle_unit_param_model.GetBattlePartyData();
        float maxhp = party_data == null ? 0 : party_data.maxHP;
        m_battle_unit_param_model.SetHP_Party( Mathf.RoundToInt(maxhp * _normalizedHp));
    }

    public float GetEnemyHpNormalized()
    {
        var battle_enemy_data = m_battle_unit_param_model.GetBattleEnemyData();
        float maxhp = battle_enemy_data == null ? 0 : battle_enemy_data.maxHP;
        return Math.Abs(maxhp) < 1e-05f ? 0 : m_battle_unit_param_model.enemyHP / maxhp;
    }

    public void SetEnemyHpNormalized(float _normalizedPower)
    {
        var battle_enemy_data = m_battle_unit_param_model.GetBattleEnemyData();
        float maxhp = battle_enemy_data == null ? 0 : battle_enemy_data.maxHP;
        m_battle_unit_param_model.SetHP_Enemy(Mathf.RoundToInt(maxhp * _normalizedPower));
    }

    /// <summary>
    /// Returns 0 when the maximum shield is 0.
    /// </summary>
    public float GetShieldPowerNormalized()
    {
        float max_power = m_shield_model.GetMaxShieldPower();
        return Math.Abs(max_power) < 1e-05f ? 0 : m_shield_model.GetShieldPower() / max_power;
    }

    /// <summary>
    /// Rounded to one decimal: max 30 at 0.55 gives 16.5.
    /// </summary>
    public void SetShieldPowerNormalized(float _normalizedPower)
    {
        float max_power = m_shield_model.GetMaxShieldPower();
        m_shield_model.SetPower((float)Math.Round(max_power * _normalizedPower, 1), true);
    }

    /// <summary>
    /// Empty slots appear as 0; the Select is lazy and reads companionDatas when enumerated.
    /// </summary>
    public IEnumerable<int> GetDeckUnitIds()
    {
        if (m_battle_unit_param_model == null || m_battle_unit_param_model.GetBattlePartyData() == null || m_battle_unit_param_model.GetBattlePartyData().companionDatas == null)
            return new int[] { } ;
        return m_battle_unit_param_model.GetBattlePartyData().companionDatas.Select((_item) =>
        {
            return _item == null ? 0 : _item.unitId;
        });
    }

    public IEnumerable<int[]> GetDeckUnitSkillPoints()
    {
        if(m_battle_unit_param_model == null || m_battle_unit_param_model.GetBattlePartyData() == null )
            return new int[][] { };
        return m_battle_unit_param_model.CompanionSkillPoints;
    }

    /// <summary>
    /// Restores saved skill points slot by slot, applying an entry only when its unit_id matches
    /// the unit now in that slot; on any mismatch or missing data the slot goes through
    /// UseSkillPoint instead.
    /// </summary>
    public void SetSkillPoints(UserData.UnitSkillPoints[] _unitSkillPoints)
    {
        var party_data = m_battle_unit_param_model.GetBattlePartyData();
        if (party_data == null)
            return;
        var companion_count = m_battle_unit_param_model.CompanionSkillPoints == null ? 0 : m_battle_unit_param_model.CompanionSkillPoints.Count(); 

        if (companion_count <= 0)
            return;

        for (var i = 0; i < companion_count; ++i)
        {
            var unit = NullCheckUtil.GetDataFromList(party_data.companionDatas, i);
            var unitPoints = NullCheckUtil.GetDataFromList(_unitSkillPoints, i);
            if(unit == null
                || unitPoints == null
                || unit.unitId != unitPoints.unit_id
                || unitPoints.points == null)
            {
                m_battle_unit_param_model.UseSkillPoint(i);
                continue;
            }

            m_battle_unit_param_model.SetSkillPoint(unitPoints.points, i);
        }
    }


    /// <summary>
    /// パーティのHPを最大HPにする
    /// </summary>
    public void ResetPartyHp()
    {
        m_battle_unit_param_model.ResetPartyHP();
    }

    /// <summary>
    /// 敵のHPを最大HPにする
    /// </summary>
    public void ResetEnemyHp()
    {
        m_battle_unit_param_model.ResetEnemyHP();
    }

    public void ResetEnemyAi()
    {
        m_enemyAI.ResetCoolTime();
    }

    public void ResetShield()
    {
        m_shield_model.ResetPower();
    }

    private void Start()
    {

    }

    /// <summary>
    /// While waiting for the escape-answer attack, the end of Idle does not advance the AI, so the
    /// pending escape attack is not replaced.
    /// </summary>
    void OnEndEnemyMainAnimation(EnemyBody.eAnimations _anim_key)
    {
        if (m_wait_enemy_escape_attack && _anim_key == EnemyBody.eAnimations.Idle)
            return;
        m_enemyAI.ChangeState();
    }

    /// <summary>
    /// Order matters: the AI updates before the start check, the shield before its position, and
    /// pausing is evaluated last for the next frame.
    /// </summary>
    void Update()
    {
        if (m_enemyAI != null)
        {
            m_enemyAI.Update();
        }
        WaitStartUpdate();
        m_shield_model.Update();
        Update_PlayerAttackModel();
        Update_ShieldPos();
        m_attack_circle_model.Update(m_enemy_body.GetAnimator());
        m_skill_adaption_model.Update();
        m_buffModel.Update();
        // Paused only when this battle is current and a popup is open.
        SetPauseBattle(m_is_current && PopupManager.Instance.GetCurrent() != null);
    }

    void Update_ShieldPos()
    {
        if (!m_shieldEventReceiver)
            return;
        if (m_ui_camera == null)
            return;
        // Converts the shield's UI screen position to world space at depth 13 with the UI camera
        // so the 2D trigger sits under the on-screen shield.
        var shield_pos = m_battleUI.GetScreenPosition_Shield();
        var worldPos = m_ui_camera.ScreenToWorldPoint(new Vector3(shield_pos.x, shield_pos.y, 13));
        m_shieldEventReceiver.transform.position = worldPos;

        foreach(var shield_eff in m_shield_eff_pool)
        {
            //未使用時以外はタップしたときの位置に飛ばない
            //使用するのは最初だけなので問題ないはず…
            if(!shield_eff.isEnable)
                shield_eff.transform.position = worldPos;
        }
    }

    void Update_PlayerAttackModel()
    {
        m_player_attack_model.Update();
    }

    void OnStartAnyBuff(BattleBuffModel.BattleBuffData _buffData)
    {
        // Enemy scale is (10000 + percent) / 10000: a percent of -2000 gives 0.8.
        m_enemy_body.mainAnimationScale = (10000 + m_buffModel.ResultEnemyBuffChangeParam.changeTimeScalePercent) / 10000f;
        // The player side passes percent / 10000 as a Buff offset: 1500 gives 0.15.
        m_player_attack_model.SetDeltaTimerScale(PlayerAttackModel.eDeltaScaleType.Buff, m_buffModel.ResultBuffChangeParam.changeTimeScalePercent / 10000f);
    }

    void OnEndAnyBuff(BattleBuffModel.BattleBuffData _buffData)
    {
        m_enemy_body.mainAnimationScale = (10000 + m_buffModel.ResultEnemyBuffChangeParam.changeTimeScalePercent) / 10000f;
        m_player_attack_model.SetDeltaTimerScale(PlayerAttackModel.eDeltaScaleType.Buff, m_buffModel.ResultBuffChangeParam.changeTimeScalePercent / 10000f);
    }
    
    /// <summary>
    /// プレイヤーの攻撃実行時に呼ぶ
    /// </summary>
    /// <param name="_not_use_cooltime">クールタイム処理を使わないか</param>
    /// <param name="is_count_combo_down"></param>
    private void ExecPlayerAttack(bool _not_use_cooltime, bool is_count_combo_down = true, bool _isJustGuardCounter = false)
    {
        // Ignored before the battle starts, after either side is dead, and when the cooldown
        // refuses the attack; callers that pass true skip only the cooldown.
        if (!m_battle_started)
            return;
        if (m_battle_unit_param_model.isEnemyDead)
            return;
        if (m_battle_unit_param_model.isPartyDead)
            return;
        if (!_not_use_cooltime && !m_player_attack_model.RequestAttack())
            return;

        var isJustGuardCounter = _isJustGuardCounter;

        // The tap position is cast from the MainCamera child up to 130 units; without a hit the
        // end point is 130 units along the ray, and a collider whose name starts with "Sky" marks
        // a sky touch.
        var input = Input.mousePosition;
        var _camera = base.transform.Find("MainCamera").GetComponent<Camera>();
        var ray = _camera.ScreenPointToRay(input);
        var end_pos = ray.GetPoint(130);
        bool isSkyTouch = false;
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 130))
        {
            end_pos = hit.point;
            isSkyTouch = hit.collider.name.StartsWith("Sky"); ;
            Debug.Log("Ray hit " + hit.transform.gameObject.name);
        }

        // Each attack is a fresh clone of the inactive template view, parented beside it.
        var instance = GameObject.Instantiate(m_player_attack_view, m_player_attack_view.transform.position, Quaternion.Euler(0, 0, 0), m_player_attack_view.transform.parent);
        instance.onHitAttack += _pos =>
        {
            // A hit raises the combo, queues the hit position for CauseEnemyDamageEff, and fires a
            // bullet using the magic formula for the Magic job and the normal formula otherwise.
            m_combo_model.UpdateCombo(true);
            m_hit_player_attack_pos.Add(_pos);
            if (m_battle_unit_param_model.GetBattlePartyData().jobType == GameClass.eJobType.Magic)
            {
                var attack = new AttackData {AttackFormulaID=eAttackFormulaID.Magic, isEnemy=false, isPlayerJustCountAttack = isJustGuardCounter};
                m_bulletManager.CauseBullet<BulletView_NoTime>("BulletView_NoTime", attack);
            }else
            {
                var attack = new AttackData {AttackFormulaID=eAttackFormulaID.Normal, isEnemy=false, isPlayerJustCountAttack = isJustGuardCounter};
                m_bulletManager.CauseBullet<BulletView_NoTime>("BulletView_NoTime", attack);
            }
        };
        instance.onEndNotHitAttack += () =>
        {
            // A miss lowers the combo only when is_count_combo_down is true; just-guard counters
            // pass false.
            if (is_count_combo_down) m_combo_model.UpdateCombo(false);
        };
        instance.SetStartPosition(m_player_attack_view.transform.position);
        instance.SetEndPosition(end_pos, isSkyTouch);
        instance.SetMoveSec(0.5f);
        instance.gameObject.SetActive(true);
        instance.StartAttack();
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_TAP);
    }

    /// <summary>
    /// プレイヤーのタップ エフェクトのイメージを変更する
    /// </summary>
    /// <param name="_type"></param>
    private void ChangePlayerAttackImageByJobType(GameClass.eJobType _type)
    {
        if (!m_player_attack_view)
            return;
        // The search includes inactive children, since the template itself stays inactive.
        var view = m_player_attack_view.GetComponentInChildren<PlayerAttackView>(true);
        view.ChangeBodyByJobType(_type);
        view.SetViewerPosition(m_ui_camera.transform.position); // ユニットのタップエフェクトの向きがおかしくなるのでカメラのポジションを入れておく
    }

    /// <summary>
    /// Takes hit positions oldest first; every enemy damage event uses one, including companion
    /// skill damage, and Vector3.zero is used when the queue is empty.
    /// </summary>
    private void CauseEnemyDamageEff(DamageData _data)
    {
        if (m_partyAttackDamageEffManager == null)
            return;
        Vector3 hit_position = Vector3.zero;
        if (m_hit_player_attack_pos.Count > 0)
        {
            hit_position = m_hit_player_attack_pos[0];
            m_hit_player_attack_pos.RemoveAt(0);
        }
        m_partyAttackDamageEffManager.CauseEff(_data, hit_position);
    }

    /// <summary>
    /// No drop rolls after either side dies; a key below 0 means nothing dropped.
    /// </summary>
    private void RequestDrop()
    {
        if (m_battle_unit_param_model.isPartyDead)
            return;

        if (m_battle_unit_param_model.isEnemyDead)
            return;

        var itemKey = m_battle_item_drop_model.RequestDrop(m_battle_unit_param_model.GetBattlePartyData());
        if (itemKey < 0)
        {
            return;
        }

        var drop = m_battle_item_drop_model.GetDrop(itemKey);
        if (drop.item_type == eBattleItemType.SkillOrb)
        {
            //持っている数が最大のスキルを選びたいので取得しておく
            m_battle_item_drop_model.SetDropOrbTarget(itemKey, m_battle_unit_param_model.GetNotEnoughSkillPointKeys_Random(drop.orb_type));
        }

    }

    /// <summary>
    /// Places the drop view the enemy's height above the body, in the body's parent space converted
    /// to world space.
    /// </summary>
    private void CauseDropView(int _key)
    {
        if (!m_battleUI)
            return;
        var drop = m_battle_item_drop_model.GetDrop(_key);
        //敵オブジェクトの横に出す
        var localPos = m_enemy_body.getRigidbody2D.transform.localPosition;
        localPos.y += m_enemy_body.GetSize().y;
        var worldPos = m_enemy_body.getRigidbody2D.transform.parent.TransformPoint(localPos);
        m_battleUI.CauseDropView(_key, drop, worldPos, m_ui_camera.transform.position);
    }

    /// <summary>
    /// アイテムドロップの移動終点を取得
    /// </summary>
    private Vector3? GetDropEndPoint(int _key)
    {
        var drop = m_battle_item_drop_model.GetDrop(_key);
        switch (drop.item_type)
        {
            case eBattleItemType.Shield:
                return m_battleUI.GetShieldIconWorldPosition();
            case eBattleItemType.SkillOrb:
                var dropOrbTarget = m_battle_item_drop_model.GetDropOrbTarget(_key);
                if (dropOrbTarget < 0)
                    return null;

                var unitSkillPoints = m_battle_unit_param_model.GetSkillPoints(dropOrbTarget);
                var unitDataSkill = NullCheckUtil.GetDataFromList(m_battle_unit_param_model.GetBattlePartyData().companionActiveStaticSkillDatas, dropOrbTarget);
                if (!UnitSkillUtil.IsValid_Simple(unitDataSkill))
                    return m_battleUI.GetCompanionIconWorldPosition(dropOrbTarget);

                var nowPoint = NullCheckUtil.GetDataFromList(unitSkillPoints, (int)drop.orb_type);
                var currentDropPointLogic = m_battle_item_drop_model.GetDropOrbCountTargetCompanion(dropOrbTarget, drop.orb_type, _key);
                var pointNum = nowPoint + currentDropPointLogic + 1;
                var needPoint = NullCheckUtil.GetDataFromList(unitDataSkill.skillCost, (int)drop.orb_type);
                if (needPoint < pointNum)
                {
                    return m_battleUI.GetCompanionIconWorldPosition(dropOrbTarget);
                }

                Vector3 skillPoint = Vector3.zero;
                if (m_battleUI.GetCompanionSkillPointIconWorldPosition(dropOrbTarget, pointNum, out skillPoint))
                    return skillPoint;

                break;
        }
        return null;
    }

    /// <summary>
    /// ドロップが目的地まで到着した
    /// </summary>
    /// <param name="_key"></param>
    private void OnEndDropView(int _key, bool _is_not_loss)
    {
        // The effect applies only when the view reports the drop arrived; the drop is removed from
        // the model either way.
        if (_is_not_loss)
        {
            var drop = m_battle_item_drop_model.GetDrop(_key);
            switch (drop.item_type)
            {
                case eBattleItemType.Shield:
                    m_shield_model.AddPower(drop.value);
                    break;
                case eBattleItemType.SkillOrb:
                    // One array entry per skill cost key, so orb_type must be below 4.
                    var setValue = new int[4];
                    setValue[(int)drop.orb_type] = drop.value;
                    var dropOrbTarget = m_battle_item_drop_model.GetDropOrbTarget(_key);
                    if (dropOrbTarget < 0)
                        break;
                    var before_unit_skill_points = new List<int>();
                    before_unit_skill_points.AddRange(m_battle_unit_param_model.GetSkillPoints(dropOrbTarget));
                    m_battle_unit_param_model.AddSKillPoint(setValue, dropOrbTarget);
                    var unit_skill_points = new List<int>();
                    unit_skill_points.AddRange(m_battle_unit_param_model.GetSkillPoints(dropOrbTarget));
                    // The slot-in sound plays once if any point rose, and not when every point was
                    // already at its cap.
                    for (int i = 0; i < before_unit_skill_points.Count(); ++i)
                    {
                        if (before_unit_skill_points[i] < unit_skill_points[i])
                        {
                            SoundManager.PlaySe(SoundManager.SE_IDS.SE_BATTLE_SLOT_IN);
                            break;
                        }
                    }
                    break;
            }
        }
        m_battle_item_drop_model.RemoveDrop(_key);
    }

    /// <summary>
    /// Notifies the outside, fades the BGM over 0.5 seconds and closes the mirror ball, then runs
    /// the clear sequence as a coroutine.
    /// </summary>
    private void OnEnemyDead()
    {
        NullCheckUtil.Execute_Action(OnEnemyKilled);
        SoundManager.StopBgm(0.5f);
        mirror_ball_animator.Play("Close", 0, 0);
        StartCoroutine(EnemyDead());
    }

    private IEnumerator EnemyDead()
    {
        ForceStopLongRangeAttack();
        m_battleUI.CloseAttackCircle_All();
        // Waits 2.2 seconds before the result BGM and clear view.
        yield return new WaitForSeconds(2.2f);
        OnClear();
    }

    private void OnClear()
    {
        SoundManager.PlayBgmWithIntro(SoundManager.BGM_IDS.RESULT);
        m_battleUI.OnClear();
    }

    /// <summary>
    /// Stops enemy attacks and the AI before the lose view, so no further hits land during it.
    /// </summary>
    private void OnPartyDead()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_BATTLE_FATAL_STRIKE);
        ForceStopLongRangeAttack();
        m_battleUI.CloseAttackCircle_All();
        m_enemyAI.StopAI();
        OnLose();
    }

    private void OnLose()
    {
        m_battleUI.OnLose();
    }

    private void OnEndGameClearView()
    {
        m_battle_started = false;
        NullCheckUtil.Execute_Action(OnFinish, true);
    }

    /// <summary>
    /// 復活の終了演出終了時の
    /// </summary>
    public void ContinueRevival()
    {
        m_battleUI.ContinueRevivalLose(m_revivalSelect);
    }

    /// <summary>
    /// A adds half of max HP rounded up (max 255 adds 128), B sets HP to max, C sets HP to max and
    /// fills every skill point; any other value returns without RequestRevival, which must be
    /// assigned for the three plans.
    /// </summary>
    private void OnSelectRevival(GameClass.eRevivalPlan _select)
    {
        m_revivalSelect = _select;
        switch(_select)
        {
            case GameClass.eRevivalPlan.A:
                m_battle_unit_param_model.AddHp_Party(Mathf.CeilToInt(m_battle_unit_param_model.GetBattlePartyData().maxHP * 0.5f));
                break;
            case GameClass.eRevivalPlan.B:
                m_battle_unit_param_model.SetHP_Party(Mathf.CeilToInt(m_battle_unit_param_model.GetBattlePartyData().maxHP));
                break;
            case GameClass.eRevivalPlan.C:
                m_battle_unit_param_model.SetHP_Party(Mathf.CeilToInt(m_battle_unit_param_model.GetBattlePartyData().maxHP));
                m_battle_unit_param_model.ToMaxSkillPoint_All();
                break;
            default:
                return;
        }

        RequestRevival(_select);
    }

    /// <summary>
    /// A revival plan resumes the AI; any other value ends the battle as a loss.
    /// </summary>
    private void OnEndGameLoseView(GameClass.eRevivalPlan _select)
    {
        switch(_select)
        {
            case GameClass.eRevivalPlan.A:
            case GameClass.eRevivalPlan.B:
            case GameClass.eRevivalPlan.C:
                m_enemyAI.StartAI();
                break;
            default:
                m_battle_started = false;
                NullCheckUtil.Execute_Action(OnFinish, false);
                break;
        }
    }

    private void SelectScout(bool _try_scout)
    {
        // Only a declined scout plays the SadOut animation here.
        if (_try_scout)
            return;
        if (m_enemy_body)
            m_enemy_body.PlayAnimation(EnemyBody.eAnimations.SadOut);
    }
    private void SelectScoutWithView(bool _try_scout)
    {
        NullCheckUtil.Execute_Action(OnSelectScout, _try_scout);
    }

    /// <summary>
    /// Detaches several handlers this object added to the bullet manager, the parameter model and
    /// the damage manager.
    /// </summary>
    private void OnDestroy()
    {
        m_bulletManager.onBulletCauseDamage -= m_damage_manager.Damage;

        m_battle_unit_param_model.OnEnemyDead -= OnEnemyDead;

        if (m_battleUI != null)
        {
            m_battle_unit_param_model.OnEnemyHPChange -= m_battleUI.OnChangeEnemyHP;
            m_battle_unit_param_model.OnPartyHPChange -= m_battleUI.OnChangePartyHP;
        }

        m_damage_manager.OnEnemyDamaged -= CauseEnemyDamageEff;
        m_damage_manager.OnEnemyDamaged -= m_battle_unit_param_model.Damage;
        m_damage_manager.OnPartyDamaged -= m_battle_unit_param_model.Damage;

    }

    private void SetPauseBattle(bool _is_pause)
    {
        // Scale 0 pauses and 1 resumes anything timed through this object's TimerScaler entry.
        TimerScaler.Change(_is_pause ? 0f : 1f, m_pose_time_scale_key);
    }

    /// <summary>
    /// シールドでガードしたエフェクトの再生
    /// </summary>
    private void ShieldBlockEff(DamageData _data)
    {
        if (_data.isBlocked && m_shield_model.GetShieldPower() > 0)
        {
            OpenShieldBlockEff();
        }
    }

    /// <summary>
    /// DamageManagerがブロックしたか聞くときに呼ばれる(エフェクトの再生も行う)
    /// </summary>
    /// <param name="_other"></param>
    /// <returns></returns>
    private bool IsShieldBlock(Collider2D _other)
    {
        // Never blocks while escaping; otherwise the shield model decides, and a just guard
        // triggers the counterattack before the result is returned.
        if (m_escaping)
            return false;
        bool is_just = false;
        bool is_block = m_shield_model.IsShieldBlock(_other, out is_just);
        OnGuard(is_just);
        return is_block;
    }

    private void OnGuard(bool _is_just)
    {
        if (_is_just)
        {
            NullCheckUtil.Execute_Action(m_on_just_guard);
        }
    }

    private void OpenShieldBlockEff()
    {
        var shield_eff = GetFreeEffShield();
        // The effect is placed at the current shield position before it plays, since idle effects
        // follow the shield only in Update.
        Update_ShieldPos();
        shield_eff.OpenBlock();
    }

    private void OpenShieldBreakEff()
    {
        var shield_eff = GetFreeEffShield();
        Update_ShieldPos();
        shield_eff.OpenBreak();
    }

    /// <summary>
    /// 使用できる盾エフェクトを取得
    /// </summary>
    private ShieldEffView GetFreeEffShield()
    {
        // Reuses the first idle pooled effect, or clones a new one from the template when all are
        // busy.
        var shield = m_shield_eff_pool.Find(_shield => !_shield.isEnable);
        if (shield == null)
        {
            shield = CreateEffShield();
        }
        return shield;
    }

    private ShieldEffView CreateEffShield()
    {
        var _shield = GameObject.Instantiate(m_original_shield_eff_view, m_shield_eff_parent);
        m_shield_eff_pool.Add(_shield);
        _shield.gameObject.SetActive(false);
        return _shield;
    }

    private void ChangeDefenceJobAttackSpeed(float _shield_power)
    {
        // Only the Defence job gets a shield-based speed offset, GetSpeed minus 1, so a speed of
        // 1.2 gives 0.2; other jobs get 0.
        if(m_battle_unit_param_model.GetBattlePartyData().jobType != GameClass.eJobType.Defence)
        {
            m_player_attack_model.SetDeltaTimerScale(PlayerAttackModel.eDeltaScaleType.Job, 0);
        }
        else
        {
            m_player_attack_model.SetDeltaTimerScale(PlayerAttackModel.eDeltaScaleType.Job, m_player_attack_shield_speed_model.GetSpeed(_shield_power) - 1f);
        }
    }

    /// <summary>
    /// Refused before start, during an escape, or after either side dies; otherwise input is locked
    /// and the random roll is reported through OnEscape.
    /// </summary>
    private void PlayerEscape()
    {
        if (!m_battle_started)
            return;
        if (m_escaping)
            return;
        if (m_battle_unit_param_model.isPartyDead)
            return;
        if (m_battle_unit_param_model.isEnemyDead)
            return;
        SetEscapeAndInput(true);
        OnEscape(UnityEngine.Random.Range(0, 100000) < ESCAPE_PARCENT);
    }
    
    private void SetEscapeAndInput(bool _escaping)
    {
        m_escaping = _escaping;
        if (_escaping)
            m_battleUI.DisableBattleUI();
        else
            m_battleUI.EnableBattleUI();
    }

    /// <summary>
    /// エスケープ失敗時の処理コールバック
    /// </summary>
    /// <returns>継続エスケープならfalseを返す</returns>
    private bool EscapeFailReturned()
    {
        if (!m_escaping)
            return true;
        if (!m_wait_enemy_escape_attack)
        {
            return false;
        }else
        {
            m_wait_enemy_escape_attack = false;
            SetEscapeAndInput(false);
            m_enemyAI.StartAI();
            return true;
        }
    }

    private void ResetCombo()
    {
        if (!m_battleUI)
            return;
        m_battleUI.HideCombo();
        m_combo_model.ResetCombo();
    }

    /// <summary>
    /// Checks battle state, unit, charge and skill validity, then spends the points, starts the
    /// skill, and plays one of the up to two start voices at random with Random.Range(0, 2).
    /// </summary>
    private void OnRequestCompanionSkill(int _companion_key)
    {
        if (m_escaping)
            return;
        if (m_battle_unit_param_model.isPartyDead)
            return;
        if (m_battle_unit_param_model.isEnemyDead)
            return;
        if (!m_battle_started)
            return;

        var party_data = m_battle_unit_param_model.GetBattlePartyData();
        if (party_data == null)
            return;


        var unit_data = NullCheckUtil.GetDataFromList(m_battle_unit_param_model.GetBattlePartyData().companionDatas, _companion_key);
        if (unit_data == null)
            return;

        if (!m_battle_unit_param_model.IsChargedCompanionSkill(_companion_key))
            return;

        var unit_skill = NullCheckUtil.GetDataFromList(party_data.companionActiveStaticSkillDatas, _companion_key);
        if (!UnitSkillUtil.IsValid_Simple(unit_skill))
            return;
        
        m_battle_unit_param_model.UseSkillPoint(_companion_key);

        var battle_eff_param = StaticTextLoader.GetBattleEffParam(unit_skill.effectId);
        StartSkill(_companion_key, unit_skill.adaptationStartMs, battle_eff_param);

        if (!unit_skill.startVoicePath.IsNullOrEmptyOrWhiteSpace())
        {
            var playPath = unit_skill.startVoicePath;
            var addValue = string.Empty;
            if (!unit_skill.startVoicePath2.IsNullOrEmptyOrWhiteSpace() && UnityEngine.Random.Range(0, 2) == 1)
            {
                playPath = unit_skill.startVoicePath2;
            }
            // The suffix is chosen with StaticTextLoader.IsGyude, as in SetParty, so the played
            // path matches one readied there.
            if (StaticTextLoader.IsGyude(unit_data.unitId))
            {
                addValue = "_gyude";
            }

            if (StaticTextLoader.IsItemVoice(playPath))
            {
                // ユニットアビリティにドラゴンボールの演出サウンドが指定されている
                m_buff_debuff_voice.Play(playPath + addValue, false);
            }
            else
            {
                m_attack_skill_voice.Play(playPath + addValue, false);
            }
        }
    }

    /// <summary>
    /// The attack key from StartAttack must not already be in the dictionaries, since
    /// Dictionary.Add throws on a duplicate key; OnEndSkill removes the entries when the skill
    /// ends.
    /// </summary>
    private void StartSkill(int _companion_key, int[] _adaption_times, s_battle_eff_param.Record _effectParam)
    {
        var effect_key = m_skill_adaption_model.StartAttack(_adaption_times );
        m_companion_skill_exec_data.Add(effect_key, _companion_key);
        if (!_effectParam.eff_name.IsNullOrEmptyOrWhiteSpace())
        {
            // Effect keys are the attack key plus 10000, so attack key 3 uses effect key 10003;
            // OnEndSkill adds the same offset to find it.
            var skill_eff_key = effect_key + 10000;
            m_effectManager.StartEffect((StageEffectManager.eEffType)_effectParam.battle_eff_type, _effectParam.eff_name, skill_eff_key);
            m_companion_skill_eff_key_data.Add(skill_eff_key, _companion_key);
            m_companion_skill_eff_param.Add(skill_eff_key, _effectParam);
        }

    }

    /// <summary>
    /// Called for each timed step of a skill; keys not started through StartSkill are ignored.
    /// </summary>
    private void OnSkillAdaption(int _key, int _array_index)
    {
        if (!m_companion_skill_exec_data.ContainsKey(_key))
            return;
        var companion_key = NullCheckUtil.GetDataFromDictionary(m_companion_skill_exec_data, _key);
        var party_data = m_battle_unit_param_model.GetBattlePartyData();
        var unit_skill = NullCheckUtil.GetDataFromList(party_data.companionActiveStaticSkillDatas, companion_key);
        ExecUnitSkillOnce(unit_skill, companion_key);
    }

    /// <summary>
    /// Applies one step: damage fires a companion bullet, buffs start with the skill's value on the
    /// chosen stat, heals add HP to the target side, and shield heals allow going over the maximum,
    /// with enemy-targeted shield heals ignored.
    /// </summary>
    private void ExecUnitSkillOnce(GameData.UnitSkill _skill,int _companionKey)
    {
        if (_skill == null)
            return;
        switch (_skill.skillEffectType)
        {
            case GameClass.eSkillEffectType.Damage:
                {
                    //この時点で消えるのはBullet_NoTimeで撃ってたやつを消すので、既存ロジックにあわして実行順を組む
                    var unit_skill_attack = new AttackData {AttackFormulaID = eAttackFormulaID.ConstantCompanionSkill, isEnemy = false, CompanionNum = _companionKey};
                    m_bulletManager.CauseBullet<BulletView_NoTime>("BulletView_NoTime", unit_skill_attack);
                }
                break;
            case GameClass.eSkillEffectType.Buff:
                {
                    var buff_battle_param = new BattleBuffModel.BattleBuffData
                    {
                            buffTarget = (BuffData.eBuffTarget)(_skill.target == GameClass.eTarget.Player ? 2 : 1),
                            enableSec = _skill.buffSec,
                            buffCategory = BattleBuffModel.eBuffCategory.Skill,
                            changeAtkPercent = _skill.buffType != GameClass.eBuffType.Atk ? 0 : _skill.buffValue,
                            changeDefPercent = _skill.buffType != GameClass.eBuffType.Def ? 0 : _skill.buffValue,
                            changeTimeScale = _skill.buffType != GameClass.eBuffType.Speed ? 10000 : _skill.buffValue,
                        };
                    m_buffModel.StartBuff(buff_battle_param);
                }
                break;
            case GameClass.eSkillEffectType.Heal:
                {
                    if(_skill.target == GameClass.eTarget.Enemy)
                    {
                        m_battle_unit_param_model.AddHp_Enemy(_skill.damage);
                    }else
                    {
                        m_battle_unit_param_model.AddHp_Party(_skill.damage);
                    }
                }
                break;
            case GameClass.eSkillEffectType.ShieldHeal:
                {
                    if(_skill.target == GameClass.eTarget.Enemy)
                    {
                        return;
                    }
                    m_shield_model.AddPowerWithOver(_skill.damage);
                }
                break;
        }
    }

    private void OnEndSkill(int _key)
    {
        var eff_key = _key + 10000;
        if (m_companion_skill_eff_key_data.ContainsKey(eff_key))
        {
            m_effectManager.EndEffect((StageEffectManager.eEffType)m_companion_skill_eff_param[eff_key].battle_eff_type, eff_key);
            m_companion_skill_eff_key_data.Remove(eff_key);
            m_companion_skill_eff_param.Remove(eff_key);
        }
        m_companion_skill_exec_data.Remove(_key);
    }

    /// <summary>
    /// 戦闘中アイテムを使用する
    /// </summary>
    public bool RequestItemUse(int _itemId, int _useCount, bool _adaptationOnly = false)
    {
        // Checks in order: valid id, usable in battle, owned amount left after this stage's uses,
        // item data, and the per-stage maxUsing limit when it is above 0.
        if (_itemId <= 0)
            return false;

        if (!DB.CanUseBattleItem(_itemId))
            return false;

        var stageUsedItem = GetStageUsedItem();
        var stageUsedCount = stageUsedItem.Get(_itemId);

        var userItem = DB.GetUserItemData(_itemId);

        if (userItem == null)
            return false;

        if (userItem.amount - stageUsedCount <= 0)
            return false;

        var itemData = DB.GetItemData(_itemId);

        if (itemData == null)
            return false;

        if (itemData.maxUsing > 0 && itemData.maxUsing - stageUsedCount <= 0)
            return false;

        // The use is recorded before the adaptation is read, so an item whose target is None is
        // still counted and returns false.
        stageUsedItem.Add(_itemId, _useCount);

        var adaptation = BattleItemEffectAdaptation.GetUsedItemAdaptationData(_itemId, _useCount);

        if (adaptation.target == BattleItemEffectAdaptation.eAdaptationTarget.None)
            return false;
        
        switch (adaptation.target)
        {
            case BattleItemEffectAdaptation.eAdaptationTarget.EnemyStatus:
                if(adaptation.healPoint > 0)
                {
                    m_battle_unit_param_model.AddHp_Enemy(adaptation.healPoint);
                }
                break;
            case BattleItemEffectAdaptation.eAdaptationTarget.PlayerStatus:
                {
                    if(adaptation.healPoint > 0)
                    {
                        m_battle_unit_param_model.AddHp_Party(adaptation.healPoint);
                    }

                    if(adaptation.healShieldPoint > 0)
                    {
                        m_shield_model.AddPowerWithOver(adaptation.healShieldPoint);
                    }
                }
                break;
        }
        if(adaptation.buffData != null)
        {
            m_buffModel.StartBuff(adaptation.buffData);
        }

        // With _adaptationOnly set, the effect applies but no screen effect plays.
        if (!_adaptationOnly)
        {
            //画面上にエフェクトを再生
            var item = StaticTextLoader.GetItemText(itemData.itemId);
            if (item.id > 0)
            {
                var param = StaticTextLoader.GetBattleEffParam(item.effect_id);
                if (param.id > 0)
                {
                    m_effectManager.StartEffect((StageEffectManager.eEffType)param.battle_eff_type, param.eff_name, -1);
                }
            }
        }

        // Voices play during a running battle, or before it for items
        // StaticTextLoader.IsNoEffOnField reports true; with several voices one is picked at
        // random.
        if(m_battle_started || StaticTextLoader.IsNoEffOnField(_itemId))
        {
            var voices = StaticTextLoader.GetItemVoices(_itemId, StaticTextLoader.IsGyudeJob(DB.GetDeckJobId()));
            if (voices.Count > 0)
            {
                var voicePath = voices[0];
                if (voices.Count > 1)
                {
                    voicePath = voices[UnityEngine.Random.Range(0, voices.Count)];
                }
                m_buff_debuff_voice.Play(voicePath, false);
            }
        }
        return true;
    }

    /// <summary>
    /// Lists items with a usable count above 0. Example: own 5, used 2, maxUsing 3 gives min(3, 1)
    /// = 1; maxUsing 0 or less ignores the limit and gives 3.
    /// </summary>
    private List<UIIcon.IconItem.IconItemData> GetRemainBattleItems()
    {
        var datas = new List<UIIcon.IconItem.IconItemData>();
        var stage_used_item = GetStageUsedItem();
        var items = DB.GetCanUseBattleItems();
        
        foreach (var item in items)
        {
            var user_item = DB.GetUserItemData(item.itemId);
            var user_item_count = user_item == null ? 0 : user_item.amount;
            var used_item_count = stage_used_item == null ? 0 : stage_used_item.Get(item.itemId);

            var remain_item_count = Mathf.Max(0, user_item_count - used_item_count);
            var remain_maximum_count = item.maxUsing - used_item_count;
            var maximum_item_count = item.maxUsing <= 0 ? remain_item_count : Mathf.Max(0, Mathf.Min(remain_item_count, remain_maximum_count));
            if (maximum_item_count <= 0)
                continue;

            var iconItemData = new UIIcon.IconItem.IconItemData{itemId = item.itemId, itemCount = maximum_item_count};
            datas.Add(iconItemData);
        }
        return datas;
    }

    /// <summary>
    /// Lists every Material item the user owns at least one of, with its owned amount.
    /// </summary>
    private List<UIIcon.IconItem.IconItemData> GetImportantItems()
    {
        var datas = new List<UIIcon.IconItem.IconItemData>();
        var item_data_list =  DB.GetCategoryItemDatas(GameClass.eItemCategory.Material);
        foreach (var item in item_data_list)
        {
            var user_item = DB.GetUserItemData(item.itemId);
            if (user_item == null || user_item.amount <= 0)
                continue;
            var iconItemData = new UIIcon.IconItem.IconItemData { itemId = item.itemId, itemCount = user_item.amount };
            datas.Add(iconItemData);
        }
        return datas;
    }

    private StageUsedItem GetStageUsedItem()
    {
        StageUsedItem ret;
        NullCheckUtil.Execute_Func(RequestGetStageUseItem, out ret);
        return ret;
    }

    /// <summary>
    /// The item menu stays closed before the battle starts and after either side dies.
    /// </summary>
    private bool ShouldNotOpenItemMenu()
    {
        if (!m_battle_started)
            return true;
        if (m_battle_unit_param_model.isEnemyDead)
            return true;
        if (m_battle_unit_param_model.isPartyDead)
            return true;
        return false;
    }

    /// <summary>
    /// Clears the current flag and unpauses so a disabled battle does not leave its time scale at
    /// 0.
    /// </summary>
    private void OnDisable()
    {
        m_is_current = false;
        SetPauseBattle(false);
    }
}
