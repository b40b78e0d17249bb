// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: there is no input to dispatch here, it
// only gives event data an owner; current is the one set, else the first active one in the scene.
namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		static EventSystem s_Current;

		public static EventSystem current
		{
			get { return s_Current != null ? s_Current : FindObjectOfType<EventSystem>(); }
			set { s_Current = value; }
		}
	}
}
