/*
 * Animates one dropped battle item. Load first fills a static pool of sprites and tail effects.
 * StartEff then flies the item from its start point to its landing point along two Bézier curves,
 * and MoveTo flies it along one curve to a new point. Each frame, Update advances a timer at 100
 * units per second, turns it into a 0–1 progress value, scales the item, places it on the active
 * curve and keeps a shadow under it. When progress reaches 1 it raises onEndMove, and mEndBufferMs
 * units later onEndEff; the owner decides what happens next.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleDropItemView : MonoBehaviour {

    public enum eState
    {
        None,
        Drop,
        MoveTo,
    }

    /// <summary>
    /// Height of the first curve's raised control point above the start point, in local units; the
    /// manager overwrites this and the next two fields before each StartEff.
    /// </summary>
    [HideInInspector]
    public float drop_half_offset_y = 3f;

    /// <summary>
    /// Rise added to one control point of the second drop curve, near the landing point.
    /// </summary>
    [HideInInspector]
    public float drop_half_offset_y_sub = 0.4f;

    /// <summary>
    /// Rise added to one control point of the MoveTo curve, at its midpoint.
    /// </summary>
    [HideInInspector]
    public float move_half_offset_y = 3f;

    [HideInInspector]
    public float viewer_scale_max_length = 200f;

    [SerializeField]
    Transform m_scale_pivot;
    [SerializeField]
    SpriteRenderer m_renderer;
    [SerializeField]
    SpriteRenderer m_shadow_renderer;
    [SerializeField]
    Image m_image;
    [SerializeField]
    Image m_shadow_image;

    public System.Action<BattleDropItemView> onEndMove;
    public System.Action<BattleDropItemView> onEndEff;

    /// <summary>
    /// Shared by every instance, keyed by texture_id and tail_effect_id; Load fills them and UnLoad
    /// empties them for all views at once.
    /// </summary>
    static ResourcePool<int, Sprite> m_sprite_pool = new ResourcePool<int, Sprite>();
    static ResourcePool<int, ParticleSystem> m_eff_obj_pool = new ResourcePool<int, ParticleSystem>();

    /// <summary>
    /// One list of four control points per curve segment, indexed in step with max_normals.
    /// </summary>
    List<List<Vector3>> local_move_points = new List<List<Vector3>>();
    /// <summary>
    /// Progress thresholds at which each curve segment ends; GetActiveMovePointKey picks the first
    /// threshold above the current progress.
    /// </summary>
    List<float> max_normals = new List<float>();

    ParticleSystem m_eff;
    Vector3 m_local_start;
    Vector3 m_local_end;

    bool m_is_enabled = false;
    bool m_is_ended_move = false;
    bool m_is_ended_eff_move = false;
    public bool IsEnabled { get { return m_is_enabled; } }

    /// <summary>
    /// Progress of the current flight from 0 to 1, derived from mSumMs / mMaxMs.
    /// </summary>
    protected float mNormalize = 1f;
    /// <summary>
    /// Flight length in timer units; the timer gains 100 units per second of frame time, so 70
    /// means 0.7 s.
    /// </summary>
    protected int mMaxMs = 20;
    /// <summary>
    /// Extra units waited after the flight ends before onEndEff fires; 50 is half a second.
    /// </summary>
    protected int mEndBufferMs = 50;
    protected int mSumMs = 0;
    protected int mBeforeMs = 0;
    /// <summary>
    /// Sub-unit remainder of the timer, carried between frames so that fractions of a unit are not
    /// lost.
    /// </summary>
    float mSumMsFraction = 0f;
    protected float mScale = 1f;

    eState m_state = eState.None;

    /// <summary>
    /// Queues each drop's sprite and tail effect into the shared pools; file names pad ids to six
    /// digits, so texture id 12 loads "BattleDropTexture_000012". Poll IsLoaded until it returns
    /// true before calling StartEff.
    /// </summary>
    public static void Load(BattleDrop[] _targetDrops)
    {
        if (_targetDrops == null)
        {
            return;
        }
        foreach (var d in _targetDrops)
        {
            // アイテムの画像の読み込み
            m_sprite_pool.Load_Add(d.texture_id, "image/Battle/BattleDropTexture", "BattleDropTexture_" + d.texture_id.ToString("000000"));
            // エフェクトの読み込み
            m_eff_obj_pool.Load_Add(d.tail_effect_id, "Prefabs/DropTailEffect", "DropTailEffect_" + d.tail_effect_id.ToString("000000"));
        }
    }

    public static void UnLoad()
    {
        m_sprite_pool.UnLoad();
        m_eff_obj_pool.UnLoad();
    }

    public static bool IsLoaded()
    {
        return (m_sprite_pool.IsLoaded() && m_eff_obj_pool.IsLoaded());
    }
    /// <summary>
    /// Reports the sprite renderer's world bounds when a renderer is assigned, otherwise the UI
    /// image's rect size, or zero when the view has neither.
    /// </summary>
    public Vector2 GetSize()
    {
        if (!m_renderer)
        {
            if (!m_image)
            {//　何も無い
                return Vector2.zero;
            }
            return m_image.rectTransform.rect.size;
        }

        if (!m_renderer)
        {
            return Vector2.zero;
        }
        return m_renderer.bounds.size;
    }

    Transform m_local_transform;
    /// <summary>
    /// Caches transform on first use for the per-frame position writes.
    /// </summary>
    Transform local_transform
    {
        get
        {
            if (m_local_transform == null)
            {
                m_local_transform = transform;
            }
            return m_local_transform;
        }
    }

    public eState getState { get { return m_state; } }

    /// <summary>
    /// Starts the Drop flight. The sprite and effect arrive through pool callbacks that may run
    /// after this method returns, while the timer and curves are set up at once.
    /// </summary>
    public void StartEff(BattleDrop _battleDrop, Vector3 _local_start, Vector3 _local_end)
    {
        m_sprite_pool.GetAsync(_battleDrop.texture_id,
            (_sp) =>
            {
                // The sprite renderer takes precedence; the UI image gets the sprite only when
                // there is no renderer.
                if (m_renderer)
                {
                    m_renderer.sprite = _sp;
                }
                else if (m_image)
                {
                    m_image.sprite = _sp;
                }
            });
        // 見た目エフェクトの生成
        m_eff_obj_pool.GetAsync(_battleDrop.tail_effect_id,
            (eff) =>
            {
                // エフェクトを生成
                if(m_eff)
                {
                    // A view reused from the pool still holds the effect from its last drop, so
                    // that effect is destroyed before the new one is made.
                    Destroy(m_eff.gameObject);
                    m_eff = null;
                }
                if (eff != null)
                {
                    // Parented to the scale pivot, so the tail effect follows the pivot's scale
                    // set in Update.
                    m_eff = Instantiate(eff, m_scale_pivot);

                    List<Renderer> renderers = TransformUtil.FindComponentsInChildrenWithSelf<Renderer>(m_eff.transform, true);
                    if (renderers != null)
                    {
                        // Each particle renderer takes the enclosing canvas's sorting order and
                        // layer so that it draws alongside the canvas's UI.
                        Canvas canvas = this.GetComponentInParent<Canvas>();
                        if (canvas)
                        {
                            foreach (var r in renderers)
                            {
                                r.sortingOrder = canvas.sortingOrder;
                                r.gameObject.layer = canvas.gameObject.layer;
                            }
                        }
                    }

                    m_eff.gameObject.SetActive(true);
                }
            });

        m_local_start = _local_start;
        m_local_end = _local_end;
        // A non-positive scale from data falls back to 1.
        mScale = _battleDrop.scale <= 0 ? 1 : _battleDrop.scale;

        // 終了フラグ
        m_is_ended_move = false;
        m_is_ended_eff_move = false;

        // 時間
        mNormalize = 0f;
        mBeforeMs = 0;
        mSumMs = 0;
        // 70 units is 0.7 s at the timer rate.
        mMaxMs = 70;

        local_transform.localPosition = _local_start;

        // 座標リスト
        local_move_points.Clear();
        // 座標遷移値
        max_normals.Clear();

        // The drop path uses two curves: segment 0 runs while progress is below 0.4, and segment 1
        // runs from 0.4 to 0.8, whose lower bound is the sum of the earlier thresholds. The third
        // threshold, 1, has no point list of its own.
        local_move_points.Add(GetFirstMovePoints());
        max_normals.Add(0.4f);
        max_normals.Add(0.8f);

        local_move_points.Add(GetSecondMovePoints());
        max_normals.Add(1f);

        m_state = eState.Drop;
        m_is_enabled = true;

        SetActiveDropSprite(true);
    }

    /// <summary>
    /// Flies from wherever the item is now to _local_end over _move_ms timer units on one curve;
    /// resetting both end flags lets onEndMove and onEndEff fire again for this flight.
    /// </summary>
    public void MoveTo(Vector3 _local_end, int _move_ms)
    {
        m_local_start = this.transform.localPosition;
        m_local_end = _local_end;

        // 終了フラグ
        m_is_ended_move = false;
        m_is_ended_eff_move = false;

        // 時間
        mNormalize = 0f;
        mBeforeMs = 0;
        mSumMs = 0;
        mMaxMs = _move_ms;

        // 座標リスト
        local_move_points.Clear();
        // 座標遷移値
        max_normals.Clear();
        
        local_move_points.Add(GetMoveToPoints());
        max_normals.Add(1f);
        
        m_state = eState.MoveTo;
        m_is_enabled = true;

        SetActiveDropSprite(true);
    }

    /// <summary>
    /// Stops Update from advancing or raising callbacks, and lets the manager's pool hand this view
    /// out again; the object is not hidden here.
    /// </summary>
    public void CloseEff()
    {
        m_state = eState.None;
        m_is_enabled = false;
    }

    /// <summary>
    /// Scale and shadow are refreshed every frame even while disabled, so a stopped item keeps its
    /// last look.
    /// </summary>
    protected void Update()
    {
        // During Drop the item grows from 0.2 to 0.7 times mScale over the first 30% of progress,
        // then holds that size.
        if(m_state == eState.Drop)
        {
            // ドロップ時は小さく最大まで大きく
            SetScale(MathUtil.Map(Mathf.Clamp(mNormalize, 0f, 0.3f), 0f, 0.3f, 0.2f * mScale, 0.7f * mScale));
        }
        else
        {
            // In any other state it shrinks from 0.7 to 0.2 times mScale over the whole flight.
            SetScale(MathUtil.Map(mNormalize, 0f, 1f, 0.7f * mScale, 0.2f * mScale));
        }
        Update_Shadow();
        if (!m_is_enabled)
        {
            return;
        }

        // The end checks run before the timer advances, so they see the values from the previous
        // frame.
        if (mNormalize >= 1f)
        {
            // 終了フラグを加味しない場合のフラグ
            bool is_prediction_end = (mBeforeMs < mMaxMs) || ((mMaxMs <= 0) && !(mBeforeMs> mMaxMs));
            // 終了フラグを加味したフラグ
            bool is_reality_end = (mBeforeMs < (mMaxMs + mEndBufferMs) && mSumMs >= (mMaxMs + mEndBufferMs)) || ((mMaxMs <= 0) && !(mBeforeMs > mMaxMs));
            // is_prediction_end holds only on the frame after progress first reached 1: with
            // mMaxMs 70 and a step from 68 to 71, mBeforeMs is 68 on the next frame.
            if (!m_is_ended_move)
            {
                if (is_prediction_end)
                {
                    // 見た目演出終了直前で終了フラグを立てる
                    m_is_ended_move = true;

                    SetActiveDropSprite(false);

                    NullCheckUtil.Execute_Action(onEndMove, this);
                    // Returning skips this frame's timer step, so a flight started from the
                    // callback does not advance in the same frame.
                    return;
                }
            }
            else if (!m_is_ended_eff_move)
            {
                if (m_is_ended_move && is_reality_end)
                {
                    // 見た目演出終了を待った上で終了フラグを立てる
                    m_is_ended_eff_move = true;

                    NullCheckUtil.Execute_Action(onEndEff, this);
                    return;
                }
            }
        }

        // Whole units of Time.deltaTime × 100 are added and the fraction is kept: 0.016 s adds 1
        // unit and carries 0.6.
        mBeforeMs = mSumMs;
        mSumMsFraction += Time.deltaTime * 100f;
        int addMs = (int)mSumMsFraction;
        mSumMsFraction -= addMs;
        mSumMs += addMs;
        // Clamped to 1, so the timer keeps running toward the end buffer while progress stays at
        // 1.
        mNormalize = Mathf.Clamp01((float)mSumMs / mMaxMs);

        int activeMovePointKey = GetActiveMovePointKey();
        // Once progress reaches 1 no threshold lies above it, so positioning stops and the item
        // stays where the last frame put it.
        if (activeMovePointKey < 0)
        {
            return;
        }
        float max = NullCheckUtil.GetDataFromList(max_normals, activeMovePointKey);
        float min = 0f;

        for (int i = 0; i < activeMovePointKey; i++)
        {
            min += NullCheckUtil.GetDataFromList(max_normals, i);
        }

        List<Vector3> points = NullCheckUtil.GetDataFromList(local_move_points, activeMovePointKey);
        if (points == null)
        {
            return;
        }

        // Passes the first and last points, then the two middle control points, with progress
        // rescaled to 0–1 within the segment: progress 0.6 in segment 1 (0.4 to 0.8) gives 0.5.
        local_transform.localPosition = TransformUtil.GetBezier3DimensionalPoint(
            NullCheckUtil.GetDataFromList(points, 0),
            NullCheckUtil.GetDataFromList(points, 3),
            NullCheckUtil.GetDataFromList(points, 1),
            NullCheckUtil.GetDataFromList(points, 2),
            (mNormalize - min) / ( max - min) );
    }

    private int GetActiveMovePointKey()
    {
        return max_normals.FindIndex((_normal) => {
            return _normal > mNormalize;
        });
    }

    /// <summary>
    /// First drop curve, from the start to 90% of the way to the end, with controls at 30% and 60%.
    /// The 30% control's height is set to the start height plus drop_half_offset_y rather than
    /// added to the interpolated height, which makes the arc.
    /// </summary>
    List<Vector3> GetFirstMovePoints()
    {
        Vector3 restLocalEnd = (m_local_end - m_local_start) * 0.9f + m_local_start;

        Vector3 point = (m_local_end - m_local_start) * 0.3f + m_local_start;
        point.y = m_local_start.y + drop_half_offset_y;

        Vector3 point2 = (m_local_end - m_local_start) * 0.6f + m_local_start;

        return new List<Vector3>() {
            m_local_start,
            point,
            point2,
            restLocalEnd,
        };
    }

    /// <summary>
    /// Second drop curve, from the 90% point to the end, with both controls at 95% and one of them
    /// raised by drop_half_offset_y_sub.
    /// </summary>
    List<Vector3> GetSecondMovePoints()
    {
        Vector3 restLocalEnd = (m_local_end - m_local_start) * 0.9f + m_local_start;

        Vector3 point1 = (m_local_end - m_local_start) * 0.95f + m_local_start;
        point1.y += drop_half_offset_y_sub;

        Vector3 point2 = (m_local_end - m_local_start) * 0.95f + m_local_start;

        return new List<Vector3>() {
            restLocalEnd,
            point1,
            point2,
            m_local_end,
        };
    }

    /// <summary>
    /// MoveTo curve: both controls sit at the midpoint, and one is raised by move_half_offset_y.
    /// </summary>
    List<Vector3> GetMoveToPoints()
    {
        Vector3 point1 = (m_local_end - m_local_start) * 0.5f + m_local_start;
        point1.y += move_half_offset_y;
        
        Vector3 point2 = (m_local_end - m_local_start) * 0.5f + m_local_start;

        return new List<Vector3>() {
            m_local_start,
            point1,
            point2,
            m_local_end,
        };
    }

    /// <summary>
    /// Places the shadow at the point ShadowPointUtil gives for the item's world position,
    /// converted into the shadow's parent space with z flattened.
    /// </summary>
    void Update_Shadow()
    {
        if (!m_shadow_renderer && !m_shadow_image)
        {
            return;
        }

        if (!local_transform)
        {
            return;
        }

        Vector3 shadow_pos = ShadowPointUtil.GetShadowPosition(local_transform.position, new Vector3(0f, 0f, 0.001f));

        if (m_shadow_renderer && m_renderer)
        {
            Vector3 point = m_shadow_renderer.transform.parent.InverseTransformPoint(shadow_pos);
            point.z = 0f;
            // Lowers the shadow by half the sprite height times mScale: a height of 1 with mScale
            // 2 lowers it by 1.
            point.y -= (m_renderer.size.y / (2f / mScale));
            m_shadow_renderer.transform.localPosition = point;
        }
        else if (m_shadow_image && m_image)
        {
            Vector3 point = m_shadow_image.transform.parent.InverseTransformPoint(shadow_pos);
            point.z = 0f;
            // The UI branch uses the shadow image's own height rather than the item image's
            // height.
            point.y -= (m_shadow_image.rectTransform.rect.size.y / (2f / mScale));
            m_shadow_image.transform.localPosition = point;
        }
    }

    void SetActiveDropSprite(bool _active)
    {
        if (m_renderer)
        {
            m_renderer.gameObject.SetActive(_active);
        }
        if (m_image)
        {
            m_image.gameObject.SetActive(_active);
        }
    }

    /// <summary>
    /// Applies a uniform scale to the pivot, which is also the parent of the tail effect.
    /// </summary>
    void SetScale(float _scale)
    {
        if(m_scale_pivot == null)
        {
            return;
        }
        m_scale_pivot.localScale = new Vector3(_scale, _scale, _scale);
    }
}
