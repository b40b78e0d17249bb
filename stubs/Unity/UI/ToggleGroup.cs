// Stand-in for Unity's UnityEngine.UI.ToggleGroup: its members are the active, enabled Toggles whose
// group is this one; when one turns on, the others turn off.
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] bool m_AllowSwitchOff;

		public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

		Toggle[] Members()
		{
			return FindObjectsOfType<Toggle>().Where(t => t.group == this).ToArray();
		}

		internal void NotifyToggleOn(Toggle toggle, bool sendCallback)
		{
			foreach (var t in Members())
			{
				if (t == toggle) continue;
				if (sendCallback) t.isOn = false;
				else t.SetIsOnWithoutNotify(false);
			}
		}

		internal bool AnyTogglesOn()
		{
			return Members().Any(t => t.isOn);
		}
	}
}
