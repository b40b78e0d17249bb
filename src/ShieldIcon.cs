/*
 * Shows a shield gauge fill, front and back images and a power number, and plays up/down effects
 * from a pool of ShieldIconEffView copies. The Load coroutine must finish before OnUpPower or
 * OnDownPower. It loads the "Eff_ShieldIcon" prefab, keeps a hidden clone as the template, and
 * then pre-creates four pooled instances from it. GetFreeEffShield reuses an instance whose
 * isEnable is false and grows the pool when none is free.
 */
using TMPro;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class ShieldIcon : MonoBehaviour 
{
    private static readonly Color SHIELD_DISABLE_FRONT = new Color32(0x33,0x2b,0x1d,0xff);
    private static readonly Color SHIELD_ENABLED_FRONT = new Color32(0xff,0xff,0xff,0xff);

    [SerializeField]
    private Image m_shield_icon_gage;

    [SerializeField]
    private Image m_shield_icon_front;

    [SerializeField]
    private Image m_shield_icon_back;

    [SerializeField]
    private TextMeshProUGUI m_shield_power_text;

    private ShieldIconEffView    m_original_eff;

    private List<ShieldIconEffView> m_shield_icon_eff_pool = new List<ShieldIconEffView>();


    public IEnumerator Load()
    {
        var que = new ResourceManager.ResourceLoadQue<ShieldIconEffView>("Prefabs", "Eff_ShieldIcon", (ShieldIconEffView _view) =>
        {
            // The template stays inactive and serves only as the source for CreateEffShield
            // clones.
            m_original_eff = GameObject.Instantiate(_view, transform);
            m_original_eff.gameObject.SetActive(false);
        });
        Singleton<ResourceManager>.Instance.Load(que);
        while (!que.isDone)
        {
            yield return null;
        }

        // Four instances are created in advance. More are added on demand, and none are ever
        // removed.
        const int INIT_COUNT = 4;
        for(int i = 0; i < INIT_COUNT; ++i)
        {
            CreateEffShield();
        }

    }


    public void UpdateShieldIcon(float _normalize_shield, float _shield_power)
    {
        if(m_shield_icon_gage != null)
        {
            m_shield_icon_gage.fillAmount = _normalize_shield;
        }

        if(m_shield_icon_front != null)
        {
            // Every update sets the enabled colour and shows the back image, whatever the values
            // passed in.
            m_shield_icon_front.color = SHIELD_ENABLED_FRONT;
        }
        
        if(m_shield_icon_back != null)
        {
            m_shield_icon_back.gameObject.SetActive(true);
        }
        

        if(m_shield_power_text != null)
        {
            // Rounds up, so 2.1 shows "3" and 0.2 shows "1".
            m_shield_power_text.text = Mathf.CeilToInt(_shield_power).ToString();
        }
    }

    /// <summary>
    /// 倍率上昇時
    /// </summary>
    public void OnUpPower()
    {
        ShieldIconEffView eff_shield = GetFreeEffShield();
        eff_shield.OpenUp();
    }

    /// <summary>
    /// 倍率低下時
    /// </summary>
    public void OnDownPower()
    {
        ShieldIconEffView eff_shield = GetFreeEffShield();
        eff_shield.OpenDown();
    }
    private ShieldIconEffView GetFreeEffShield()
    {
        // Returns the first inactive instance, or null when all are playing.
        ShieldIconEffView eff_shield = m_shield_icon_eff_pool.Find(_shield => !_shield.isEnable);
        if (eff_shield == null)
        {
            eff_shield = CreateEffShield();
        }
        return eff_shield;
    }

    private ShieldIconEffView CreateEffShield()
    {
        // Clones m_original_eff, which is set only once Load's resource callback has run.
        ShieldIconEffView eff_shield = GameObject.Instantiate(m_original_eff, transform);
        m_shield_icon_eff_pool.Add(eff_shield);
        eff_shield.gameObject.SetActive(false);
        return eff_shield;
    }

}
