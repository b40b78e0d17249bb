/*
 * Shows the combo count and fades it in and out. Every Update copies the SmoothNormalize value
 * into the CanvasGroup alpha. ForceHide and Show set start and target to the same value with no
 * wait or move time, and also set the alpha directly so the change is visible at once. StartHide
 * fades from the current value down to zero.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// Batの計の見た目の変更をおこなう系クラス
/// </summary>
public class BattleComboView : MonoBehaviour
{
    /// <summary>
    /// Int値のみのコンボ数
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI m_combo_count;

    /// <summary>
    /// 表示/非表示を滑らかに実行する
    /// </summary>
    private SmoothNormalize m_smooth_normalize = new SmoothNormalize();

    /// <summary>
    /// コンポーネント
    /// </summary>
    [SerializeField]
    private CanvasGroup m_canvas_group;

    /// <summary>
    /// 強制的に非表示にする
    /// </summary>
    public void ForceHide()
    {
        m_smooth_normalize.m_wait_sec = 0f;
        m_smooth_normalize.m_move_sec = 0f;
        m_smooth_normalize.SetStartNormal( (0f) );
        m_smooth_normalize.SetTargetNormal( (0f) );

        if (m_canvas_group)
        {
            m_canvas_group.alpha = 0;
        }
    }

    /// <summary>
    /// 非表示は演出あり
    /// </summary>
    public void StartHide()
    {
        m_smooth_normalize.m_wait_sec = 0f;
        // The move time is scaled by the current visibility. For example, from 0.5 visible it is
        // 0.5, so a partly faded counter hides in proportionally less time.
        m_smooth_normalize.m_move_sec = 1f * m_smooth_normalize.smoothNormalize;
        m_smooth_normalize.SetStartNormal(m_smooth_normalize.smoothNormalize);
        m_smooth_normalize.SetTargetNormal( (0f) );
    }

    /// <summary>
    /// 表示を強制的に設定する
    /// </summary>
    public void Show()
    {
        m_smooth_normalize.m_wait_sec = 0f;
        m_smooth_normalize.m_move_sec = 0f;
        m_smooth_normalize.SetStartNormal( (1f) );
        m_smooth_normalize.SetTargetNormal( (1f) );

        if (m_canvas_group)
        {
            m_canvas_group.alpha = 1;
        }
    }

    /// <summary>
    /// コンボ表示
    /// </summary>
    public void SetCombo(int _combo)
    {
        if(!m_combo_count) { return; }

        m_combo_count.text = _combo.ToString();
    }

    /// <summary>
    /// Runs every frame, so the alpha always follows the smoothed value, including after ForceHide
    /// or Show.
    /// </summary>
    private void Update()
    {
        m_smooth_normalize.Update();

        if (m_canvas_group)
        {
            m_canvas_group.alpha = m_smooth_normalize.smoothNormalize;
        }
    }

}
