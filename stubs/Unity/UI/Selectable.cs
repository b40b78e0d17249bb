// Stand-in for Unity's UnityEngine.UI.Selectable: the interactable switch of buttons, toggles and
// sliders. As in Unity, a disabled CanvasGroup.interactable on the object or a parent turns it off.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		public virtual bool IsInteractable()
		{
			return m_Interactable && GroupsAllowInteraction();
		}

		bool GroupsAllowInteraction()
		{
			for (var t = transform; t != null; t = t.parent)
			{
				foreach (var group in t.GetComponents<CanvasGroup>())
					if (group.enabled && !group.interactable) return false;
			}
			return true;
		}
	}
}
