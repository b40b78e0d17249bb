// Stand-in for Unity's player loop: the start (or a test) calls Engine.Frame() and one frame runs:
// Start, the 2D contact step (Physics2D's trigger and collision messages), Update, Invoke,
// coroutines, LateUpdate, end-of-frame coroutines, then the due Destroys.
// Time advances by a fixed step each frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Unscaled seconds one frame lasts.</summary>
		public static float FrameStep = 1f / 30f;

		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<float, Object>> s_destroys = new List<KeyValuePair<float, Object>>();
		static readonly List<(MonoBehaviour owner, string method, float at)> s_invokes = new List<(MonoBehaviour, string, float)>();

		internal static void AddCoroutine(Coroutine co) { s_coroutines.Add(co); }
		internal static void ScheduleDestroy(Object obj, float at) { s_destroys.Add(new KeyValuePair<float, Object>(at, obj)); }
		internal static void AddInvoke(MonoBehaviour owner, string method, float at) { s_invokes.Add((owner, method, at)); }

		/// <summary>Runs one frame.</summary>
		public static void Frame()
		{
			Time.Advance(FrameStep);
			var scene = GameObject.SceneObjects().ToArray();
			ForEachBehaviour(scene, mb =>
			{
				if (mb.m_started) return;
				mb.m_started = true;
				Lifecycle.Invoke(mb, "Start", null);
			});
			Physics2D.Step();
			ForEachBehaviour(scene, mb => { if (mb.m_started) Lifecycle.Invoke(mb, "Update", null); });
			foreach (var inv in s_invokes.Where(i => i.at <= Time.time).ToArray())
			{
				s_invokes.Remove(inv);
				if (inv.owner != null && inv.owner.isActiveAndEnabled) Lifecycle.Invoke(inv.owner, inv.method, null);
			}
			RunCoroutines(false);
			ForEachBehaviour(scene, mb => { if (mb.m_started) Lifecycle.Invoke(mb, "LateUpdate", null); });
			RunCoroutines(true);
			foreach (var d in s_destroys.Where(d => d.Key <= Time.time).ToArray())
			{
				s_destroys.Remove(d);
				if (d.Value) d.Value.DestroyNow();
			}
			s_coroutines.RemoveAll(c => c.m_done);
		}

		/// <summary>Runs frames until the condition holds; false when maxFrames passed first.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Frame();
			}
			return condition();
		}

		/// <summary>Empties the scene and starts time again (for a fresh start in one process).</summary>
		public static void Reset()
		{
			foreach (var go in GameObject.SceneObjects())
				if (go && go.transform.parent == null) go.DestroyNow();
			GameObject.ClearScene();
			s_coroutines.Clear();
			s_destroys.Clear();
			s_invokes.Clear();
			Physics2D.ResetContacts();
			Time.Reset();
			Input.Reset();
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var co in s_coroutines.ToArray())
				if (co.Ready(endOfFrame)) co.Step();
		}

		static void ForEachBehaviour(GameObject[] scene, Action<MonoBehaviour> action)
		{
			foreach (var go in scene)
			{
				if (!go.activeInHierarchy) continue;
				foreach (var c in go.m_components.ToArray())
					if (c is MonoBehaviour mb && mb.enabled && !mb.m_destroyed && go.activeInHierarchy) action(mb);
			}
		}
	}

	public static class Time
	{
		static float s_timeScale = 1f;
		public static int frameCount { get; private set; }
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get { return s_timeScale; } set { s_timeScale = Math.Max(0f, value); } }

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			unscaledTime += step;
			deltaTime = step * s_timeScale;
			time += deltaTime;
		}
		internal static void Reset()
		{
			frameCount = 0;
			time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
			s_timeScale = 1f;
		}
	}
}
