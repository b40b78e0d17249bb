// Stand-in for Unity's message calls: Awake, OnEnable, OnDisable, OnDestroy, found by reflection
// on the component's class as Unity finds them (any access level, base classes included).
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> s_methods = new ConcurrentDictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, int argCount)
		{
			return s_methods.GetOrAdd((type, name, argCount), key =>
			{
				for (var t = key.Item1; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
				{
					var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == key.Item2 && !x.IsGenericMethodDefinition && x.GetParameters().Length == key.Item3);
					if (m != null) return m;
				}
				return null;
			});
		}

		/// <summary>Calls a message with no or one argument; true when the component has it. A sent
		/// message also reaches a receiver that takes the other number of arguments.</summary>
		internal static bool Invoke(Object c, string name, object arg, bool sent = false)
		{
			var m = Find(c.GetType(), name, arg == null ? 0 : 1) ?? (sent ? Find(c.GetType(), name, arg == null ? 1 : 0) : null);
			if (m == null) return false;
			object result;
			try
			{
				result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return true;
			}
			if (result is System.Collections.IEnumerator routine && c is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
				mb.StartCoroutine(routine);
			return true;
		}

		static void Call(Component c, string name)
		{
			if (c is Behaviour) Invoke(c, name, null);
		}

		/// <summary>A component added to an active object.</summary>
		internal static void Added(Component c)
		{
			Awake(c);
			if (c is Behaviour b && b.enabled && !c.m_destroyed) Call(c, "OnEnable");
		}

		static void Awake(Component c)
		{
			if (c is MonoBehaviour mb && !mb.m_awoken)
			{
				mb.m_awoken = true;
				Call(c, "Awake");
			}
		}

		internal static void Enabled(Behaviour b)
		{
			Awake(b);
			Call(b, "OnEnable");
		}

		internal static void Disabled(Component c)
		{
			Call(c, "OnDisable");
		}

		internal static void Destroyed(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				mb.StopAllCoroutines();
				if (mb.m_awoken) Call(c, "OnDestroy");
			}
		}

		/// <summary>The object's activity in the hierarchy changed: wake, enable or disable what it holds.</summary>
		internal static void ActivityChanged(GameObject go, bool active)
		{
			foreach (var c in go.m_components.ToArray())
			{
				if (c.m_destroyed) continue;
				if (active)
				{
					if (!go.activeInHierarchy) return;
					Awake(c);
					if (c is Behaviour b && b.enabled && !c.m_destroyed) Call(c, "OnEnable");
				}
				else
				{
					if (c is Behaviour b && b.enabled) Call(c, "OnDisable");
					if (c is MonoBehaviour mb) mb.StopAllCoroutines();
				}
			}
			foreach (var child in go.transform.m_children.ToArray())
				if (child.gameObject.activeSelf) ActivityChanged(child.gameObject, active);
		}
	}
}
