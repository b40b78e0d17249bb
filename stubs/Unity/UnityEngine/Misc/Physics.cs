// Stand-in for Unity's 2D and 3D physics: nothing moves or collides. Physics2D.OverlapPoint looks
// through the scene's active, enabled 2D colliders for one whose shape holds the point; no 3D
// collider has a shape here, so Physics.Raycast hits nothing.
namespace UnityEngine
{
	public class Collider : Component
	{
	}

	public struct RaycastHit
	{
		internal Collider m_Collider;
		internal Vector3 m_Point;

		public Collider collider { get { return m_Collider; } }
		public Vector3 point { get { return m_Point; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
	}

	public sealed class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			return false;
		}
	}

	public class Collider2D : Behaviour
	{
		[SerializeField] Vector2 m_Offset;

		public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }

		/// <summary>The shape's centre in the world.</summary>
		internal Vector2 WorldCenter
		{
			get
			{
				var s = transform.lossyScale;
				return (Vector2)transform.position + new Vector2(m_Offset.x * s.x, m_Offset.y * s.y);
			}
		}

		/// <summary>A plain Collider2D has no shape.</summary>
		internal virtual bool Holds(Vector2 point) { return false; }
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField] Vector2 m_Size = Vector2.one;

		public Vector2 size { get { return m_Size; } set { m_Size = value; } }

		internal override bool Holds(Vector2 point)
		{
			var s = transform.lossyScale;
			var d = point - WorldCenter;
			return Mathf.Abs(d.x) <= Mathf.Abs(m_Size.x * s.x) * 0.5f && Mathf.Abs(d.y) <= Mathf.Abs(m_Size.y * s.y) * 0.5f;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		[SerializeField] float m_Radius = 0.5f;

		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		internal override bool Holds(Vector2 point)
		{
			var s = transform.lossyScale;
			float r = m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
			return (point - WorldCenter).sqrMagnitude <= r * r;
		}
	}

	public sealed class Physics2D
	{
		public static Collider2D OverlapPoint(Vector2 point)
		{
			foreach (var go in GameObject.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (var c in go.m_components)
					if (c is Collider2D col && col.enabled && !col.m_destroyed && col.Holds(point)) return col;
			}
			return null;
		}
	}

	public sealed class Rigidbody2D : Component
	{
	}

	public class Collision2D
	{
	}
}
