/*
 * Flashes a sprite to a hit colour and fades it back to white over m_length_sec, restarting from
 * the full hit colour when another hit arrives mid-fade. StartHitAnim stores, for each channel,
 * the distance from the hit colour to 1 and resets smooth to run from 0 to 1. Update blends with
 * smooth.smoothNormalize each frame.
 */
using UnityEngine;

public class SpriteRendererHitColorAnim : MonoBehaviour
{
	/// <summary>
	/// ダメージを受けた時に、色変えすごく早くし、その後ゆっくりもとに戻す演出
	/// SmoothNormalizeを使う事により、この場合アニメ中にもう１ダメージ喰らうと
	/// 再度やられてた時の色になって戻っていくように
	/// 
	/// 修正が楽なようにAwakeとStartに分けるのをやめる
	/// </summary>
    [SerializeField] private Color m_color;
    [SerializeField] private SpriteRenderer m_sprite;

    [SerializeField] private float m_length_sec = 0.1f;

    private float m_r;
    private float m_g;
    private float m_b;
    private float m_a;
    
    private bool is_value_setted;

    private SmoothNormalize smooth = new SmoothNormalize();

    void Awake()
    {
        // Skips the white defaults when StartHitAnim has already run.
        if (is_value_setted) return;

        smooth.SetStartNormal(1);
        smooth.SetTargetNormal(1);
        m_r = 1.0f;
        m_g = 1.0f;
        m_b = 1.0f;
        m_a = 1.0f;

        is_value_setted = true;
    }

    void StartHitAnim()
    {
        m_r = 1.00f - m_color.r;
        m_g = 1.00f - m_color.g;
        m_b = 1.00f - m_color.b;
        m_a = 1.00f - m_color.a;
        smooth.m_wait_sec = 0f;
        smooth.m_move_sec = m_length_sec;
        smooth.SetStartNormal(0); // ヒット色の状態
        smooth.SetTargetNormal(1); // 通常色に
        is_value_setted = true;
    }
    
    void Update()
    {
        smooth.Update();

        // Example: a hit red of 0.2 gives m_r 0.8, so red is 0.2 at the start and 1.0 at the end.
        // Alpha uses Repeat(n*2, 1): it climbs from the hit alpha toward 1 by half-way, then drops
        // back and climbs again.
        m_sprite.color = new Color(
            m_color.r + m_r * smooth.smoothNormalize,
            m_color.g + m_g * smooth.smoothNormalize,
            m_color.b + m_b * smooth.smoothNormalize,
            m_color.a + m_a * Mathf.Repeat(smooth.smoothNormalize * 2, 1)
            );
        // Forces plain white once the blend is done.
        if (smooth.smoothNormalize >= 1)
        {
            m_sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
    }
}
