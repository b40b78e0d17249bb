/*
 * Draws one grid row from a UnitChangeListCellData. UpdateContent sets the row height from the
 * data, sets the label text, rebinds the icons, and then shows either the label container or the
 * icon container. Icon objects are cloned lazily from a template, which Start hides, and they are
 * reused each time the cell is rebound. A press maps the icon's slot index back to a unit ID and
 * calls the row's onPressIcon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UIIcon;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class UnitChangeListScrollCell : DataScrollCell
{
    [SerializeField] private Transform m_iconParent;
    [SerializeField] private ChangeUnitIconCell m_iconOriginal;

    [SerializeField] private Transform m_labelParent;
    [SerializeField] private TextMeshProUGUI m_labelText;

    private List<ChangeUnitIconCell> m_unitIcons = new List<ChangeUnitIconCell>();  
    private UnitChangeListCellData m_cellData;
    
    private RectTransform m_rectTransform;

    private RectTransform rectTransform
    {
        get
        {
            if (m_rectTransform == null)
            {
                m_rectTransform = this.transform as RectTransform;
            }

            return m_rectTransform;
        }
    }

    private bool m_labelActive;

    private void Start()
    {
        if (m_iconOriginal)
        {
            m_iconOriginal.gameObject.SetActive(false);
        }
    }

    public override void UpdateContent(params object[] _objects)
    {
        m_cellData = NullCheckUtil.GetDataFromObjectArray<UnitChangeListCellData>(_objects);

        // The height comes from the cell data; the x size delta is left at 0.
        rectTransform.sizeDelta = new Vector2(0, m_cellData.height);

        // The label step must run first, because it sets m_labelActive, which
        // UpdateActiveLabelOrIcons reads.
        UpdateLabelText();
        UpdateIcons();
        UpdateActiveLabelOrIcons();

        base.UpdateContent(_objects);
    }

    /// <summary>
    /// Clones a new icon only when the pool is smaller than the slot count, so rebinding reuses the
    /// existing icons.
    /// </summary>
    private void UpdateIcons()
    {
        for (var i = 0; i < m_cellData.unitIconCount; i++)
        {
            var checkIndex = i;
            
            if (m_unitIcons.Count <= i)
            {
                m_unitIcons.Add(Instantiate(m_iconOriginal,m_iconParent));
            }

            CreateOrInitIcon(checkIndex);
        }
    }

    private void CreateOrInitIcon(int _index)
    {
        var index = _index;

        var unitId = GetUnitIdByIndex(index);
        // Only positive IDs found in usingUnitIds are marked in use, so empty slots (-1) and ID 0
        // never are.
        var isUsing = unitId > 0 && !m_cellData.usingUnitIds.IsNullOrEmpty_Collection() &&
                      m_cellData.usingUnitIds.Contains(unitId);
       
        var iconData = new IconUnit.IconUnitData
        {
            unitId = GetUnitIdByIndex(index), 
            isUseForDeckChange = true,
            isUsing = isUsing
        };
        
        InitIcon(index, iconData);
    }

    private void InitIcon(int _index, IconUnit.IconUnitData _iconUnitData)
    {
        var index = _index;

        // Captures the local copy of the index, and is reassigned on every rebind so the press
        // reads the row's current data.
        m_unitIcons[index].onPress = () => IconPressCallBack(index);
        m_unitIcons[index].Init(_iconUnitData);
    }

    private void OnDestroy()
    {
        for (var i = 0; i < m_unitIcons.Count; i++)
        {
            if (m_unitIcons[i] != null)
            {
                m_unitIcons[i].IconDispose();
                DestroyObject(m_unitIcons[i]);
                m_unitIcons[i] = null;
            }
        }

        m_unitIcons.Clear();
    }

    /// <summary>
    /// Returns 0 when no data is bound yet.
    /// </summary>
    private int GetUnitIdByIndex(int _index)
    {
        if (m_cellData == null)
        {
            return 0;
        }

        return m_cellData.unitIds.GetDataFromList(_index);
    }

    private void IconPressCallBack(int _index)
    {
        if (m_cellData == null)
        {
            return;
        }

        if (m_cellData.unitIds == null)
        {
            return;
        }

        // Ignores presses on slots beyond the row's ID array.
        if (m_cellData.unitIds.Length <= _index)
        {
            return;
        }

        NullCheckUtil.Execute_Action(m_cellData.onPressIcon, GetUnitIdByIndex(_index));
    }

    private void UpdateLabelText()
    {
        var text = m_cellData == null ? string.Empty : m_cellData.label;

        // A null or empty label makes this an icon row.
        m_labelActive = !string.IsNullOrEmpty(text);

        if (!m_labelText)
        {
            return;
        }

        if (m_labelText.text == text)
        {
            return;
        }

        m_labelText.text = text;
    }

    private void UpdateActiveLabelOrIcons()
    {
        if (m_labelParent && m_labelParent.gameObject.activeSelf != m_labelActive)
        {
            m_labelParent.gameObject.SetActive(m_labelActive);
        }

        // Returns early when the icon container already has the opposite state to the label, which
        // is its correct state.
        if (!m_iconParent || m_iconParent.gameObject.activeSelf != m_labelActive)
        {
            return;
        }

        m_iconParent.gameObject.SetActive(!m_labelActive);
    }
}
