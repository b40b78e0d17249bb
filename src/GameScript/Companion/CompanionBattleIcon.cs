/*
 * Shows one party member's battle icon: unit sprite, background, active or inactive frame, skill
 * point eggs and an effect animator. SetData fills the visuals. Ready creates the effect
 * asynchronously, once, and wires its alpha to the skill icons. SetUpPoint or SetPoint queues a
 * point update on m_que_system, which Update advances. AsyncSetPoint applies nothing and returns
 * false until the skill point icons are loaded. m_before_point_max holds whether the last applied
 * points were all full. _SetPoint uses it to switch between the Idle and Max animations, and
 * OnEnable uses it to choose the starting state.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バトル時のコンパニオンアイコンにゅ♥
/// </summary>
public class CompanionBattleIcon : MonoBehaviour
{
    /// <summary>
    /// アイコンをタップしたときのアクション
    /// </summary>
    public System.Action onPress;

    [SerializeField] Image m_image;
    [SerializeField] Image m_backgroundImage;
    [SerializeField] GameObject m_activeFrame;
    [SerializeField] GameObject m_deActiveFrame;
    [SerializeField] Transform m_skill_egg_parent;
    /// <summary>
    /// Template egg handed to m_skill_icons together with m_skill_egg_parent when points are
    /// applied.
    /// </summary>
    [SerializeField] GameObject m_original_skill_egg;
    [SerializeField] Transform m_skill_egg_eff_parent;

    /// <summary>
    /// Stays null until Ready's async load completes, so every animator use checks it first.
    /// </summary>
    CompanionBattleIconEff m_icon_eff;

    //リアルタイムのポイント
    CompanionBattleIconSkillIcons m_skill_icons = new CompanionBattleIconSkillIcons();

    /// <summary>
    /// True when the last _SetPoint found the skill present and every slot at or above its maximum.
    /// </summary>
    bool m_before_point_max;
    QueSystem m_que_system = new QueSystem();

    /// <summary>
    /// Set only by SetUpPoint. While it is false, _SetPoint never reaches the Max state.
    /// </summary>
    bool m_is_having_skill;
    //---------------------------------------------------------------------
    // Static
    //---------------------------------------------------------------------
    /// <summary>
    /// バトルで使うリソースを先行してロードしておくにゅ
    /// </summary>
    public static void LoadStaticResource()
    {
        StaticResourcePool.Load_BattleSkillPointIcons();
        StaticResourcePool.Load_BattleSkillPointEff();
        StaticResourcePool.Load_BattlePartyIconEff();
    }
    /// <summary>
    /// バトルで使うリソースをアンロードするにゅ
    /// </summary>
    public static void UnLoadStaticResource()
    {
        StaticResourcePool.UnLoad_BattleSkillPointIcons();
        StaticResourcePool.UnLoad_BattleSkillPointEff();
        StaticResourcePool.UnLoad_BattlePartyIconEff();
    }
    /// <summary>
    /// バトルで使うリソースを読み込んだかにゅ
    /// </summary>
    public static bool IsLoadedStaticResource()
    {
        // Checks the skill point icons and the party icon effect only. The skill point effect
        // loaded alongside them is not part of this test.
        return StaticResourcePool.IsLoaded_BattleSkillPointIcons()
        && StaticResourcePool.IsLoaded_BattlePartyIconEff();
    }
    //---------------------------------------------------------------------
    private void Awake()
    {

    }
    //================================================================================
    void Update()
    {
        m_que_system.Update();
    }
    //================================================================================
    /// <summary>
    /// 準備を始めるにゅ
    /// </summary>
    public void Ready()
    {
        // Returns early if the effect already exists, so repeated calls don't create a second one.
        if (m_icon_eff)
        {
            return;
        }
        StaticResourcePool.GetAsync_BattlePartyIconEff(
        (_eff) =>
        {
            // The callback can arrive after this object was destroyed, and Unity's overloaded bool
            // check catches that.
            if (!gameObject)
            {
                return;
            }
            // Checked again because two Ready calls made before the load finishes both reach this
            // callback. The first one to run creates the effect.
            if (m_icon_eff)
            {
                return;
            }
            var eff = GameObject.Instantiate(_eff, m_skill_egg_eff_parent);
            m_icon_eff = eff.GetComponent<CompanionBattleIconEff>();
            // The effect's Update then pushes its alpha value to the skill icons every frame.
            m_icon_eff.onChangeAlpha = m_skill_icons.SetSkillIconAlpha;
            // The animator is reset and started at Idle only while the effect is active in the
            // hierarchy.
            if (m_icon_eff.gameObject.activeInHierarchy)
            {
                m_icon_eff.animator.Rebind();
                m_icon_eff.animator.Play("UI_Btl_PartyIcon_Idle", 0, 0f);
            }
        }
        );
    }
    //================================================================================
    public void SetData(GameData.UnitData _data)
    {
        //リソースが読み込まれていなくてセットデータが呼ばれたら
        if (!StaticResourcePool.IsLoaded_BattleSkillPointIcons())
        {
            //リソースを読み込んじゃう
            LoadStaticResource();
        }
        //segの値をリセットしておく
        m_before_point_max = false;
        // A new unit restarts the effect at Idle, which matches m_before_point_max being cleared
        // above.
        if (m_icon_eff && m_icon_eff.gameObject.activeInHierarchy)
        {
            m_icon_eff.animator.Rebind();
            m_icon_eff.animator.Play("UI_Btl_PartyIcon_Idle", 0, 0f);
        }
        Async_SetUnitImage(_data);
        Async_SetBackgroundImage(_data);
        ChangeActiveFrame(_data);
        ChangeBackgroundColor(_data);
    }
    //================================================================================
    public void SetUpPoint(int[] _point, int[] _max_point, bool _is_having_skill)
    {
        // The skill flag must be set before the point update is queued, because _SetPoint reads it
        // when the queue runs.
        m_is_having_skill = _is_having_skill;
        SetPoint(_point, _max_point);
    }
    //================================================================================
    public void SetPoint(int[] _point, int[] _max_point)
    {
        // The lambda captures the array references. The update runs later from Update, so any
        // change a caller makes to the arrays before then is what gets applied.
        m_que_system.Add(() =>
        {
            return AsyncSetPoint(_point, _max_point);
        }
        );
    }
    //================================================================================
    public bool GetPointWorldPosition(int _point, out Vector3 _world_position)
    {
        return m_skill_icons.GetPointWorldPosition(_point, out _world_position);
    }


    //================================================================================
    //不足値があるなら、その不足分をGetAsyncで取得して生成する。
    private bool AsyncSetPoint(int[] _point, int[] _max_point)
    {
        if (!StaticResourcePool.IsLoaded_BattleSkillPointIcons())
        {
            return false;
        }
        _SetPoint(_point, _max_point);
        return true;
    }
    //================================================================================
    private void _SetPoint(int[] _point, int[] _max_point)
    {
        m_skill_icons.SetPoint(_point, _max_point, m_original_skill_egg, m_skill_egg_parent, gameObject);
        // Starts from the skill flag and stays true only if each slot is full. For example, max
        // {3,2} with points {3,1} fails at slot 1. A null or empty _max_point skips the loop and
        // leaves the flag as m_is_having_skill.
        bool l_seg = m_is_having_skill;
        for (int l_ip = 0; l_ip < (_max_point == null ? 0 : _max_point.Length); l_ip++)
        {
            l_seg &= (NullCheckUtil.GetDataFromList(_max_point, l_ip)
                        <= NullCheckUtil.GetDataFromList(_point, l_ip));
        }

        if (m_icon_eff)
        {
            if (l_seg)
            {
                // ステートが放置なら、アニメーションを最初から再生する
                if (m_icon_eff.animator.GetCurrentAnimatorStateInfo(0).IsName("UI_Btl_PartyIcon_Idle"))
                {
                    // Starts Max only from Idle, so an animation already past Idle is not
                    // restarted on every update.
                    m_icon_eff.animator.Play("UI_Btl_PartyIcon_Max", 0, 0f);
                }
            }
            else
            {
                // Returns to Idle only on the transition from full to not full.
                if (m_before_point_max)
                {
                    m_icon_eff.animator.Play("UI_Btl_PartyIcon_Idle", 0, 0f);
                }
            }
        }
        // Recorded even without an effect, so OnEnable and later updates can still use it.
        m_before_point_max = l_seg;
    }
    //================================================================================
    void ChangeBackgroundColor(GameData.UnitData _data)
    {
        if (!m_backgroundImage)
        {
            return;
        }
        // An empty slot (null data or unitId of 0 or less) keeps whatever colour is already set.
        if (_data == null || _data.unitId <= 0)
        {
            return;
        }
        GameData.UnitSkill l_skill = StaticTextLoader.GetUnitSkill(_data.skillId);
        // The colour comes from the unit skill's type category. A missing skill falls back to
        // category 0.
        m_backgroundImage.color = GameDataWarehouse.GetUnitTypeCategoryColor((GameClass.eTypeSkillCategory)(l_skill == null ? 0 : (int)l_skill.typeCategory));
    }
    //================================================================================
    void ChangeActiveFrame(GameData.UnitData _data)
    {
        if (_data == null || _data.unitId <= 0)
        {
            // An empty slot shows the inactive frame.
            GameObjectUtil.SetActiveWhenNeeded(m_activeFrame, false);
            GameObjectUtil.SetActiveWhenNeeded(m_deActiveFrame, true);
        }
        else
        {
            GameObjectUtil.SetActiveWhenNeeded(m_activeFrame, true);
            GameObjectUtil.SetActiveWhenNeeded(m_deActiveFrame, false);
        }
    }
    //================================================================================
    void Async_SetUnitImage(GameData.UnitData _data)
    {
        if (!m_image)
        {
            return;
        }
        // Hidden first so the previous unit's sprite doesn't show while the new one loads. An
        // empty slot stays clear.
        m_image.color = Color.clear;
        if (_data != null && _data.unitId > 0)
        {
            StaticResourcePool.GetAsync_UnitIconSprite(_data.unitId,
                (Sprite _unitSp) =>
                {
                    // Skips the update if this component was destroyed before the sprite arrived.
                    if (!this)
                    {
                        return;
                    }
                    if (!gameObject)
                    {
                        return;
                    }
                    if (!_unitSp)
                    {
                        return;
                    }
                    m_image.color = Color.white;
                    m_image.sprite = _unitSp;
                }
            );
        }
    }
    //================================================================================
    void Async_SetBackgroundImage(GameData.UnitData _data)
    {
        if (!m_backgroundImage)
        {
            return;
        }
        //一回チラチラしないように透明にしておきます
        m_backgroundImage.color = Color.clear;
        if (_data != null && _data.unitId > 0)
        {
            // For a real unit the sprite is removed. ChangeBackgroundColor, called after this in
            // SetData, then replaces the clear colour with the category colour.
            m_backgroundImage.sprite = null;
        }
        else
        {
            // An empty slot instead loads the normal empty-back sprite and shows it in white.
            StaticResourcePool.GetAsync_UnitIconBackEmptySprite(GameDataWarehouse.eUnitEmptyType.Normal,
            (Sprite _backSp) =>
            {
                if (!this)
                {
                    return;
                }
                if (!gameObject)
                {
                    return;
                }
                if (!_backSp)
                {
                    return;
                }
                //非同期読み込みが終わるタイミングで、ユニットデータがNULLじゃない場合は弾いておく。
                if (_data != null && _data.unitId > 0)
                {
                    return;
                }
                m_backgroundImage.color = Color.white;
                m_backgroundImage.sprite = _backSp;
            }
            );
        }
    }
    //================================================================================
    private void OnDisable()
    {
        if (!m_icon_eff)
        {
            return;
        }

    }
    //================================================================================
    private void OnEnable()
    {
        if (!m_icon_eff)
        {
            return;
        }
        // Resets the animator, then plays Available when the points were last full and Idle
        // otherwise.
        m_icon_eff.animator.Rebind();
        if (m_before_point_max)
        {
            m_icon_eff.animator.Play("UI_Btl_PartyIcon_Available", 0, 0f);
        }
        else
        {
            m_icon_eff.animator.Play("UI_Btl_PartyIcon_Idle", 0, 0f);
        }
    }
    //================================================================================
    public void OnPress()
    {
        // Forwards the press to whatever onPress holds.
        NullCheckUtil.Execute_Action(onPress);
    }
}
//================================================================================
