/*
 * Shows the scout-chance prompt, whose text is a common text template filled with the enemy name,
 * and exposes the select view's press callback as onSelect. When the select view is missing, the
 * getter returns null and the setter does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

public class BattleScoutChanceUI : MonoBehaviour
{
    [SerializeField]
    SelectView m_selectView;
    [SerializeField]
    TextMeshProUGUI m_contentText;

    static readonly string CONTENT_TEMPLATE_NAME = "BattleScoutChanceUI";
    public Action<bool> onSelect
    {
        get
        {
            return m_selectView == null ? null : m_selectView.onPress;
        }
        set
        {
            if(m_selectView == null) {
                return;
            }
            m_selectView.onPress = value;
        }
    }
    public void SetEnemyName(string _enemyName)
    {
        if(!m_contentText) {
            return;
        }
        string template = StaticTextLoader.GetCommonText(CONTENT_TEMPLATE_NAME);
        // The enemy name fills placeholder {0} of the template.
        m_contentText.text = string.Format(template, _enemyName);
    }

    public void Ready()
    {
        if(!m_selectView) {
            return;
        }
        m_selectView.Ready();
    }
}
