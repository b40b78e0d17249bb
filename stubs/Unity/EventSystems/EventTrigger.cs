// Stand-in for Unity's UnityEngine.EventSystems.EventTrigger: a component the scripts only enable or
// disable; no pointer events reach it here.
namespace UnityEngine.EventSystems
{
	public class EventTrigger : MonoBehaviour
	{
	}
}
