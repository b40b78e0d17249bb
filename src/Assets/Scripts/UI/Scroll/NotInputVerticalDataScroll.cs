/*
 * Positions a vertical content rect purely from a normalized value, with sizing and cell handling
 * left to a DataScrollModel. Init gives the model three things: a way to fetch an
 * IScrollCellController from this GameObject, the viewport size from the scroll target's parent,
 * and the cell data. It then sizes the target to the model's ScrollSize. Setting Normalize updates
 * the model and moves the target.
 */
using UnityEngine;
using System.Collections.Generic;

public class NotInputVerticalDataScroll : MonoBehaviour, INotInputVerticalScroll
{
    [SerializeField]
    private RectTransform m_scrollTarget;

    private RectTransform m_rect_transform;

    private DataScrollModel m_model = new DataScrollModel();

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
            return m_model.Normalize;
        }
        set
        {
            m_model.Normalize = value;
            Scroll();
        }
    }

    public void SetPadding(float _paddingTop, float _paddingBottom)
    {
        m_model.SetPaddingVertical(_paddingTop, _paddingBottom);
    }

    public void Init(List<CellData> _cellDatas)
    {
        m_model.CB_NeedIController = OnModelNeedController;
        RectTransform baseTransform = m_scrollTarget != null ? m_scrollTarget.transform.parent as RectTransform : null;
        if (baseTransform != null)
        {
            m_model.ScrollBaseSize = new Vector2(baseTransform.rect.width, baseTransform.rect.height);
        }
        m_model.Init(_cellDatas);
        // m_scrollTarget must be assigned, since it is used here without a check.
        m_scrollTarget.sizeDelta = new Vector2(m_model.ScrollSize.x, m_model.ScrollSize.y);
    }

    IScrollCellController OnModelNeedController()
    {
        return GetComponent<IScrollCellController>();
    }

    public Vector2 ScrollSize
    {
        get
        {
            return m_model.ScrollSize;
        }
    }

    void Scroll()
    {
        m_model.Update();
        // The offset is Normalize times the full content height: 0.5 with a height of 1000 puts y
        // at -500, and x is kept.
        m_scrollTarget.anchoredPosition = new Vector2(m_scrollTarget.anchoredPosition.x, m_model.Normalize * -m_model.ScrollSize.y);
    }
}
