/*
 * ScrollRect that snaps to evenly spaced pages. Dragging suspends snapping, and after the drag
 * ends the view slides freely. While it slides, the page indices are taken from the normalized
 * position each frame. Once the velocity is within thresholdVelocity on both axes, a target
 * position is computed for that page, cb_onStartSnap is reported, and the view is lerped to the
 * target every frame. Setting forcePositionUpdate retargets to whatever the index fields hold,
 * which lets callers jump to a page.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class ScrollSnapSelector : ScrollRect {
    #region variable
    //action
    public Action<int, int> cb_onStartSnap { get; set; }

    //normalize
    [SerializeField]
    private int m_horizontalPages = 0;
    [SerializeField]
    private int m_verticalPages = 0;

    public int horizontalIndex = 0;
    public int verticalIndex = 0;

    private Vector2 targetPosition;
    /// <summary>
    /// Fraction of the normalized range per page, 1/pages, or 0 when pages is 0; Awake and the page
    /// setters keep it current.
    /// </summary>
    private float hPerPage;
    private float vPerPage;
    private bool dragging = false;
    private bool sliding = false;

    public bool forcePositionUpdate = false;

    public Vector2 thresholdVelocity = new Vector2(100, 100);       //Note: too high value may cause failure on slow flick gestures.
    public float smooth = 30f;                           //high value may cause wiggle.
    #endregion

    public int horizontalPages {
        get {
            return m_horizontalPages;
        }
        set {
            m_horizontalPages = value;
            this.UpdatePerPage();
        }
    }
    public int verticalPages {
        get {
            return m_verticalPages;
        }
        set {
            m_verticalPages = value;
            this.UpdatePerPage();
        }
    }

    #region unity event
    protected override void Awake()
    {
        base.Awake();
        this.UpdatePerPage();
    }

    /// <summary>
    /// initialize normalize
    /// </summary>
    protected override void Start()
    {
        base.Start();
        // The first target is the page of the serialized indices, so the view settles there during
        // its first frames.
        this.targetPosition = this.GetSnapPosition();
    }

    /// <summary>
    /// moving scroll view
    /// </summary>
    void Update() {
        if (sliding && !dragging) {
            // The indices follow the position every frame while sliding, so the page nearest the
            // stopping point wins.
            this.UpdateIndex();

            if ((Mathf.Abs(velocity.x) <= Mathf.Abs(thresholdVelocity.x))
                && (Mathf.Abs(velocity.y) <= Mathf.Abs(thresholdVelocity.y))) {
                this.targetPosition = this.GetSnapPosition();
                sliding = false;
                this.OnStartSnap();
            }
        }

        if (!sliding && !dragging && normalizedPosition != this.targetPosition) {
            normalizedPosition = Vector2.Lerp(normalizedPosition, this.targetPosition, Time.deltaTime * smooth);
            // A lerp only approaches its target, so the position is set exactly once it is within
            // 0.009, which ends the movement.
            if (Vector2.Distance(normalizedPosition, this.targetPosition) < 0.009f) {
                normalizedPosition = this.targetPosition;
            }
        }

        // Consumed on the next frame: it cancels any slide and retargets to horizontalIndex and
        // verticalIndex, which callers may set first.
        if (forcePositionUpdate) {
            this.sliding = false;
            this.forcePositionUpdate = false;
            this.targetPosition = this.GetSnapPosition();
            this.OnStartSnap();
        }
    }
    #endregion

    #region ui event

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        this.dragging = true;
        this.sliding = false;
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        this.dragging = false;
        this.sliding = true;
    }
    #endregion //ui event

    void UpdatePerPage()
    {
        var temp = this.horizontalPages;
        this.hPerPage = (temp == 0) ? 0 : 1f / temp;

        temp = this.verticalPages;
        this.vPerPage = (temp == 0) ? 0 : 1f / temp;
    }

    void UpdateIndex()
    {
        int curH = -1;
        int curV = -1;
        if (this.horizontal && (this.horizontalPages > 0))
        {
            if (this.hPerPage == 0)
            {
                curH = 0;
            }
            else
            {
                // Maps 1 - x from 0..1 onto 0..1-hPerPage and divides by hPerPage, giving a page
                // position that is then rounded.
                var tempUnMap = MathUtil.Map((1f - this.normalizedPosition.x), 0f, 1f, 0f, 1f - this.hPerPage) / this.hPerPage;
                curH = Mathf.RoundToInt(tempUnMap);
            }

            // A single page always yields index 0; otherwise the rounded value is clamped to the
            // valid page range.
            if (this.horizontalPages - 1 <= 0)
            {
                curH = 0;
            }
            else
            {
                curH = Mathf.Clamp(curH, 0, this.horizontalPages - 1);
            }
            this.horizontalIndex = curH;
        }

        if (this.vertical && (this.verticalPages > 0))
        {
            if (this.vPerPage == 0)
            {
                curV = 0;
            }
            else
            {
                var tempUnMap = MathUtil.Map((1f - this.normalizedPosition.y), 0f, 1f, 0f, 1f - this.vPerPage) / this.vPerPage;
                curV = Mathf.RoundToInt(tempUnMap);
            }
       
            if (this.verticalPages - 1 <= 0)
            {
                curV = 0;
            }
            else
            {
                curV = Mathf.Clamp(curV, 0, this.verticalPages - 1);
            }
            this.verticalIndex = curV;
        }
    }

    Vector2 GetSnapPosition()
    {
        return new Vector2(this.GetHorizontalNormalizePosition(this.horizontalIndex), this.GetVerticalNormalizePosition(this.verticalIndex));
    }

    float GetHorizontalNormalizePosition(int _index)
    {
        // With the axis disabled or with no pages, the current position is returned, so that axis
        // does not move.
        if (!this.horizontal || this.horizontalPages <= 0)
        {
            return this.normalizedPosition.x;
        }

        // Page 0 sits at normalized 1 and the last page at 0. With 3 pages (hPerPage 1/3), index 1
        // gives 1/3 + 1/3*(1/2) = 0.5, so 0.5; index 2 gives 2/3 + 1/3 = 1, so 0.
        var unmapPer = _index * this.hPerPage;
        var rest = (this.horizontalPages == 0 || _index == 0) ? 0f : (float)_index / (this.horizontalPages - 1);
        unmapPer += this.hPerPage * rest;
        return 1f - unmapPer;
    }

    float GetVerticalNormalizePosition(int _index)
    {
        if (!this.vertical || this.verticalPages <= 0)
        {
            return this.normalizedPosition.y;
        }

        // Same spacing as the horizontal case, with page 0 at normalized y 1.
        var unmapPer = _index * this.vPerPage;
        var rest = (this.verticalPages == 0 || _index == 0) ? 0f : (float)_index / (this.verticalPages - 1);
        unmapPer += this.vPerPage * rest;
        return 1f - unmapPer;
    }

    void OnStartSnap()
    {
        // Argument order is vertical index first, then horizontal.
        NullCheckUtil.Execute_Action(this.cb_onStartSnap, this.verticalIndex, this.horizontalIndex);
    }
}
