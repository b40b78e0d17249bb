/*
 * Holds a party being edited: one job id, starting at 1, and a growable list of unit ids where 0
 * marks an empty slot. Init copies a deck in. SetJobId and SetUnitId accept only ids the player
 * owns and report accepted changes through onChangeJobId and onChangeUnitId. DecisionDeck writes
 * the state back out, either into a caller's deck or into the stored deck and save data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PartyChangeModel
{
    private Int32 m_jobId = 1;
    private List<Int32> m_unitIds = new List<Int32>();

    public Action<Int32> onChangeJobId { get; set; }
    public Action<Int32, Int32> onChangeUnitId { get; set; }

    public Int32 JobId { get { return m_jobId; } }

    public void Init(UserData.DeckData _deck)
    {
        if (_deck != null)
        {
            InputDeck(_deck);
        }
        else
        {
            InputDeck(DB.mDeckData);
        }
    }

    public void SetJobId(Int32 _jobId)
    {
        if (_jobId <= 0)
        {
            return;
        }

        if (!DB.IsHavingJob(_jobId))
        {
            return;
        }

        m_jobId = _jobId;

        NullCheckUtil.Execute_Action(onChangeJobId, m_jobId);
    }

    public Int32 GetUnitId(Int32 _index)
    {
        return m_unitIds.GetDataFromList(_index);
    }

    public Int32[] GetUnitIds()
    {
        Int32 index = 0;
        // Returns a copy, so changing the array leaves the model untouched.
        Int32[] ret = new Int32[m_unitIds.Count];
        foreach (var unit in m_unitIds)
        {
            ret[index] = unit;
            ++index;
        }
        return ret;
    }

    /// <summary>
    /// 指定したインデックスにユニットのIDをセットします。
    /// IDに0を設定するとその部分を空白にします。
    /// </summary>
    public Int32 SetUnitId(Int32 _index, Int32 _unitId)
    {
        if (_index < 0)
        {
            return 0;
        }

        // Pads with zeros so the index exists: a count of 3 and an index of 5 adds 3 zeros. The
        // padding stays even if the unit is then rejected.
        if (_index >= m_unitIds.Count)
        {
            for (Int32 i = 0, num = _index - m_unitIds.Count + 1; i < num; i++)
            {
                m_unitIds.Add(0);
            }
        }

        if (_unitId > 0)
        {
            if (!DB.IsHavingUnit(_unitId))
            {
                return 0;
            }

            // A unit may sit in only one slot, so any slot already holding it is emptied. For
            // example, slots [7,0,9] with SetUnitId(1, 9) become [7,9,0].
            for (Int32 i = 0; i < m_unitIds.Count; ++i)
            {
                if (m_unitIds[i] == _unitId)
                {
                    m_unitIds[i] = 0;
                }
            }
        }

        // Negative ids are stored as 0, so a return of 0 means the slot was cleared; rejected
        // calls also return 0, but earlier.
        m_unitIds[_index] = _unitId < 0 ? 0 : _unitId;

        NullCheckUtil.Execute_Action(onChangeUnitId, _index, m_unitIds[_index]);

        return m_unitIds[_index];
    }

    public UserData.DeckData DecisionDeck(UserData.DeckData _baseDeckData = null)
    {
        UserData.DeckData deck = OutputDeck(_baseDeckData);
        // Without a base deck, the result becomes the stored deck and is saved. With one, only
        // that object is filled and returned.
        if (_baseDeckData == null)
        {
            DB.SetDeckJobId(deck.jobId);
            DB.SetDeckUnits(deck.unitIds);
            SaveDataManager.Set_DeckData(DB.mDeckData);
            SaveDataManager.WriteSettingData();
        }
        return deck;
    }
    private void InputDeck(UserData.DeckData _deckData)
    {
        if (_deckData == null)
        {
            return;
        }

        m_jobId = _deckData.jobId;

        if (m_jobId <= 0)
        {
            _deckData.jobId = 1;
        }

        if (!_deckData.unitIds.IsNullOrEmpty_Collection())
        {
            // List entries beyond the deck's length are left as they were.
            for (Int32 i = 0; i < _deckData.unitIds.Length; i++)
            {
                if (m_unitIds.Count <= i)
                {
                    m_unitIds.Add(0);
                }
                m_unitIds[i] = _deckData.unitIds[i];
            }
        }
    }

    private UserData.DeckData OutputDeck(UserData.DeckData _baseDeckData)
    {
        UserData.DeckData ret = null;
        if (_baseDeckData == null)
        {
            ret = new UserData.DeckData();
        }
        else
        {
            ret = _baseDeckData;
        }

        ret.jobId = m_jobId;

        if (m_jobId <= 0)
        {
            ret.jobId = 1;
        }

        Int32 count = m_unitIds.Count;
        // The array is only replaced when it is missing or too short; a longer one keeps its
        // entries past count.
        if (ret.unitIds == null || ret.unitIds.Length < count)
        {
            ret.unitIds = new int[count];
        }

        for (Int32 i = 0; i < count; ++i)
        {
            ret.unitIds[i] = m_unitIds[i];
        }


        return ret;
    }

}
