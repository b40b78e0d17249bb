/*
 * Moves a carousel from one index to another over a set time and reports progress through
 * callbacks. Setting index, directly or through Prev/Next, clamps it, and any change restarts the
 * step timer. Update, called each frame while moving, advances time, applies the optional curve,
 * and passes progress with the old and new indices to MathUtil. The result goes to
 * cb_onChangeNormalize, and cb_onEndMove fires once the step completes.
 */
using System;
using UnityEngine;

/// <summary>
/// カルーセルを自動繰り出すクラス
/// </summary>
public class AutoScrollModel
{
    public Action cb_onEndMove { get; set; }
    public Action<float> cb_onChangeNormalize { get; set; }
    private bool m_moving;
    public bool moving { get { return m_moving; } private set { m_moving = value; } }

    /// <summary>
    /// 最大インデックス
    /// </summary>
    public int maxIndex { get; set; }
    private int m_index;
    /// <summary>
    /// Index the current step starts from; it is passed to MathUtil alongside m_index on every
    /// frame of the step.
    /// </summary>
    private int m_beforeIndex;

    /// <summary>
    /// 現在のスクロールインデックス
    /// </summary>
    public int index
    {
        get { return m_index; }
        set
        {
            // With maxIndex 5 the range is 0..4; with maxIndex 0 or 1 it is 0..0.
            var targetIndex = Mathf.Clamp( value , 0 , ( maxIndex - 1 ) <= 0 ? 0 : ( maxIndex - 1 ) );
            m_beforeIndex = m_index;
            m_index = targetIndex;
            if( m_beforeIndex != m_index )
            {
                OnUpdateIndex();
            }
        }
    }

    /// <summary>
    /// 1回の繰り出しに掛ける時間
    /// </summary>
    public float onceSec { get { return m_onceSec; } set { m_onceSec = value; } }
    float m_onceBeforeNormalize;
    float m_onceNormalize;
    float m_onceSec;

    /// <summary>
    /// 1回の繰り出しの値
    /// </summary>
    public float onceNormalize { get { return m_onceNormalize; } private set { m_onceNormalize = value; } }

    float m_sec;
    float m_normalize;
    /// <summary>
    /// 繰り出しカーブ
    /// </summary>
    public UnityEngine.AnimationCurve animationCurve { get; set; }
    /// <summary>
    /// 現在動いている値
    /// </summary>
    public float normalize { get { return m_normalize; } private set { m_normalize = value; } }

    public void Prev()
    {
        // Wraps around, e.g. index 0 with maxIndex 5 gives Repeat(-1, 5) = 4.
        index = (int)Mathf.Repeat( (float)( m_index - 1 ) , (float)maxIndex );
    }
    public void Next()
    {
        index = (int)Mathf.Repeat( (float)( m_index + 1 ) , (float)maxIndex );
    }

    private void OnUpdateIndex()
    {
        m_sec = 0.0f;
        m_onceBeforeNormalize = 0.0f;
        m_onceNormalize = 0.0f;
        moving = true;
    }
    public void Update()
    {
        if( !moving ) { return; }
        UpdateNormalize();
        Move();

        // Continues only on the frame where progress first reaches 1 after being below 1, so
        // OnEndMove runs once per step.
        if( onceNormalize < 1.0f ||
            m_onceBeforeNormalize >= onceNormalize ||
            m_onceBeforeNormalize >= 1.0f )
        {
            return;
        }

        OnEndMove();
    }
    private void UpdateNormalize()
    {
        // Elapsed time is capped at onceSec, so progress stops at 1.
        m_sec = Mathf.Clamp( m_sec + Time.deltaTime , 0 , onceSec );
        m_onceBeforeNormalize = m_onceNormalize;
        // A zero or negative duration yields 0 instead of dividing by zero.
        m_onceNormalize = Mathf.Clamp01( m_onceSec <= 0.0f ? 0.0f : m_sec / m_onceSec );
    }

    private void Move()
    {
        var curveOnceNormalize = animationCurve == null? onceNormalize: animationCurve.Evaluate( onceNormalize );
        var standardization = MathUtil.Standardization( curveOnceNormalize , m_beforeIndex , m_index );
        var newNormalize = MathUtil.Normalize( standardization , 0.0f , maxIndex );
        normalize = float.IsNaN( newNormalize ) ? 0.0f : newNormalize;

        if( cb_onChangeNormalize != null )
        {
            cb_onChangeNormalize( normalize );
        }
    }

    private void OnEndMove()
    {
        moving = false;
        if( cb_onEndMove != null )
        {
            cb_onEndMove();
        }
    }

    /// <summary>
    /// Takes effect on the next Update while moving: progress jumps from 0 to 1, so Move sets the
    /// final position and the end callback fires.
    /// </summary>
    public void SkipAnimation()
    {
        m_onceNormalize = 0.0f;
        m_onceBeforeNormalize = 0.0f;
        m_sec = onceSec;
    }
}
