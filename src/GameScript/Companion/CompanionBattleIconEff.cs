/*
 * Exposes the effect's Animator, cached on first access, and every frame passes
 * skill_icon_eff_alpha to onChangeAlpha. CompanionBattleIcon uses this to copy the value onto its
 * skill icons.
 */
using UnityEngine;

public class CompanionBattleIconEff : MonoBehaviour
{
    public System.Action<float> onChangeAlpha;
    public float skill_icon_eff_alpha;
    //================================================================================
    //パーティアイコンのアニメション
    Animator m_animator;
    public Animator animator
    {
        get
        {
            // Looked up once and reused on later accesses.
            if (m_animator == null)
            {
                m_animator = GetComponent<Animator>();
            }
            return m_animator;
        }
    }
    //================================================================================
    void Update()
    {
        NullCheckUtil.Execute_Action(onChangeAlpha, skill_icon_eff_alpha);
    }
}
