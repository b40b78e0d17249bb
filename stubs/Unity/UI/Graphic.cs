// Stand-in for Unity's UnityEngine.UI.Graphic and VertexHelper: a Graphic holds its color and lives on
// a RectTransform; no mesh is ever built, so OnPopulateMesh is only there to be overridden.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
		}
	}

	/// <summary>The vertices a Graphic would draw; the stand-in draws nothing, so it stays empty.</summary>
	public class VertexHelper
	{
		public void Clear() { }
	}
}
