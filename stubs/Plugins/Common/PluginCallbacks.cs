// Part of the stand-ins for the third-party SDKs (ads, web view): the SDKs answer from their native
// side a frame or more later; here a hidden object runs those answers on the next frame of the pump.
using System;
using System.Collections;
using UnityEngine;

internal static class PluginCallbacks
{
	const string HostName = "[PluginCallbacks]";
	static PluginCallbackHost s_host;

	/// <summary>Runs the action on the next frame.</summary>
	public static void Later(Action action)
	{
		if (action == null) return;
		if (s_host == null)
		{
			var go = new GameObject(HostName);
			go.hideFlags = HideFlags.HideAndDontSave;
			UnityEngine.Object.DontDestroyOnLoad(go);
			s_host = go.AddComponent<PluginCallbackHost>();
		}
		s_host.StartCoroutine(Run(action));
	}

	static IEnumerator Run(Action action)
	{
		yield return null;
		action();
	}
}

/// <summary>The hidden object whose coroutines carry the SDKs' answers.</summary>
internal sealed class PluginCallbackHost : MonoBehaviour
{
}
