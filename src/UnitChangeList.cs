/*
 * Builds the rows of a scrolling unit-picking grid and hands them to a DataScroll. Init sets each
 * row's height to the width of m_widthGetTarget divided by the four icons per row. UpdateViewData
 * then takes grouped unit data from DB, grouped by number range, correction type or skill
 * category. For each group it adds a label row, followed by rows of up to four unit IDs, with
 * empty slots set to -1. While building, it counts every listed unit and the units that
 * DB.IsHavingUnit accepts, for the "have / total" text. A press on any icon comes back through
 * OnPressIcon to onSelectUnit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;


public class UnitChangeList : MonoBehaviour
{
    [SerializeField] private DataScroll m_dataScroll;
    [SerializeField] private ScrollRect m_scrollRect;
    [SerializeField] private RectTransform m_widthGetTarget;
    [SerializeField] private TextMeshProUGUI m_countText;
    
    private static readonly Dictionary<GameClass.eUnitCorrectionType, string[]> CORRECTION_LABEL_DATA = new Dictionary<GameClass.eUnitCorrectionType, string[]>
    {
        {
            GameClass.eUnitCorrectionType.None, new[]
            {
                "SortLabel_UnitCorrection", "None"
            }
        },
        {
            GameClass.eUnitCorrectionType.Atk, new[]
            {
                "SortLabel_UnitCorrection", "Atk"
            }
        },
        {
            GameClass.eUnitCorrectionType.Hp, new[]
            {
                "SortLabel_UnitCorrection", "Hp"
            }
        },
        {
            GameClass.eUnitCorrectionType.Def, new[]
            {
                "SortLabel_UnitCorrection", "Def"
            }
        }
    };

    private static readonly Dictionary<GameClass.eTypeSkillCategory, string[]> TYPE_CATEGORY_LABEL_DATA = new Dictionary<GameClass.eTypeSkillCategory, string[]>
    {
        {
            GameClass.eTypeSkillCategory.None, new[]
            {
                "SortLabel_UnitCategoryType", "None"
            }
        },
        {
            GameClass.eTypeSkillCategory.Damage, new[]
            {
                "SortLabel_UnitCategoryType", "Damage"
            }
        },
        {
            GameClass.eTypeSkillCategory.Heal, new[]
            {
                "SortLabel_UnitCategoryType", "Heal"
            }
        },
        {
            GameClass.eTypeSkillCategory.Buff, new[]
            {
                "SortLabel_UnitCategoryType", "Buff"
            }
        },
        {
            GameClass.eTypeSkillCategory.Other, new[]
            {
                "SortLabel_UnitCategoryType", "Other"
            }
        }
    };
    
    public Action<int> onSelectUnit { get; set; }
    private int[] m_usingUnitIds;
    
    private int m_unitCount;
    private int m_maxUnitCount;

    private const string UNIT_COUNT_FORMAT = "{0} / {1}";

    public void Init(GameClass.eUnitSortType _unitSortType, int[] _usingUnitIds = null)
    {
        m_usingUnitIds = _usingUnitIds;
        
        // Integer division, so a 810-wide target gives rows 202 high; the value is reused as the
        // height of label rows and icon rows alike.
        m_onceSize = (int)(m_widthGetTarget.rect.width / unitLineCount);
        
        // Must run before m_dataScroll.Init, because it refills m_cellDatas, which that call
        // consumes.
        UpdateViewData(_unitSortType);
        m_dataScroll.Init(m_cellDatas);

        if (m_countText)
        {
            // Reads the counters that UpdateViewData has just recomputed, so this has to come
            // after that call.
            m_countText.text = string.Format(UNIT_COUNT_FORMAT, m_unitCount, m_maxUnitCount);
        }
    }

    private void UpdateViewData(GameClass.eUnitSortType _unitSortType = GameClass.eUnitSortType.Num)
    {
        // Cleared so that calling Init again rebuilds the list instead of appending to it.
        m_cellDatas.Clear();

        m_maxUnitCount = 0;
        m_unitCount = 0;

        // One shared buffer for every row; CreateCellData copies it, so it can be refilled after
        // each row is added.
        var changeIds = new int[unitLineCount];
        ResetChangeIds(changeIds);
        
        // Counts units placed across all groups, not groups, so it is zero only until the first
        // unit is written.
        var index = 0;

        var unitGrouping = ListFilteredList(_unitSortType);
        // Materialises the lazy LINQ grouping once, so that counting the groups and iterating them
        // do not run the query twice.
        var unitGroupingArray = unitGrouping as IGrouping<int, GameData.UnitData>[] ?? unitGrouping.ToArray();
        var allGroupCount = unitGroupingArray.Count();
        foreach (var group in unitGroupingArray)
        {
            var ids = 0;

            var isFirstGroup = index == 0;
            var label = GetGroupLabel(group.Key, _unitSortType, isFirstGroup, index + 1 >= allGroupCount, group.Count());
            // At this point the buffer is always all -1, because it starts reset and every flush
            // resets it, so the label row carries no icons.
            m_cellDatas.Add(CreateCellData(label, changeIds, m_onceSize));
            // In the first group, slot 0 gets ID 0 and units start at slot 1; five units give rows
            // [0,a,b,c] and [d,e,-1,-1].
            if (isFirstGroup)
            {
                changeIds[ids] = 0;
                ids++;
            }

            foreach (var unitData in group)
            {
                m_maxUnitCount++;
                
                var unitId = GetUnitId(unitData);
                if (DB.IsHavingUnit(unitId))
                {
                    m_unitCount++;
                }

                changeIds[ids] = unitId;
                ids++;
                index++;
                // Only a full row of four slots is flushed here; a partial row waits for the end
                // of the group.
                if (ids < unitLineCount)
                {
                    continue;
                }

                CreateAndSetCellDataAndResetIds(changeIds);
                ids = 0;
            }

            // If the group ended exactly on a row boundary, the buffer is already flushed and
            // reset, so no extra row is added.
            if (ids <= 0)
            {
                continue;
            }

            CreateAndSetCellDataAndResetIds(changeIds);
            ids = 0;
        }

        // With no units at all, a single row [0,-1,-1,-1] is still produced below the labels.
        if (index <= 0)
        {
            changeIds[0] = 0;
            CreateAndSetCellDataAndResetIds(changeIds);
        }
    }

    /// <summary>
    /// In Num mode the group key is a bucket number; key 2 gives "200 - 299", or "200 - 204" when
    /// it is treated as the last group with 5 units. In the other modes the key is cast back to its
    /// enum, and that enum's pair of text keys is passed to StaticTextLoader.
    /// </summary>
    private string GetGroupLabel(int _group, GameClass.eUnitSortType _unitSortType, bool _isFirstGroup, bool _isLastGroup, int _groupUnitCount)
    {
        switch (_unitSortType)
        {
            case GameClass.eUnitSortType.Num:
            {
                var start = _group * m_onceCutCellCount;
                return start + " - " + (_isLastGroup ? (start + _groupUnitCount - 1) : (start + m_onceCutCellCount - 1));
            }
            case GameClass.eUnitSortType.StatusValue:
                return StaticTextLoader.GetBranchText(CORRECTION_LABEL_DATA.GetDataFromDictionary(
                    (GameClass.eUnitCorrectionType)_group));
            case GameClass.eUnitSortType.SkillType:
                return StaticTextLoader.GetBranchText(TYPE_CATEGORY_LABEL_DATA.GetDataFromDictionary(
                    (GameClass.eTypeSkillCategory)_group));
            default:
                throw new ArgumentOutOfRangeException("_unitSortType", _unitSortType, null);
        }
    }

    private int GetUnitId(GameData.UnitData _unitData)
    {
        // A null entry becomes -1, the same marker used for an empty slot.
        return _unitData == null ? -1 : _unitData.unitId;
    }

    /// <summary>
    /// The row is copied before the reset, so the added row keeps the IDs while the buffer returns
    /// to -1.
    /// </summary>
    private void CreateAndSetCellDataAndResetIds(int[] _unitIds)
    {
        m_cellDatas.Add(CreateCellData(null, _unitIds, m_onceSize));
        ResetChangeIds(_unitIds);
    }

    private void ResetChangeIds(int[] _ids)
    {
        for (var i = 0; i < unitLineCount; i++)
        {
            _ids[i] = -1;
        }
    }

    /// <summary>
    /// Vertical 1 is the top of a Unity ScrollRect; a missing scroll rect is silently skipped.
    /// </summary>
    public void ResetScrollPosition()
    {
        if (!m_scrollRect)
        {
            return;
        }

        m_scrollRect.normalizedPosition = new Vector2(1, 1);
    }

    /// <summary>
    /// Four icons per row; this also serves as the divisor of the row height in Init.
    /// </summary>
    private static readonly int unitLineCount = 4;

    private int m_onceSize;

    private void OnPressIcon(int _unitId)
    {
        Debug.Log("ユニットID " + _unitId + " が押されました。");
        NullCheckUtil.Execute_Action(onSelectUnit, _unitId);
    }

    /// <summary>
    /// Copies the first four IDs so that each row owns its array and is not changed by later reuse
    /// of the shared buffer.
    /// </summary>
    private UnitChangeListCellData CreateCellData(string _labelText, int[] _unitIds, int _height)
    {
        var ids = new int[unitLineCount];
        Array.Copy(_unitIds, ids, unitLineCount);

        var data = new UnitChangeListCellData
        {
            label = _labelText, unitIds = ids, height = _height, unitIconCount = unitLineCount,
            onPressIcon = OnPressIcon, usingUnitIds = m_usingUnitIds
        };

        return data;
    }

    private List<CellData> m_cellDatas = new List<CellData>();
    /// <summary>
    /// Number-range bucket size, shared by the grouping in GetNumFilterList and the range labels in
    /// GetGroupLabel.
    /// </summary>
    private int m_onceCutCellCount = 100;

    /// <summary>
    /// Picks the DB query that matches the sort mode; each query returns int-keyed groups, so
    /// GetGroupLabel can treat them all alike.
    /// </summary>
    private IEnumerable<IGrouping<int, GameData.UnitData>> ListFilteredList(
        GameClass.eUnitSortType _unitSortType = GameClass.eUnitSortType.Num)
    {
        switch (_unitSortType)
        {
            case GameClass.eUnitSortType.Num:
                return GetNumFilterList();
            case GameClass.eUnitSortType.StatusValue:
                return GetStatusValueFilterList();
            case GameClass.eUnitSortType.SkillType:
                return GetSkillColorFilterList();
            default:
                throw new ArgumentOutOfRangeException("_unitSortType", _unitSortType, null);
        }
    }

    private IEnumerable<IGrouping<int, GameData.UnitData>> GetNumFilterList()
    {
        return DB.mUnitData.Sort_OrderNumGroup(m_onceCutCellCount);
    }

    private IEnumerable<IGrouping<int, GameData.UnitData>> GetStatusValueFilterList()
    {
        return DB.mUnitData.Sort_OrderCorrectionIntValue();
    }

    private IEnumerable<IGrouping<int, GameData.UnitData>> GetSkillColorFilterList()
    {
        return DB.mUnitData.Sort_OrderSkillColorInt();
    }
}
