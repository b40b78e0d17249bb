// Stand-in for Unity's Input: there is no screen to touch, so there are no touches and no keys
// unless the start or a test gives them with SetTouches / SetKeyDown. The mouse position follows
// the first touch, as it does on a phone.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
		Mouse0 = 323,
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4,
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public sealed class Input
	{
		static Touch[] s_touches = new Touch[0];
		static Vector3 s_mousePosition;
		static readonly Dictionary<KeyCode, int> s_keyDownFrame = new Dictionary<KeyCode, int>();

		public static int touchCount { get { return s_touches.Length; } }
		public static Touch GetTouch(int index) { return s_touches[index]; }
		public static Vector3 mousePosition { get { return s_mousePosition; } }
		public static bool GetKeyDown(KeyCode key) { return s_keyDownFrame.TryGetValue(key, out int frame) && frame == Time.frameCount; }

		/// <summary>Not Unity's: the touches on the screen from now on, until set again.</summary>
		public static void SetTouches(params Touch[] touches)
		{
			s_touches = touches != null ? (Touch[])touches.Clone() : new Touch[0];
			if (s_touches.Length > 0) s_mousePosition = s_touches[0].position;
		}

		/// <summary>Not Unity's: the key goes down in the next frame the pump runs.</summary>
		public static void SetKeyDown(KeyCode key)
		{
			s_keyDownFrame[key] = Time.frameCount + 1;
		}

		/// <summary>No touches and no keys down (a fresh start).</summary>
		internal static void Reset()
		{
			SetTouches();
			s_keyDownFrame.Clear();
		}
	}
}
