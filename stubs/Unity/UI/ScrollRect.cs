// Stand-in for Unity's UnityEngine.UI.ScrollRect: nothing is laid out or dragged, so it keeps the
// scroll position as a plain normalized value (0..1 per axis; (0, 1) is the top left) and raises
// onValueChanged when that position changes. velocity stays as set (zero unless a caller sets it).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IEndDragHandler
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] RectTransform m_Content;
		[SerializeField] bool m_Horizontal = true;
		[SerializeField] bool m_Vertical = true;
		[SerializeField] Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
		[SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public Vector2 velocity { get; set; }

		public Vector2 normalizedPosition
		{
			get { return m_NormalizedPosition; }
			set { SetNormalizedPosition(value); }
		}

		public float verticalNormalizedPosition
		{
			get { return m_NormalizedPosition.y; }
			set { SetNormalizedPosition(new Vector2(m_NormalizedPosition.x, value)); }
		}

		void SetNormalizedPosition(Vector2 value)
		{
			if (m_NormalizedPosition == value) return;
			m_NormalizedPosition = value;
			m_OnValueChanged.Invoke(m_NormalizedPosition);
		}

		public virtual void OnBeginDrag(PointerEventData eventData) { }

		public virtual void OnEndDrag(PointerEventData eventData) { }
	}
}
