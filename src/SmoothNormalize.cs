/*
 * Eases a value from a start to a target in two phases. After a target change, Update first counts
 * m_wait_sec, then moves linearly over m_move_sec, and smoothNormalize reports the current blend.
 * A new target during the wait restarts the wait; during the move, the current blend becomes the
 * new start. Update must be called every frame to advance.
 */
using UnityEngine;

/// <summary>
/// 滑らかにノーマライズを変化させる奴
/// </summary>
public class SmoothNormalize
{

    private float m_target_normal = 0;
    public float target_normal
    {
        get
        {
            return m_target_normal;
        }
    }
    private float m_start_normal = 0;
    public float start_normal
    {
        get
        {
            return m_start_normal;
        }
    }
    private float m_moving_sec = 0;

    private float m_waiting_sec = 0;

    public float m_move_sec = 0.3f;

    /// <summary>
    /// 変化時の待機時間
    /// </summary>
    public float m_wait_sec = 1;

    private bool m_is_moving = false;

    /// <summary>
    /// 正規化された移動時間
    /// </summary>
    private float normalize
    {
        get
        {
            // A zero move time counts as fully moved, so the value jumps straight to the target.
            return m_move_sec == 0 ? 1 : Mathf.Clamp01(m_moving_sec / m_move_sec);
        }
    }

    public float smoothNormalize
    {
        get
        {
            if (m_target_normal == m_start_normal)
            {
                return m_target_normal;
            }

            // With start 1, target 0.4 and 0.15 s of a 0.3 s move, this gives 1 + (−0.6 × 0.5) =
            // 0.7.
            return m_start_normal + (m_target_normal - m_start_normal) * normalize;
        }
    }

    public void SetStartNormal(float _normal)
    {
        m_start_normal = _normal;

        m_is_moving = false;
        m_moving_sec = 0;
        m_waiting_sec = 0;
    }

    public void Update()
    {
        // Within 0.001 the motion counts as finished and the timers stop advancing.
        if (Mathf.Abs(m_start_normal - m_target_normal) <= 0.001)
        {
            return;
        }

        if (m_is_moving)
        {
            m_moving_sec = Mathf.Clamp(m_moving_sec + Time.deltaTime, 0, m_move_sec);
        }
        else
        {
            // With no wait configured, the state switches to moving, and motion begins on the next
            // Update.
            if(m_wait_sec == 0)
            {
                m_is_moving = true;
                return;
            }
            m_waiting_sec = Mathf.Clamp(m_waiting_sec + Time.deltaTime, 0, m_wait_sec);

            if (m_waiting_sec / m_wait_sec >= 1)
            {
                m_is_moving = true;
            }
        }
    }

    /// <summary>
    /// ターゲットのノーマライズ
    /// </summary>
    public void SetTargetNormal(float _normal)
    {
        if (m_is_moving)
        {
            // Capturing the current blend makes the next motion continue from the value shown,
            // rather than from the old start.
            m_start_normal = smoothNormalize;

            m_is_moving = false;
            m_moving_sec = 0;
            m_waiting_sec = 0;
        }
        else
        {
            //待機状態のときの変化は移動開始時間を伸ばす
            m_waiting_sec = 0;
        }

        m_target_normal = _normal;
    }
}
