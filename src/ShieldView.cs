/*
 * Draws a shield gauge where m_gage jumps to a new fill at once while m_damage_gage trails it
 * through a SmoothNormalize. In Warning mode, Update tints m_image every frame from four colour
 * curves. UpdateHP must run every frame, either from the owner or from Update when auto_update_hp
 * is set.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// シールドビュー
/// </summary>
public class ShieldView : MonoBehaviour
{
    public enum eViewType
    {
        Normal,
        Warning,
    }

    [SerializeField]
    private Image m_image;
    [SerializeField]
    private AnimationCurve r_curve;
    [SerializeField]
    private AnimationCurve g_curve;
    [SerializeField]
    private AnimationCurve b_curve;
    [SerializeField]
    private AnimationCurve a_curve;


    [SerializeField]
    Image m_gage;

    [SerializeField]
    Image m_damage_gage;

    /// <summary>
    /// 自動でHPを更新するかどうか
    /// </summary>
    [HideInInspector]
    public bool auto_update_hp = false;

    private eViewType m_view_type;
    private SmoothNormalize m_shieldDamageSmooth = new SmoothNormalize();

    private void Awake() 
    {
        // Sets a 0.2 s wait before the trailing gauge starts moving.
        m_shieldDamageSmooth.m_wait_sec = 0.2f;
    }

    public void SetView(eViewType _eViewType)
    {
        m_view_type = _eViewType;
        // Warning sets no colour here because Update drives it each frame. Switching back to
        // Normal restores white.
        switch(_eViewType)
        {
            case eViewType.Normal:
            {
                if(m_image)
                {
                    m_image.color = Color.white;
                }
            }
            break;

            default:
            break;
        }
    }

    public void SetNormal(float _normal)
    {
        m_shieldDamageSmooth.SetTargetNormal(_normal);
        if(m_gage){
            m_gage.fillAmount = _normal;
        }
    }

    public void UpdateHP(){
        m_shieldDamageSmooth.Update();
        if(m_damage_gage != null)
        {
            m_damage_gage.fillAmount = m_shieldDamageSmooth.smoothNormalize;
        }
    }

    private void Update() 
    {
        if(auto_update_hp){
            UpdateHP();
        }


        if(!m_image)
        {
            return;
        }

        switch(m_view_type)
        {
            case eViewType.Warning:
            {
                // Real time ignores Time.timeScale, so the warning tint keeps animating while the
                // game is paused. The curves are sampled at an ever-growing time, so repetition
                // depends on their wrap mode.
                float time = Time.realtimeSinceStartup;
                m_image.color = new Color(r_curve.Evaluate(time), g_curve.Evaluate(time), b_curve.Evaluate(time), a_curve.Evaluate(time));
            }
            break;

            default:
            break;
        }
    }

    void OnDisable() {
        // Snaps the trailing gauge to its target, so a re-enabled view does not replay an old
        // catch-up motion.
        m_shieldDamageSmooth.SetStartNormal(m_shieldDamageSmooth.target_normal);
    }

}
