// Stand-in for Unity's Renderer, SpriteRenderer and ParticleSystem: they hold what they would
// draw and draw nothing. A SpriteRenderer's size is its sprite's size in world units (pixels over
// pixels per unit), as in Unity's simple draw mode; its bounds are that size at its transform.
namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] int m_SortingOrder;

		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
	}

	public sealed class SpriteRenderer : Renderer
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] Vector2 m_Size;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				m_Sprite = value;
				if (value != null && value.pixelsPerUnit > 0f) m_Size = value.rect.size / value.pixelsPerUnit;
			}
		}

		public Color color { get { return m_Color; } set { m_Color = value; } }
		public Vector2 size { get { return m_Size; } set { m_Size = value; } }

		public Bounds bounds
		{
			get
			{
				var scale = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(m_Size.x * Mathf.Abs(scale.x), m_Size.y * Mathf.Abs(scale.y), 0f));
			}
		}
	}

	public sealed class ParticleSystem : Component
	{
	}
}
