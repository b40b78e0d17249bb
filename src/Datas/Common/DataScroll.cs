/*
 * Bridges a Unity ScrollRect to a DataScrollModel. Init wires the model's controller callback,
 * syncs the scroll direction, subscribes to the ScrollRect, passes on the viewport size and hands
 * the cell data to the model. After that, each scroll change writes the normalized position along
 * the chosen axis into the model and is re-raised through onValueChanged. Update drives the model
 * once per frame.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DataScroll : MonoBehaviour
{
    public ScrollRect.ScrollRectEvent   onValueChanged;
    [SerializeField] private RectTransform m_scrollTarget;
    [SerializeField] private ScrollRect m_scrollRect;
    private DataScrollModel m_model = new DataScrollModel();
    private IScrollCellController m_controller;

    [SerializeField] DataScrollModel.eScrollDirection m_scrollDirection;

    /// <summary>
    /// Looked up with GetComponent on this GameObject and cached once found; while no such
    /// component exists, each read searches again and returns null.
    /// </summary>
    private IScrollCellController scrollCellController
    {
        get
        {
            if(m_controller == null)
            {
                m_controller = GetComponent<IScrollCellController>();
            }
            return m_controller;
        }
        set
        {
            m_controller = value;
        }
    }

    public DataScrollModel.eScrollDirection scrollDirection
    {
        get { return m_scrollDirection; }
        set 
        { 
            m_scrollDirection = value;
            OnChangeScrollDirection();
        }
    }

    public Vector2 normalizedPosition
    {
        get 
        { 
            if( ! m_scrollRect )
            {
                return Vector2.zero;
            }
            return m_scrollRect.normalizedPosition;
        }
        set 
        {
            if( ! m_scrollRect )
            {
                return;
            }
            // Pushes the value read back from the ScrollRect to the model and listeners by hand,
            // so setting the position from code updates them too.
            m_scrollRect.normalizedPosition = value;
            OnChangeScrollRectValue(m_scrollRect.normalizedPosition);
        }
    }

    public void SetPadding(float _paddingTop, float _paddingBottom )
    {
        m_model.SetPaddingVertical(_paddingTop, _paddingBottom );
    }

    public void Init(System.Collections.Generic.List<CellData> _cellDatas)
    {
        m_model.CB_NeedIController = OnModelNeedController;
        OnChangeScrollDirection();
        // Clearing the listeners first keeps repeated Init calls from subscribing
        // OnChangeScrollRectValue more than once.
        m_scrollRect.onValueChanged.RemoveAllListeners();
        m_scrollRect.onValueChanged.AddListener(OnChangeScrollRectValue);
        // The viewport size comes from the scroll target's parent; without a parent RectTransform,
        // ScrollBaseSize keeps its previous value.
        var parentRT = m_scrollTarget != null ? m_scrollTarget.parent as RectTransform : null;
        if (parentRT != null) {
            m_model.ScrollBaseSize = new Vector2( parentRT.rect.width, parentRT.rect.height );
        }
        m_model.Init(_cellDatas);
    }

    private void OnChangeScrollRectValue( Vector2 _vector )
    {
        switch( scrollDirection )
        {
        case DataScrollModel.eScrollDirection.Vertical:
            m_model.Normalize = m_scrollRect.normalizedPosition.y;
            break;

        case DataScrollModel.eScrollDirection.Horizontal:
            m_model.Normalize = m_scrollRect.normalizedPosition.x;
            break;
        }

        if( onValueChanged != null )
        {
            onValueChanged.Invoke(_vector);
        }
    }

    private IScrollCellController OnModelNeedController()
    {
        return scrollCellController;
    }

    void Update()
    {
        m_model.Update();
    }

    private void OnChangeScrollDirection()
    {
        m_model.scrollDirection = scrollDirection;
    }
}
