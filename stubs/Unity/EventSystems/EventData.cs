// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData and PointerEventData: the event data a
// caller hands to a UI component's handler (a test or the start clicking a button, say).
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			m_EventSystem = eventSystem;
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		/// <summary>The mouse button or touch the event is for; a touch counts as Left.</summary>
		public InputButton button { get; set; }
	}
}
