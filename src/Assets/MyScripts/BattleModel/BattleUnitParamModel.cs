/*
 * Tracks party and enemy HP and one skill-point array per companion during a battle, and raises
 * events when they change. SetPartyUnits and SetEnemy build the data that the rest reads for max
 * HP and companion skills, so they must run before the HP and skill-point methods. Every HP change
 * ends in SetHP_Party or SetHP_Enemy, which floor the value at zero, raise the change event with
 * (before, after, max) and raise the death event only when HP goes from positive to zero.
 * Skill-point changes end in SetSkillPoint, which clamps each category to the skill's cost and
 * raises onChangeSkillPoint with copies of the before, after and cost arrays.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static GameData;
using GameClass;
using static UserData;
using System.Linq;

/// <summary>
/// バトル中の味方と敵のパラメーターを管理するモデルクラス
/// </summary>
public class BattleUnitParamModel
{
    /// <summary>バトル中のプレイヤーのHP</summary>
    private int m_party_hp;
    public int partyHp { get { return m_party_hp; } }
    /// <summary>
    /// Also true before any HP has been set, since the field starts at zero, so ResetPartyHP or
    /// SetHP_Party has to run before the party reads as alive.
    /// </summary>
    public bool isPartyDead { get { return m_party_hp <= 0; } }

    /// <summary>バトル中の敵のHP</summary>
    private int m_enemy_hp;
    public int enemyHP { get { return m_enemy_hp; } }
    public bool isEnemyDead { get { return m_enemy_hp <= 0; } }

    /// <summary>戦闘させる相手のデータ</summary>
    private BattlePartyData m_party_data;
    private BattleEnemyData m_battle_enemy_data;

    // プレイヤーのHPが変更されたときに
    public System.Action<int, int, int> OnPartyHPChange;
    // 敵のHPが変更されたときに
    public System.Action<int, int, int> OnEnemyHPChange;
    // プレイヤーのHPが０になったときに
    public System.Action OnPartyDead;
    // 敵のHPが０になったときに
    public System.Action OnEnemyDead;
    /// <summary>
    /// スキルポイントが変更されたときに呼ばれます。
    /// </summary>
    public System.Action<int, int[], int[], int[]> onChangeSkillPoint;

    // 仲間のスキルポイント
    private List<int[]> m_companion_skill_points = new List<int[]>();

    // 敵が逃亡したかどうか
    public bool isEnemyEscape
    {
        get
        {
            // Reads false when no enemy has been set, and the setter then does nothing; the flag
            // lives on the BattleEnemyData, so each SetEnemy call starts it afresh.
            return m_battle_enemy_data != null && m_battle_enemy_data.isEscaped;
        }
        set
        {
            if (m_battle_enemy_data == null) { return; }
            m_battle_enemy_data.isEscaped = value;
        }
    }

    public List<int[]> CompanionSkillPoints
    {
        // Returns the live list, not a copy, and its arrays are the same objects SetSkillPoint
        // changes in place, indexed by companion slot.
        get { return m_companion_skill_points; }
    }

    public BattleUnitParamModel()
    {
    }

    /// <summary>
    /// プレイヤーのデータを初期化
    /// </summary>
	public void SetPartyUnits(JobUnitData _job_data, UnitData[] _companion_datas,BattleBuffModel.BuffChangeParam _buffParam,bool _resetSkillPoints)
    {
        // The old party data is kept so the current HP can be rescaled to the new maximum and
        // unchanged companions can keep their skill points.
        BattlePartyData beforeData = m_party_data;
        m_party_data = new BattlePartyData(_job_data, _companion_datas);

        // On the first call there is no previous data, so HP stays as it is. Otherwise HP scales
        // with the change in max: max 200 to 300 at 50 HP gives a factor of 1.5 and 75 HP. The
        // factor is 1 when the old max is 0 or less, and the result is never below 1, so even a
        // party at 0 HP comes back with 1 and no death event can fire here.
        if (beforeData != null)
        {
            // 最大値の変化率を補正係数とする
            float correctionValue_Hp = beforeData.maxHP <= 0 ? 1 : m_party_data.maxHP / (float)beforeData.maxHP;

            // 変化率と現在のHPから求めた値
            float tempHp = this.partyHp * correctionValue_Hp;

            // 求めた値を表示用HPとする
            SetHP_Party(Mathf.Max(1, Mathf.RoundToInt(tempHp)));
        }

        // buffセット
        m_party_data.buffData = _buffParam;

        // スキルポイントのデータを初期化
        if (_resetSkillPoints)
        {
            // Each companion gets a fresh zeroed array, so all earlier points are dropped.
            InitCompanionSkill(_companion_datas);
        }
        else
        {
            // Companions whose unitId is unchanged in the same slot keep their points; all others
            // start again from zero.
            InitCompanionSkill(beforeData, _companion_datas);
        }
    }

    /// <summary>
    /// 全ての仲間のスキルポイント変更　イベント発行
    /// </summary>
    public void ForceCallEvent_AllSkillPointChanged()
    {
        for (int i = 0; i < m_companion_skill_points.Count; i++)
        {
            // Passes each stored array back through SetSkillPoint so listeners get an
            // onChangeSkillPoint event per companion; values only change if they were above the
            // cost, and companions without a valid skill raise no event.
            SetSkillPoint(m_companion_skill_points[i], i);
        }
    }

    private void InitCompanionSkill(UnitData[] _companionDatas)
    {
        m_companion_skill_points.Clear();

        // One slot per eTypeSkillCategory value, all zero; a null companion array leaves the list
        // empty.
        int typeCnt = System.Enum.GetValues(typeof(eTypeSkillCategory)).Length;

        if (_companionDatas != null)
        {
            foreach (var unitdata in _companionDatas)
            {
                m_companion_skill_points.Add(new int[typeCnt]);
            }
        }
    }

    private void InitCompanionSkill(BattlePartyData _beforeData,UnitData[] _companionDatas)
    {
        int typeCnt = System.Enum.GetValues(typeof(eTypeSkillCategory)).Length;
        // The new list is built separately because the old arrays are still read by index from
        // m_companion_skill_points while it is assembled.
        List<int[]> op_tmp = new List<int[]>();

        if (_companionDatas != null)
        {
            for (int i = 0, n = _companionDatas.Length; i < n; i++)
            {
                UnitData op_before = _beforeData == null ? null : _beforeData.companionDatas.GetDataFromList(i);
                UnitData op_after = _companionDatas.GetDataFromList(i);

                // Example: old companions [A, B] and new [A, C] give slot 0 A's existing array and
                // slot 1 a new zeroed one. Only the same index is compared, so a companion moved
                // to another slot also starts again from zero.
                if (op_before == null || op_after == null ||
                     op_before.unitId != op_after.unitId)
                {
                    op_tmp.Add(new int[typeCnt]);
                }
                else
                {
                    // The existing array object is reused rather than copied.
                    int[] op_beforePoints = m_companion_skill_points.GetDataFromList(i);
                    op_tmp.Add(op_beforePoints);
                }
            }
        }

        // The contents are replaced in place, so the list instance returned by
        // CompanionSkillPoints stays the same.
        m_companion_skill_points.Clear();
        m_companion_skill_points.AddRange(op_tmp);
    }

    public BattlePartyData GetBattlePartyData()
    {
        return m_party_data;
    }

    public void SetEnemy(StageEnemy _enemy_data,BattleBuffModel.BuffChangeParam _buffParam)
    {
        // A new BattleEnemyData replaces the old one, which also clears the escape flag; enemy HP
        // is not touched, so ResetEnemyHP is a separate step.
        m_battle_enemy_data = new BattleEnemyData(_enemy_data);
        m_battle_enemy_data.buffData = _buffParam;
    }

    public BattleEnemyData GetBattleEnemyData()
    {
        return m_battle_enemy_data;
    }

    public void ResetPartyHP()
    {
        // With no party set, HP becomes 0 and reads as dead, but no death event is raised here.
        m_party_hp = (m_party_data == null) ? 0 : m_party_data.maxHP;
        // Both the before and after arguments carry the new value here, so listeners see no
        // difference between them.
        NullCheckUtil.Execute_Action(OnPartyHPChange, m_party_hp, this.partyHp, (m_party_data == null) ? 0 : m_party_data.maxHP);
    }

    public void ResetEnemyHP()
    {
        m_enemy_hp = (m_battle_enemy_data == null) ? 0 : m_battle_enemy_data.maxHP;
        // As with the party, the before and after arguments are both the new HP.
        NullCheckUtil.Execute_Action(OnEnemyHPChange, m_enemy_hp, this.m_enemy_hp, (m_battle_enemy_data == null) ? 0 : m_battle_enemy_data.maxHP);
    }

    public void AddHp_Party(int _point)
    {
        // Clamped to 0..maxHP, so healing stops at the maximum and damage stops at 0. Example: 80
        // HP with a max of 100 and +50 gives 100. SetPartyUnits must have run first.
        SetHP_Party(Mathf.Clamp(m_party_hp + _point, 0, m_party_data.maxHP));
    }

    public void AddHp_Enemy(int _point)
    {
        // Clamped to 0..maxHP of the current enemy, so SetEnemy must have run first.
        SetHP_Enemy(Mathf.Clamp(m_enemy_hp + _point, 0, m_battle_enemy_data.maxHP));
    }

    public void SetHP_Party(int _hp)
    {
        int beforeHp = this.partyHp;
        // Only the lower bound is applied here; unlike AddHp_Party there is no clamp to the
        // maximum.
        m_party_hp = Mathf.Max(0, _hp);
        NullCheckUtil.Execute_Action(OnPartyHPChange, beforeHp, this.partyHp, (m_party_data == null) ? 0 : m_party_data.maxHP);

        // Death is reported only on the step from above zero to zero, so further damage to a dead
        // party raises the HP change event but not OnPartyDead again.
        if (m_party_hp <= 0 && beforeHp > 0)
        {
            NullCheckUtil.Execute_Action(OnPartyDead);
        }
    }

    public void SetHP_Enemy(int _hp)
    {
        int beforeHp = this.enemyHP;
        m_enemy_hp = Mathf.Max(0, _hp);
        NullCheckUtil.Execute_Action(OnEnemyHPChange, beforeHp, m_enemy_hp, (m_battle_enemy_data == null) ? 0 : m_battle_enemy_data.maxHP);

        // Same rule as the party: OnEnemyDead fires once, on the step from positive HP to zero.
        if (m_enemy_hp <= 0 && beforeHp > 0)
        {
            NullCheckUtil.Execute_Action(OnEnemyDead);
        }
    }

    public void Damage(DamageData _damage)
    {
        if (_damage == null)
        {
            Debug.LogError("空のダメージデータが送られてきました。");
            return;
        }

        // The point is subtracted, so a negative value heals; healing this way goes through SetHP
        // and is not capped at max HP.
        if (_damage.isDamageToPlayer)
        {
            this.SetHP_Party(this.partyHp - _damage.point);
        }
        else
        {
            this.SetHP_Enemy(this.enemyHP - _damage.point);
        }
    }

    /// <summary>
    /// 仲間のスキルコスト更新
    /// </summary>
    /// <remarks>引数で受け取った値に変更する場合に使います</remarks>
    public void SetSkillPoint(int[] _points, int _num)
    {
        // Both lookups use the companion index _num, and the skill comes from the party's
        // companionActiveStaticSkillDatas.
        UnitSkill unitSkill = this.m_party_data.companionActiveStaticSkillDatas.GetDataFromList(_num);
        int[] skillPoints = this.m_companion_skill_points.GetDataFromList(_num);

        // Any missing skill, cost, stored array or input makes the call a silent no-op with no
        // event.
        if (!UnitSkillUtil.IsValid_Simple(unitSkill)) return;
        if (skillPoints == null) return;
        if (unitSkill.skillCost == null || _points == null) return;

        // A snapshot is taken before the change so the event can report the old values.
        int[] op_changedBefore = new int[skillPoints.Length];
        System.Array.Copy(skillPoints, op_changedBefore, skillPoints.Length);

        // Loops over the cost length, so _points and the stored array must be at least that long;
        // entries past it are left untouched. Example: cost [3,0,5] and points [4,1,2] give
        // [3,0,2].
        for (int i = 0; i < unitSkill.skillCost.Length; i++)
        {
            skillPoints[i] = Mathf.Clamp(_points[i],0, unitSkill.skillCost[i]);
        }

        // The event gets new arrays, so listeners cannot alter the stored points or the skill's
        // cost.
        int[] op_changedAfter = new int[skillPoints.Length];
        System.Array.Copy(skillPoints, op_changedAfter, skillPoints.Length);
        int[] op_skillCost = new int[unitSkill.skillCost.Length];
        System.Array.Copy(unitSkill.skillCost, op_skillCost, unitSkill.skillCost.Length);

        NullCheckUtil.Execute_Action(
              this.onChangeSkillPoint
            , _num
            , op_changedBefore
            , op_changedAfter
            , op_skillCost
        );
    }


    /// <summary>
    /// 仲間のスキルコスト増減
    /// </summary>
    /// <remarks>基本的にはこっちを使用してください</remarks>
    public void AddSKillPoint(int[] _points, int _num)
    {
        UnitSkill unitSkill = this.m_party_data.companionActiveStaticSkillDatas.GetDataFromList(_num);
        int[] skillPoints = this.m_companion_skill_points.GetDataFromList(_num);

        if (!UnitSkillUtil.IsValid_Simple(unitSkill)) return;
        if (skillPoints == null) return;
        if (unitSkill.skillCost == null || _points == null) return;

        // Works on a copy so the stored array is unchanged until SetSkillPoint takes its before
        // snapshot.
        int[] skillPointsClone = new int[skillPoints.Length];
        System.Array.Copy(skillPoints, skillPointsClone, skillPoints.Length);

        // Adds per category and caps at the cost; SetSkillPoint then applies the lower bound of 0.
        // Example: current [1,2], add [3,1] and cost [3,5] give [3,3].
        for (int i = 0; i < skillPointsClone.Length; i++)
        {
            skillPointsClone[i] = Mathf.Min(
                  skillPointsClone[i] + _points.GetDataFromList(i)
                , unitSkill.skillCost.GetDataFromList(i)
            );
        }

        this.SetSkillPoint(skillPointsClone, _num);
    }

    // 指定したインデックスのスキルコスト値を取得
    public int[] GetSkillPoints(int _num)
    {
        // Returns the stored array itself, so changes to it bypass the clamping and events.
        return m_companion_skill_points.GetDataFromList(_num);
    }

    // 使うスキルに対してスキルポイントが足りていないスキルの一覧を取得
    public List<int> GetNotEnoughSkillPointKeys(eSkillCostKey _key)
    {
        List<int> notEnoughKeys = new List<int>();

        // Collects companion indexes whose points in the category are below their skill's cost.
        // Companions without a valid skill or cost are skipped, and a cost of 0 never counts as
        // short because points do not go below 0 through SetSkillPoint.
        for (int i = 0; i < m_companion_skill_points.Count; i++)
        {
            UnitSkill unitSkill = GetBattlePartyData().companionActiveStaticSkillDatas.GetDataFromList(i);
            if (!UnitSkillUtil.IsValid_Simple(unitSkill)) { continue; }

            if (unitSkill.skillCost.IsNullOrEmpty_Collection()) { continue; }

            if (m_companion_skill_points[i][(int)_key] < unitSkill.skillCost[(int)_key])
            {
                notEnoughKeys.Add(i);
            }
        }

        return notEnoughKeys;
    }

    // 使用スキルに対しコストが０以上かかるスキルの一覧を取得
    public List<int> GetSkillPointKeys(eSkillCostKey _key)
    {
        List<int> costKeys = new List<int>();

        for (int i = 0; i < m_companion_skill_points.Count; i++)
        {
            UnitSkill unitSkill = GetBattlePartyData().companionActiveStaticSkillDatas.GetDataFromList(i);
            if (!UnitSkillUtil.IsValid_Simple(unitSkill)) { continue; }

            if (unitSkill.skillCost.IsNullOrEmpty_Collection()) { continue; }

            // A companion is listed when its skill needs more than zero in this category, however
            // many points it already has.
            if (unitSkill.skillCost[(int)_key] > 0)
            {
                costKeys.Add(i);
            }
        }

        return costKeys;
    }

    /// <summary>
    /// 指定した要素のスキルコストを満たしていないスキルがあれば
    /// 要素番号を返す。
    /// 全て満たしていれば、スキルコストが０以上かかるスキルにランダムで要素番号を返す。
    /// </summary>
    public int GetNotEnoughSkillPointKeys_Random(eSkillCostKey _key)
    {
        // -1 means there are no companions to choose from.
        if (m_companion_skill_points.Count <= 0) { return -1; }

        List<int> notEnoughKeys = GetNotEnoughSkillPointKeys(_key);
        Dictionary<int, int> weightTable = new Dictionary<int, int>();

        // Candidates come from the first non-empty group in this order: companions still short in
        // the category, companions whose skill uses the category, then every companion. All
        // candidates get the same weight of 1000 before the draw.
        if (notEnoughKeys.Count <= 0)
        {
            List<int> skillPointKeys = GetSkillPointKeys(_key);

            if (skillPointKeys.Count <= 0)
            {
                for (int i = 0; i < m_companion_skill_points.Count; i++)
                {
                    weightTable.Add(i, 1000);
                }
            }
            else
            {
                foreach (int key in skillPointKeys)
                {
                    weightTable.Add(key, 1000);
                }
            }
        }
        else
        {
            foreach (int key in notEnoughKeys)
            {
                weightTable.Add(key, 1000);
            }
        }

        WeightLottery weightLottery = new WeightLottery();
        weightLottery.SetTable(weightTable);
        return weightLottery.Lottery();
    }

    /// <summary>
    /// 指定した要素のスキルポイントが必要数満たしているかどうか
    /// </summary>
    public bool IsChargedCompanionSkill(int _key)
    {
        // The result is true only when every category of the cost is met; a missing array, skill
        // or cost reads as not charged. Example: cost [3,0,2] with points [3,1,1] gives false.
        if (m_companion_skill_points.Count <= 0) { return false; }

        int[] effectSkillPoints = m_companion_skill_points.GetDataFromList(_key);
        if (effectSkillPoints == null) { return false; }

        UnitSkill skill = GetBattlePartyData().companionActiveStaticSkillDatas.GetDataFromList(_key);
        int[] skillCosts = skill == null ? null : skill.skillCost;

        if (skillCosts == null)
        {
            return false;
        }

        bool result = true;

        for (int i = 0; i < skillCosts.Length; i++)
        {
            int take = skillCosts.GetDataFromList(i);
            int current = effectSkillPoints.GetDataFromList(i);
            result &= take <= current;
        }

        return result;
    }

    /// <summary>
    /// スキルコストを消費し、指定した仲間のスキルポイントを空にする
    /// </summary>
    public void UseSkillPoint(int _key)
    {
        UnitSkill unitSkill = GetBattlePartyData().companionActiveStaticSkillDatas.GetDataFromList(_key);
        if (UnitSkillUtil.IsValid_Simple(unitSkill))
        {
            // Resets to zeros through SetSkillPoint, so the change event fires; the zero array has
            // the cost length.
            SetSkillPoint(new int[unitSkill.skillCost.Length], _key);
        }
    }

    public void ToMaxSkillPoint_All()
    {
        if (m_party_data == null) { return; }

        // Runs once per entry in the companion skill data, up to its count.
        int length = m_party_data.companionActiveStaticSkillDatas == null ? 0 : m_party_data.companionActiveStaticSkillDatas.Count();

        for (int i = 0; i < length; i++)
        {
            ToMaxSkillPoint(i);
        }
    }

    /// <summary>
    /// 仲間のスキルコストを最大値にセットする
    /// </summary>
    public void ToMaxSkillPoint(int _key)
    {
        if (m_party_data == null)
        {
            return;
        }

        UnitSkill unitSkill = m_party_data.companionActiveStaticSkillDatas.GetDataFromList(_key);

        if (!UnitSkillUtil.IsValid_Simple(unitSkill)) return;

        // Passing the cost as the target sets each category exactly to its cost, since the clamp's
        // upper bound equals the value.
        SetSkillPoint(unitSkill.skillCost, _key);
    }
}
