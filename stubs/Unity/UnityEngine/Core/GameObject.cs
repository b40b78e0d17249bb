// Stand-in for Unity's GameObject: active state, layers, tags, components and the scene's objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		static readonly List<GameObject> s_scene = new List<GameObject>();
		[ThreadStatic] static bool s_buildingAsset;

		internal readonly List<Component> m_components = new List<Component>();
		[SerializeField] bool m_active = true;
		[SerializeField] int m_layer;
		[SerializeField] string m_tag = "Untagged";
		internal bool m_isAsset;
		internal bool m_inScene;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_isAsset = s_buildingAsset;
			bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
			AttachComponent(rect ? new RectTransform() : new Transform());
			if (!m_isAsset) { m_inScene = true; s_scene.Add(this); }
			foreach (var t in components)
				if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}
		GameObject(bool asset) { m_isAsset = asset; }

		/// <summary>Builds a GameObject that is an asset (a prefab): no life cycle runs on it.</summary>
		internal static GameObject CreateAsset(string name, bool rectTransform)
		{
			s_buildingAsset = true;
			try { return rectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name); }
			finally { s_buildingAsset = false; }
		}

		internal static IEnumerable<GameObject> SceneObjects() { return s_scene.ToArray(); }
		internal static void ClearScene() { s_scene.Clear(); }

		public Transform transform { get { return (Transform)m_components[0]; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is stored here, unlike Unity, which rejects a layer outside 0 to 31.
		/// </summary>
		public int layer { get { return m_layer; } set { m_layer = value; } }
		/// <summary>
		/// The setter takes any string and CompareTag just compares strings, unlike Unity, which
		/// reports an error for a tag that is not defined.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value; } }
		public bool CompareTag(string t) { return m_tag == t; }
		public bool activeSelf { get { return m_active; } }
		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed || m_isAsset || !m_inScene || !m_active) return false;
				var p = transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_active == value) return;
			bool before = activeInHierarchy;
			m_active = value;
			bool after = activeInHierarchy;
			if (before != after) Lifecycle.ActivityChanged(this, after);
		}

		#region components
		internal void AttachComponent(Component c)
		{
			c.m_gameObject = this;
			if (c is Transform && m_components.Count > 0)
			{
				// Adding a RectTransform replaces the plain Transform, keeping the hierarchy.
				var old = (Transform)m_components[0];
				((Transform)c).TakeOver(old);
				old.m_destroyed = true;
				m_components[0] = c;
				return;
			}
			m_components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type.IsAbstract) throw new ArgumentException("Cannot add an abstract component: " + type);
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (transform.GetType() == type) return transform;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var rt in req.Types)
					if (rt != null && GetComponent(rt) == null) AddComponent(rt);
			var c = (Component)Activator.CreateInstance(type, true);
			AttachComponent(c);
			if (activeInHierarchy) Lifecycle.Added(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (var c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
		public Component[] GetComponents(Type type)
		{
			return m_components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c)).ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			return Descendants(includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			return Descendants(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
		}
		public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
		public T GetComponentInParent<T>(bool includeInactive) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }
		public Component GetComponentInParent(Type type) { return GetComponentInParent(type, false); }
		public Component GetComponentInParent(Type type, bool includeInactive)
		{
			for (var t = transform; t != null; t = t.parent)
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy && !m_isAsset) continue;
				var c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		/// <summary>This object and every object below it, depth first.</summary>
		internal IEnumerable<GameObject> Descendants(bool includeInactive)
		{
			if (!includeInactive && !m_active) yield break;
			yield return this;
			foreach (var child in transform.m_children.ToArray())
				foreach (var g in child.gameObject.Descendants(includeInactive)) yield return g;
		}
		#endregion

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (var c in m_components.ToArray())
				if (c is MonoBehaviour) received |= Lifecycle.Invoke(c, methodName, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.Contains('/'))
			{
				var path = name.TrimStart('/');
				int cut = path.IndexOf('/');
				var rootName = cut < 0 ? path : path.Substring(0, cut);
				foreach (var r in s_scene.Where(g => g.transform.parent == null && g.activeInHierarchy && g.name == rootName))
				{
					var t = cut < 0 ? r.transform : r.transform.Find(path.Substring(cut + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return s_scene.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
		}

		#region clone and destroy
		/// <summary>Copies this tree into the scene; `map` gets every original object against its copy.</summary>
		internal static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var pairs = new List<KeyValuePair<Component, Component>>();
			var root = CloneShallow(src, map, pairs);
			foreach (var p in pairs) SerializedFields.CopyFields(p.Key, p.Value, map);
			return root;
		}

		static GameObject CloneShallow(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(true) { name = src.name, m_active = src.m_active, m_layer = src.m_layer, m_tag = src.m_tag };
			map[src] = go;
			foreach (var c in src.m_components)
			{
				if (c.m_destroyed) continue;
				var copy = (Component)SerializedFields.CreateUninitialized(c.GetType());
				go.AttachComponent(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			var t = go.transform;
			t.CopyPlacement(src.transform);
			foreach (var child in src.transform.m_children)
			{
				var cc = CloneShallow(child.gameObject, map, pairs);
				cc.transform.m_parent = t;
				t.m_children.Add(cc.transform);
			}
			return go;
		}

		/// <summary>Puts a freshly cloned tree into the scene and runs Awake/OnEnable where it is active.</summary>
		internal void EnterScene()
		{
			foreach (var g in Descendants(true)) { g.m_inScene = true; g.m_isAsset = false; s_scene.Add(g); }
			if (activeInHierarchy) Lifecycle.ActivityChanged(this, true);
		}

		internal override void DestroyNow()
		{
			if (m_destroyed) return;
			if (activeInHierarchy) Lifecycle.ActivityChanged(this, false);
			// The whole tree hears OnDestroy before any of it is gone, as when Unity destroys a tree.
			var tree = Descendants(true).ToList();
			foreach (var g in tree)
				foreach (var c in g.m_components.ToArray()) Lifecycle.Destroyed(c);
			foreach (var g in tree)
			{
				foreach (var c in g.m_components) c.m_destroyed = true;
				s_scene.Remove(g);
				g.m_destroyed = true;
			}
			var p = transform.m_parent;
			if (p != null) p.m_children.Remove(transform);
			transform.m_parent = null;
		}

		internal void RemoveComponent(Component c)
		{
			// Here, removing the Transform destroys the whole object, whereas Unity refuses to
			// destroy a Transform component.
			if (c is Transform) { DestroyNow(); return; }
			if (activeInHierarchy && c is Behaviour b && b.enabled) Lifecycle.Disabled(c);
			Lifecycle.Destroyed(c);
			c.m_destroyed = true;
			m_components.Remove(c);
		}
		#endregion
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
