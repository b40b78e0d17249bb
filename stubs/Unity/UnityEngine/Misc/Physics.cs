// Stand-in for Unity's 2D and 3D physics: nothing moves by physics, but 2D shapes touch.
// Physics2D.OverlapPoint looks through the scene's active, enabled 2D colliders for one whose shape
// holds the point. Once a frame (Engine.Frame, before Update) the contact step finds each pair of
// active, enabled box/circle colliders, at least one with a Rigidbody2D on its object or a parent,
// whose world shapes overlap (offset and size scaled by the lossy scale, a circle's radius by the
// larger scale, rotation ignored), and sends OnTriggerEnter2D(other collider) to the behaviours of
// both objects when either collider is a trigger, else OnCollisionEnter2D(Collision2D), on the frame
// the contact starts; the matching Exit when it ends, also when a collider is disabled, deactivated
// or destroyed (no Stay: no script acts on it). Bodies are not pushed apart. No 3D collider has a
// shape here, so Physics.Raycast hits nothing.
using System.Collections.Generic;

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
		[SerializeField] bool m_IsTrigger;

		public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
		/// <summary>The Rigidbody2D on this object or the nearest parent.</summary>
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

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
		internal virtual bool HasShape { get { return false; } }
		/// <summary>The point of this shape nearest to `point` (the point itself when inside).</summary>
		internal virtual Vector2 Nearest(Vector2 point) { return WorldCenter; }
		/// <summary>How far the shape reaches past Nearest: a circle's radius, nothing for a box.</summary>
		internal virtual float Reach { get { return 0f; } }

		/// <summary>Whether the two shapes overlap in the world.</summary>
		internal static bool Overlap(Collider2D a, Collider2D b)
		{
			if (a is BoxCollider2D ba && b is BoxCollider2D bb)
			{
				Vector2 ha = ba.HalfSize, hb = bb.HalfSize, d = a.WorldCenter - b.WorldCenter;
				return Mathf.Abs(d.x) <= ha.x + hb.x && Mathf.Abs(d.y) <= ha.y + hb.y;
			}
			if (a is BoxCollider2D) { var t = a; a = b; b = t; }
			// a is a circle: the nearest point of b to its centre lies within its radius
			float r = a.Reach + b.Reach;
			return (b.Nearest(a.WorldCenter) - a.WorldCenter).sqrMagnitude <= r * r;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField] Vector2 m_Size = Vector2.one;

		public Vector2 size { get { return m_Size; } set { m_Size = value; } }

		/// <summary>Half the box's size in the world.</summary>
		internal Vector2 HalfSize
		{
			get
			{
				var s = transform.lossyScale;
				return new Vector2(Mathf.Abs(m_Size.x * s.x) * 0.5f, Mathf.Abs(m_Size.y * s.y) * 0.5f);
			}
		}

		internal override bool Holds(Vector2 point)
		{
			var h = HalfSize;
			var d = point - WorldCenter;
			return Mathf.Abs(d.x) <= h.x && Mathf.Abs(d.y) <= h.y;
		}
		internal override bool HasShape { get { return true; } }
		internal override Vector2 Nearest(Vector2 point)
		{
			Vector2 c = WorldCenter, h = HalfSize;
			return new Vector2(Mathf.Clamp(point.x, c.x - h.x, c.x + h.x), Mathf.Clamp(point.y, c.y - h.y, c.y + h.y));
		}
	}

	public class CircleCollider2D : Collider2D
	{
		[SerializeField] float m_Radius = 0.5f;

		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		internal override bool Holds(Vector2 point)
		{
			float r = Reach;
			return (point - WorldCenter).sqrMagnitude <= r * r;
		}
		internal override bool HasShape { get { return true; } }
		internal override float Reach
		{
			get
			{
				var s = transform.lossyScale;
				return m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
			}
		}
	}

	public sealed class Physics2D
	{
		/// <summary>The pairs touching after the last contact step.</summary>
		static readonly List<KeyValuePair<Collider2D, Collider2D>> s_contacts = new List<KeyValuePair<Collider2D, Collider2D>>();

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

		/// <summary>The contact step: Enter for the pairs that began touching, Exit for those that stopped.</summary>
		internal static void Step()
		{
			var colliders = new List<Collider2D>();
			foreach (var go in GameObject.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (var c in go.m_components)
					if (c is Collider2D col && col.enabled && !col.m_destroyed && col.HasShape) colliders.Add(col);
			}
			var touching = new List<KeyValuePair<Collider2D, Collider2D>>();
			for (int i = 0; i < colliders.Count; i++)
			{
				var a = colliders[i];
				var ra = a.attachedRigidbody;
				for (int j = i + 1; j < colliders.Count; j++)
				{
					var b = colliders[j];
					var rb = b.attachedRigidbody;
					// one body is needed, and the shapes of one body do not touch each other
					if ((ra == null && rb == null) || ReferenceEquals(ra, rb)) continue;
					if (Collider2D.Overlap(a, b)) touching.Add(new KeyValuePair<Collider2D, Collider2D>(a, b));
				}
			}
			var ended = s_contacts.FindAll(p => IndexOf(touching, p) < 0);
			var begun = touching.FindAll(p => IndexOf(s_contacts, p) < 0);
			s_contacts.Clear();
			s_contacts.AddRange(touching);
			foreach (var p in ended) Send(p, "Exit");
			foreach (var p in begun) Send(p, "Enter");
		}

		/// <summary>Forgets every contact (a fresh start).</summary>
		internal static void ResetContacts() { s_contacts.Clear(); }

		static int IndexOf(List<KeyValuePair<Collider2D, Collider2D>> list, KeyValuePair<Collider2D, Collider2D> pair)
		{
			return list.FindIndex(p => (ReferenceEquals(p.Key, pair.Key) && ReferenceEquals(p.Value, pair.Value))
				|| (ReferenceEquals(p.Key, pair.Value) && ReferenceEquals(p.Value, pair.Key)));
		}

		static void Send(KeyValuePair<Collider2D, Collider2D> pair, string phase)
		{
			bool trigger = pair.Key.isTrigger || pair.Value.isTrigger;
			SendTo(pair.Key, pair.Value, trigger, phase);
			SendTo(pair.Value, pair.Key, trigger, phase);
		}

		/// <summary>Every behaviour of `self`'s object hears of `other`, enabled or not, as in Unity.</summary>
		static void SendTo(Collider2D self, Collider2D other, bool trigger, string phase)
		{
			var go = self.gameObject;
			if (go == null || go.m_destroyed) return;
			string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
			object arg = trigger ? (object)other : new Collision2D();
			foreach (var c in go.m_components.ToArray())
				if (c is MonoBehaviour && !c.m_destroyed) Lifecycle.Invoke(c, message, arg);
		}
	}

	public sealed class Rigidbody2D : Component
	{
	}

	public class Collision2D
	{
	}
}
