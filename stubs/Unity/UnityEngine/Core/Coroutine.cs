// Stand-in for Unity's coroutines and yield instructions: a coroutine runs to its first yield when
// started, then the frame pump resumes it when what it waits for is over.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float m_until;
		public WaitForSecondsRealtime(float time) { m_until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_until; } }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_predicate;
		public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
		public override bool keepWaiting { get { return !m_predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_predicate;
		public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
		public override bool keepWaiting { get { return m_predicate(); } }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		bool m_raised;
		Action<AsyncOperation> m_completed;
		/// <summary>
		/// Here the completed event fires only when isDone is read, by the caller or by a coroutine
		/// waiting on it, while Unity raises it on its own when the operation finishes.
		/// </summary>
		public bool isDone { get { bool done = IsDoneCore(); if (done) RaiseCompleted(); return done; } }
		/// <summary>
		/// This stub gives only 0 or 1, unlike Unity, which reports fractions while an operation
		/// runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public int priority { get; set; }
		public event Action<AsyncOperation> completed
		{
			add { m_completed += value; if (m_raised) value(this); }
			remove { m_completed -= value; }
		}
		protected virtual bool IsDoneCore() { return true; }
		protected void RaiseCompleted()
		{
			if (m_raised) return;
			m_raised = true;
			m_completed?.Invoke(this);
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_root;
		readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		object m_waitingFor;
		float m_resumeAt;
		int m_yieldFrame;
		internal bool m_done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_root = routine;
			m_stack.Push(routine);
			Engine.AddCoroutine(this);
		}

		internal void Stop()
		{
			m_done = true;
			m_owner.m_coroutines.Remove(this);
		}

		/// <summary>True when what the coroutine waits for is over (checked by the frame pump).</summary>
		internal bool Ready(bool endOfFrame)
		{
			if (m_done) return false;
			if (m_owner == null || !m_owner.gameObject.activeInHierarchy) { Stop(); return false; }
			switch (m_waitingFor)
			{
				case WaitForEndOfFrame _: return endOfFrame;
				case null: return !endOfFrame && Time.frameCount > m_yieldFrame;
				case WaitForSeconds _: return !endOfFrame && Time.time >= m_resumeAt;
				case Coroutine c: return !endOfFrame && c.m_done;
				case CustomYieldInstruction y: return !endOfFrame && !y.keepWaiting;
				case AsyncOperation op: return !endOfFrame && op.isDone;
				default: return !endOfFrame && Time.frameCount > m_yieldFrame;
			}
		}

		/// <summary>Runs the coroutine on to its next yield.</summary>
		internal void Step()
		{
			while (!m_done)
			{
				var top = m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (m_done) return;
				if (!more)
				{
					m_stack.Pop();
					if (m_stack.Count == 0) { Stop(); return; }
					continue;
				}
				var y = top.Current;
				m_yieldFrame = Time.frameCount;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction))
				{
					m_stack.Push(nested);
					continue;
				}
				m_waitingFor = y;
				if (y is WaitForSeconds w) m_resumeAt = Time.time + w.m_Seconds;
				return;
			}
		}
	}
}
