// Stand-in for the Five ad SDK as the game reaches it (FiveHelper, the SDK's helper, which the scripts
// call and src/ does not hold): InitInterstitial loads a blank interstitial a frame later; ShowInterstitial shows it
// (nothing is drawn) and it is closed at once.
public static class FiveHelper
{
	static bool s_initialized;
	static bool s_interstitialLoaded;

	public static void InitInterstitial()
	{
		if (s_initialized) return;
		s_initialized = true;
		PluginCallbacks.Later(() => s_interstitialLoaded = true);
	}

	public static void ShowInterstitial()
	{
		if (!s_interstitialLoaded) return;
		// Shown and closed; the next one loads a frame later.
		s_interstitialLoaded = false;
		PluginCallbacks.Later(() => s_interstitialLoaded = true);
	}
}
