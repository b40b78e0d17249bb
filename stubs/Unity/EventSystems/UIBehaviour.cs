// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour: the base of the UI components, with the
// overridable Awake/Start that game subclasses call through base, and IsActive.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }

		protected virtual void Start() { }

		/// <summary>True while the component is enabled on an object active in the hierarchy.</summary>
		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}
}
