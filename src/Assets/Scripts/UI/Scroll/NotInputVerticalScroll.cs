/*
 * Moves a vertical content rect from a normalized value without any model. Init sets the content
 * size and reapplies the position, and every Normalize change moves the rect again. Both steps are
 * skipped when no scroll target is assigned.
 */
using UnityEngine;

public class NotInputVerticalScroll : MonoBehaviour, INotInputVerticalScroll
{
    [SerializeField]
    private RectTransform m_scrollTarget;

    private RectTransform m_rect_transform;

    private float mNormalize;
    private Vector2 mScrollSize = Vector2.zero;

    #region UI伝達系
    public RectTransform scrolltarget { get { return m_scrollTarget; } }
    
    private RectTransform rect_transform
    {
        get
        {
            if (!m_rect_transform)
            {
                m_rect_transform = (RectTransform)transform;
            }
            return m_rect_transform;
        }
    }
    #endregion


    public float Normalize
    {
        get
        {
            return mNormalize;
        }
        set
        {
            mNormalize = value;
            OnChangeNormalize();
        }
    }

    public Vector2 scrollSize { get { return mScrollSize; } private set { mScrollSize = value; } }

    /// <summary>
    /// Parameters arrive height first but are stored as (width, height).
    /// </summary>
    public void Init(int _height, int _width)
    {
        scrollSize = new Vector2(_width, _height);
        OnDirty();
    }

    private void Scroll()
    {
        if ((bool)scrolltarget)
        {
            // Example: Normalize 0.25 with a height of 800 sets y to -200, and x is kept.
            scrolltarget.anchoredPosition = new Vector2(scrolltarget.anchoredPosition.x, Normalize * -scrollSize.y);
        }
    }

    private void OnDirty()
    {
        if ((bool)scrolltarget)
        {
            scrolltarget.sizeDelta = scrollSize;
        }
        Scroll();
    }

    private void OnChangeNormalize()
    {
        Scroll();

    }
}
