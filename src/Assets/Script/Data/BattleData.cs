/*
 * Builds a battle party's stats from a job unit and its companion units, with attack and defence
 * scaled by an optional buff. Set stores the job and companions and runs SetParams. SetParams
 * computes base HP, attack and defence from the job's level parameters, a correction looked up by
 * rarity and level, and passive item effects. SetParams_Companion then adds each companion's stats
 * and collects their skills. Base values are assigned before companions add to them, so calling
 * Set again recomputes everything instead of stacking.
 */
using System.Linq;
using UnityEngine;
using static GameData;

public class BattlePartyData
{
    public BattlePartyData() { }
    public BattlePartyData(JobUnitData _job_data, UnitData[] _companion_datas)
    {
        Set(_job_data, _companion_datas);
    }

    JobUnitData jobData { get { return m_job_data; } }

    s_job_param.Record jobParam { get; set; }
    s_job_correction.Record jobCollection { get; set; }

    JobUnitData m_job_data;

    UserData.UserJobUnit m_userJobUnit;
    UnitData[] m_companion_datas;

    int m_maxHP;
    int m_atk;
    int m_def;

    GameData.UnitSkill[] m_companion_active_static_skill_datas;

    public int jobId { get { return m_job_data == null ? 0 : m_job_data.jobUnitId; } }

    public GameClass.eJobType jobType { get { return (GameClass.eJobType)(m_job_data == null ? 0 : (int)m_job_data.jobType); } }

    public int jobHP { get { return jobParam == null ? 0 : jobParam.hp; } }
    public int jobAtk { get { return jobParam == null ? 0 : jobParam.atk; } }
    public int jobDef { get { return jobParam == null ? 0 : jobParam.def; } }

    public BattleItemDropTableCell[] jobAddDropChance { get { return m_job_data == null ? null : m_job_data.addDropChance; } }
    public GameData.UnitData[] companionDatas { get { return m_companion_datas; } }

    public int overlapLevel { get { return m_userJobUnit == null ? 0 : m_userJobUnit.level; } }
    public int maxHP { get { return m_maxHP; } }
    /// <summary>
    /// Buff percentages are in hundredths of a percent: atk 1200 with changeAtkPercent 2500 gives
    /// 1200 + 1200 × 0.25 = 1500, and -5000 gives 600, while no buff returns the base value. The
    /// value is recomputed on every read, so a new buffData takes effect at once; maxHP is never
    /// buffed.
    /// </summary>
    public int attack {
        get {
            float atk = m_atk;
            atk += m_atk * (buffData == null ? 0f : buffData.changeAtkPercent / 10000f);
            return Mathf.RoundToInt(atk);
        }
    }
    public int defence {
        get {
            float def = m_def;
            def += m_def * (buffData == null ? 0f : buffData.changeDefPercent / 10000f);
            return Mathf.RoundToInt(def);
        }
    }
    public BattleBuffModel.BuffChangeParam buffData { get; set; }
    
    public GameData.UnitSkill[] companionActiveStaticSkillDatas { get { return m_companion_active_static_skill_datas; } }

    public void Set(JobUnitData _job_data, UnitData[] _companion_datas)
    {
        m_job_data = _job_data;
        m_companion_datas = _companion_datas;
        SetParams();
    }

	void SetParams()
	{
		// With no job every job-based stat is zero and empty records are used, but companion stats
		// are still added afterwards.
		if(m_job_data == null) {
			m_maxHP = 0;
			m_userJobUnit = null;
			jobParam = new s_job_param.Record();
			jobCollection = new s_job_correction.Record();
            m_atk = 0;
            m_def = 0;
		} else {
			// m_userJobUnit must be set first because overlapLevel, used for the correction lookup
			// on the next lines, reads its level.
			m_userJobUnit = DB.GetUserJobUnit(m_job_data.jobUnitId);
			jobParam = StaticTextLoader.GetJobLevelParam(m_job_data.jobUnitId, DB.GetPlayerLevel() );
			jobCollection = StaticTextLoader.GetJobCorrection(m_job_data.rarity, overlapLevel);
			m_maxHP = jobHP + jobCollection.hp + DB.GetSumEffValue_HavingItem(GameClass.eItemUseCategory.PassiveHp);
            m_atk = jobAtk + jobCollection.atk + DB.GetSumEffValue_HavingItem(GameClass.eItemUseCategory.PassiveAtk);
			m_def = jobDef + jobCollection.def + DB.GetSumEffValue_HavingItem(GameClass.eItemUseCategory.PassiveDef);
		}

        SetParams_Companion();
	}

    void SetParams_Companion()
    {
        m_companion_active_static_skill_datas = null;
        int length = m_companion_datas == null ? 0 : m_companion_datas.Length;
        m_companion_active_static_skill_datas = new UnitSkill[length];
        if(m_companion_datas == null) {
            return;
        }
        // Pairing each companion with its index puts its skill in the matching slot. A null
        // companion leaves a null slot and adds no stats, and an invalid skill leaves the slot
        // null while the companion's stats are still added.
        foreach(var data in m_companion_datas.Select((value,index) => new { value = value, index = index })) {
            if(data.value == null) {
                continue;
            }

            UnitSkill unitSkill = StaticTextLoader.GetUnitSkill(m_companion_datas[data.index].skillId);
            if(UnitSkillUtil.IsValid_Simple(unitSkill)) {
                m_companion_active_static_skill_datas[data.index] = unitSkill;
            }

            m_maxHP += data.value.hp;
            m_atk += data.value.attack;
            m_def += data.value.defence;
        }
    }
}
