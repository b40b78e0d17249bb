/*
 * Shows one party slot: a unit icon loaded asynchronously and a text line for the unit's
 * correction stat. Init stores the icon data and requests the IconUnit asset. The callback clones
 * the icon once, then runs its init enumerator as a coroutine, held in m_initIconEnumerator until
 * it finishes. Holding it lets OnEnable start it later if the cell was inactive, and lets a newer
 * Init or OnDestroy stop it.
 */
using System;
using System.Collections;
using TMPro;
using UIIcon;
using UnityEngine;

public class PartyChangeUnitCell : MonoBehaviour
{
    public Action onPressChange { get; set; }

    #region Unitのアイコン
    [SerializeField]
    private Transform m_unitIconParent;

    private IconUnit m_iconUnit;
    #endregion

    #region Unitのステータス
    [SerializeField]
    private TextMeshProUGUI m_valueText;
    #endregion

    private IEnumerator m_initIconEnumerator;

    private IconUnit.IconUnitData m_iconUnitData;

    public void Init(GameData.UnitData _unitData)
    {
        Int32 unitId = _unitData == null ? 0 : _unitData.unitId;
        m_iconUnitData = new IconUnit.IconUnitData()
        {
            unitId = unitId,
            isUseAddBackground = true,
        };

        // The callback reads m_iconUnitData when it runs, so if Init is called again before the
        // asset arrives, both callbacks use the newest data.
        StaticResourcePool.GetAsync_UiIconObject("IconUnit", CreateOrInitIcon);

        UpdateStatusText(_unitData);
    }

    public void OnPressChange()
    {
        NullCheckUtil.Execute_Action(onPressChange);
    }

    private void UpdateStatusText(GameData.UnitData _unitData)
    {
        if (!m_valueText)
        {
            return;
        }

        // The text is empty when there is no unit or its correction type is None. Otherwise the
        // type's format string is filled with the unit's correction value.
        if (_unitData == null)
        {
            m_valueText.text = string.Empty;
            return;
        }

        GameClass.eUnitCorrectionType correctionType = UnitDataUtil.GetUnitCorrectionType(_unitData);
        if (correctionType == GameClass.eUnitCorrectionType.None)
        {
            m_valueText.text = string.Empty;
            return;
        }


        String formatText = StaticTextLoader.GetUnitChangeCorrectionText(correctionType);
        Single value = UnitDataUtil.GetUnitCorrectionValue(_unitData, correctionType);

        m_valueText.text = string.Format(formatText, value);
    }


    private void CreateOrInitIcon(GameObject _asset)
    {
        if (!m_iconUnit)
        {
            var iconPrefab = _asset.GetComponent<IconUnit>();
            m_iconUnit = GameObject.Instantiate(iconPrefab, m_unitIconParent);
            m_iconUnit.SetEnableButton(false);
            m_iconUnit.SetActive(true);
        }

        if (m_initIconEnumerator != null)
        {
            StopCoroutine(m_initIconEnumerator);
            m_initIconEnumerator = null;
        }

        m_initIconEnumerator = InitIcon(m_iconUnit.InitIcon(m_iconUnitData));
        // Unity cannot start a coroutine on an inactive object, so the enumerator waits for
        // OnEnable.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(m_initIconEnumerator);
        }
    }

    /// <summary>
    /// Clearing the field once the enumerator finishes stops OnEnable from starting it again.
    /// </summary>
    private IEnumerator InitIcon(IEnumerator _enumerator)
    {
        if (_enumerator == null)
        {
            m_initIconEnumerator = null;
            yield break;
        }

        yield return _enumerator;
        m_initIconEnumerator = null;
    }

    private void OnEnable()
    {
        if (m_initIconEnumerator != null)
        {
            StartCoroutine(m_initIconEnumerator);
        }
    }

    private void OnDestroy()
    {
        if (m_initIconEnumerator != null)
        {
            StopCoroutine(m_initIconEnumerator);
            m_initIconEnumerator = null;
        }

        GameObject.DestroyObject(m_iconUnit);

        m_iconUnitData = null;
    }
}
