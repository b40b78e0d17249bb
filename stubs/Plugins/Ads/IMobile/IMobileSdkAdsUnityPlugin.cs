// Stand-in for i-mobile's Unity plugin (IMobileSdkAdsUnityPlugin): records the registered spots and the
// observers, "shows" a blank ad (nothing is drawn) and, a frame later, sends imobileSdkAdsSpotDidShow
// to the observer objects as the plugin's native side does.
using System.Collections.Generic;
using UnityEngine;

public class IMobileSdkAdsUnityPlugin
{
	public enum AdType { BANNER, BIG_BANNER, MEDIUM_RECTANGLE }
	public enum AdAlignPosition { LEFT, CENTER, RIGHT }
	public enum AdValignPosition { TOP, MIDDLE, BOTTOM }

	static readonly List<string> s_observers = new List<string>();
	static readonly Dictionary<string, string[]> s_registeredSpots = new Dictionary<string, string[]>();
	static readonly HashSet<string> s_startedSpots = new HashSet<string>();
	static readonly Dictionary<int, bool> s_visibility = new Dictionary<int, bool>();
	static bool s_testMode;
	static int s_nextAdViewId;

	public static void setTestMode(bool testMode) { s_testMode = testMode; }

	/// <summary>The object of that name receives the plugin's messages.</summary>
	public static void addObserver(string gameObjectName)
	{
		if (!string.IsNullOrEmpty(gameObjectName) && !s_observers.Contains(gameObjectName)) s_observers.Add(gameObjectName);
	}

	public static void registerInline(string partnerId, string mediaId, string spotId)
	{
		s_registeredSpots[spotId ?? ""] = new[] { partnerId, mediaId };
	}

	public static void start(string spotId)
	{
		s_startedSpots.Add(spotId ?? "");
	}

	/// <summary>Shows a blank ad at that place; returns the id of its view.</summary>
	public static int show(string spotId, AdType type, int x, int y)
	{
		int adViewId = ++s_nextAdViewId;
		s_visibility[adViewId] = true;
		PluginCallbacks.Later(() => Notify("imobileSdkAdsSpotDidShow", spotId ?? ""));
		return adViewId;
	}

	public static void setVisibility(int adViewId, bool visible)
	{
		if (s_visibility.ContainsKey(adViewId)) s_visibility[adViewId] = visible;
	}

	static void Notify(string message, string value)
	{
		foreach (var name in s_observers.ToArray())
		{
			var go = GameObject.Find(name);
			if (go != null) go.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
		}
	}
}
