// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEventBase, UnityEvent, UnityEvent<T0>):
// runtime listeners, kept out of serialization so a cloned object starts with none, as in Unity; and the
// listeners a prefab holds (a target's method with an object argument), serialized so a clone keeps them
// pointing at its own objects. Those are called first.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] List<Delegate> m_Calls;
		[SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

		List<Delegate> Calls { get { return m_Calls ?? (m_Calls = new List<Delegate>()); } }

		internal void AddCall(Delegate call)
		{
			if (call != null) Calls.Add(call);
		}

		internal void RemoveCall(Delegate call)
		{
			if (call == null) return;
			Calls.RemoveAll(d => d.Equals(call));
		}

		/// <summary>A listener the prefab holds: `method` of `target`, called with `argument`.</summary>
		internal void AddPersistentCall(Object target, string method, Object argument)
		{
			m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = method, m_ObjectArgument = argument });
		}

		/// <summary>Calls the prefab's listeners; one whose target was destroyed is skipped.</summary>
		protected void InvokePersistent()
		{
			if (m_PersistentCalls == null) return;
			foreach (var call in m_PersistentCalls.ToArray())
			{
				if (call.m_Target == null) continue;
				var method = PersistentCall.MethodOf(call.m_Target.GetType(), call.m_MethodName);
				method.Invoke(call.m_Target, BindingFlags.DoNotWrapExceptions, null, new object[] { call.m_ObjectArgument }, null);
			}
		}

		/// <summary>Removes every listener added from code.</summary>
		public void RemoveAllListeners()
		{
			Calls.Clear();
		}

		/// <summary>The listeners as they stand when Invoke starts: changes made by a listener count from the next Invoke.</summary>
		internal Delegate[] Snapshot()
		{
			return m_Calls == null || m_Calls.Count == 0 ? Array.Empty<Delegate>() : m_Calls.ToArray();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public UnityEvent() { }

		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }

		public void Invoke()
		{
			InvokePersistent();
			foreach (var d in Snapshot()) ((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public UnityEvent() { }

		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

		public void Invoke(T0 arg0)
		{
			InvokePersistent();
			foreach (var d in Snapshot()) ((UnityAction<T0>)d)(arg0);
		}
	}

	[Serializable]
	class PersistentCall
	{
		[SerializeField] internal Object m_Target;
		[SerializeField] internal string m_MethodName;
		[SerializeField] internal Object m_ObjectArgument;

		/// <summary>The public method of that name that takes one argument.</summary>
		internal static MethodInfo MethodOf(Type type, string name)
		{
			return type.GetMethods().FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 1);
		}
	}
}
