// Stand-in for maio's Unity plugin (Maio): Start readies blank ads a frame later; Show plays one to the
// end (nothing is drawn) and, a frame later, reports OnChangedCanShow(false), OnFinishedAd (not skipped)
// and OnClosedAd, then OnChangedCanShow(true) once the next one is ready.
using System;
using System.Collections.Generic;

public static class Maio
{
	static bool s_started;
	static bool s_testMode;
	static readonly HashSet<string> s_showing = new HashSet<string>();

	public static event Action<string, bool> OnChangedCanShow;
	public static event Action<string, int, bool, string> OnFinishedAd;
	public static event Action<string> OnClosedAd;

	public static void SetAdTestMode(bool adTestMode) { s_testMode = adTestMode; }

	public static void Start(string mediaId)
	{
		PluginCallbacks.Later(() => s_started = true);
	}

	public static bool CanShow(string zoneId)
	{
		return s_started && !s_showing.Contains(zoneId ?? "");
	}

	public static void Show(string zoneId)
	{
		zoneId = zoneId ?? "";
		if (!CanShow(zoneId)) return;
		s_showing.Add(zoneId);
		PluginCallbacks.Later(() =>
		{
			OnChangedCanShow?.Invoke(zoneId, false);
			OnFinishedAd?.Invoke(zoneId, 0, false, "");
			OnClosedAd?.Invoke(zoneId);
			PluginCallbacks.Later(() =>
			{
				s_showing.Remove(zoneId);
				OnChangedCanShow?.Invoke(zoneId, true);
			});
		});
	}
}
