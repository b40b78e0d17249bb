/*
 * Drives the party edit screen. A PartyChangeModel holds the chosen job id and unit ids, while
 * this component caches the matching owned-job and unit data and renders player, job, per-slot and
 * summed stats. Init loads the model from the given deck or the stored one, fills the caches,
 * clones one cell per slot and refreshes every view. SetJob and SetUnit pass changes to the model
 * and then rebuild only the affected cache and views, so the UI shows what the model kept. Button
 * presses are only forwarded through onPressJobChange and onPressUnitChange; this component picks
 * no replacement itself.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UIIcon;
using UnityEngine;

public class PartyChange : MonoBehaviour
{
    public Action onPressJobChange;
    public Action<int> onPressUnitChange;

    #region Jobエリア    
    [SerializeField]
    private JobStatus m_jobStatus;
    #endregion

    #region Unit
    [SerializeField]
    private Transform m_unitCellParent;
    [SerializeField]
    private PartyChangeUnitCell m_originalUnitCell;
    #endregion
    #region プレイヤー
    [SerializeField]
    private TextMeshProUGUI m_playerName;

    [SerializeField]
    private TextMeshProUGUI m_playerLevel;

    #endregion
    #region ALL合計のステータスView
    [SerializeField]
    private TextMeshProUGUI m_totalHp;

    [SerializeField]
    private TextMeshProUGUI m_totalAtk;

    [SerializeField]
    private TextMeshProUGUI m_totalDef;
    #endregion

    private UserData.UserJobUnit m_userJobUnit;

    /// <summary>
    /// Both read 0 when the player does not own the model's job, and UpdateTotalView relies on that
    /// to leave job stats out.
    /// </summary>
    private Int32 JobLevel { get { return m_userJobUnit == null ? 0 : m_userJobUnit.level; } }
    private Int32 JobId { get { return m_userJobUnit == null ? 0 : m_userJobUnit.jobUnitId; } }

    private Int32 m_unitCount;

    private PartyChangeModel m_partyChangeModel = new PartyChangeModel();
    private List<GameData.UnitData> m_unitDatas = new List<GameData.UnitData>();
    #region Units
    private List<PartyChangeUnitCell> m_unitCells = new List<PartyChangeUnitCell>();
    #endregion

    public void Init(UserData.DeckData _deck = null)
    {
        m_partyChangeModel.Init(_deck);

        // The slot count must be read before the caches and cells are built, because they all loop
        // up to it.
        m_unitCount = DB.GetDeckUnitSlotCount();

        InitJobData();
        InitUnitData();

        CreateUnits();

        UpdatePlayerView();
        UpdateJobView();
        UpdateUnitView();
        UpdateTotalView();
    }

    public UserData.DeckData DecisionDeck(UserData.DeckData _deck = null)
    {
        return m_partyChangeModel.DecisionDeck(_deck);
    }

    public void OnPressUnitChange(Int32 _index)
    {
        NullCheckUtil.Execute_Action(onPressUnitChange, _index);
    }

    #region PartyModelに任せる    
    public Int32 GetJob()
    {
        return m_partyChangeModel.JobId;
    }

    public Int32 GetUnit(Int32 _index)
    {
        return m_partyChangeModel.GetUnitId(_index);
    }

    public Int32[] GetUnits()
    {
        return m_partyChangeModel.GetUnitIds();
    }

    public void SetJob(Int32 _jobId)
    {
        m_partyChangeModel.SetJobId(_jobId);
        InitJobData();
        UpdateJobView();
        Singleton<GameManager>.Instance.GetHeader().SetPartyJobIcon(_jobId);
        UpdateTotalView();
    }

    public void SetUnit(Int32 _index, Int32 _unitId)
    {
        m_partyChangeModel.SetUnitId(_index, _unitId);
        InitUnitData();
        UpdateUnitView();
        UpdateTotalView();
    }
    #endregion

    public void OnPressJobChange()
    {
        NullCheckUtil.Execute_Action(onPressJobChange);
    }

    private void OnDestroy()
    {
        onPressJobChange = null;
        onPressUnitChange = null;
    }

    private void InitJobData()
    {
        m_userJobUnit = DB.GetUserJobUnit(m_partyChangeModel.JobId);
    }

    private void InitUnitData()
    {
        // Stores one entry per slot, with null where the slot is empty (id 0 or below), so the
        // list index equals the slot index for UpdateUnitView and the totals.
        m_unitDatas.Clear();
        for (Int32 i = 0; i < m_unitCount; i++)
        {
            GameData.UnitData data = null;
            Int32 unit_id = m_partyChangeModel.GetUnitId(i);
            if (unit_id > 0)
            {
                data = DB.GetUnitData(unit_id);
            }
            m_unitDatas.Add(data);
        }
    }

    private void CreateUnits()
    {
        if (!m_originalUnitCell)
        {
            return;
        }

        if (!m_unitCellParent)
        {
            return;
        }

        for (Int32 i = 0; i < m_unitCount; i++)
        {
            // Copied on each iteration so each cell's callback reports its own slot rather than
            // the loop's final value.
            Int32 index = i;
            var value = GameObject.Instantiate(m_originalUnitCell, m_unitCellParent);
            value.onPressChange = () =>
            {
                OnPressUnitChange(index);
            };
            // Clones are activated explicitly because they copy the template's active state, and
            // the template is hidden after the loop.
            value.gameObject.SetActive(true);

            m_unitCells.Add(value);
        }
        m_originalUnitCell.gameObject.SetActive(false);
    }

    private void UpdateUnitView()
    {
        // Relies on CreateUnits having made m_unitCount cells, since the list is indexed directly.
        for (Int32 i = 0; i < m_unitCount; i++)
        {
            m_unitCells[i].Init(m_unitDatas[i]);
        }
    }

    private void UpdateJobView()
    {
        if (!m_jobStatus)
        {
            return;
        }

        m_jobStatus.UpdateView(JobId, JobLevel, DB.GetPlayerLevel());
    }

    private void UpdatePlayerView()
    {
        if (m_playerName)
        {
            m_playerName.text = DB.GetPlayerName();
        }

        if (m_playerLevel)
        {
            m_playerLevel.text = string.Format(GameDataWarehouse.LEVEL_TEMPLATE, DB.GetPlayerLevel());
        }
    }

    private void UpdateTotalView()
    {
        // Job stats are the level parameters for the job at the player's level plus a correction
        // keyed by rarity and job level, counted only when the job is owned. Each filled slot then
        // adds its unit's hp, attack and defence. Example: job hp 100 plus correction 20, with
        // units of hp 50 and 30 and one empty slot, gives 200.
        Int32 hp = 0;
        Int32 atk = 0;
        Int32 def = 0;


        GameData.JobUnitData jobUnitData = DB.GetJobUnitData(JobId);

        s_job_param.Record jobParam = StaticTextLoader.GetJobLevelParam(JobId, DB.GetPlayerLevel());
        s_job_correction.Record jobCorrection = StaticTextLoader.GetJobCorrection(jobUnitData == null ? 0 : jobUnitData.rarity, JobLevel);
        hp += m_userJobUnit == null ? 0 : jobParam.hp + jobCorrection.hp;
        atk += m_userJobUnit == null ? 0 : jobParam.atk + jobCorrection.atk;
        def += m_userJobUnit == null ? 0 : jobParam.def + jobCorrection.def;


        if (m_unitDatas != null)
        {
            foreach (var unit in m_unitDatas)
            {
                if (unit == null || unit.unitId <= 0)
                {
                    continue;
                }
                hp += unit.hp;
                atk += unit.attack;
                def += unit.defence;
            }
        }

        if (m_totalHp)
        {
            m_totalHp.text = hp.ToString();
        }
        if (m_totalAtk)
        {
            m_totalAtk.text = atk.ToString();
        }
        if (m_totalDef)
        {
            m_totalDef.text = def.ToString();
        }
    }

}
