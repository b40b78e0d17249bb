// Stand-in for nend's Unity plugin interstitial (NendUnityPlugin.AD.NendAdInterstitial): Load takes a
// blank ad and reports AdLoaded a frame later; Show of a loaded spot reports AdShown a frame later. Draws nothing.
using System;
using System.Collections.Generic;

namespace NendUnityPlugin.AD
{
	public class NendAdInterstitial
	{
		static NendAdInterstitial s_instance;
		readonly HashSet<string> m_loadedSpots = new HashSet<string>();

		public static NendAdInterstitial Instance
		{
			get { return s_instance ?? (s_instance = new NendAdInterstitial()); }
		}

		public event EventHandler AdLoaded;
		public event EventHandler AdClicked;
		public event EventHandler AdShown;

		public void Load(string apiKey, string spotId)
		{
			PluginCallbacks.Later(() =>
			{
				m_loadedSpots.Add(spotId ?? "");
				AdLoaded?.Invoke(this, EventArgs.Empty);
			});
		}

		public void Show(string spotId)
		{
			if (!m_loadedSpots.Contains(spotId ?? "")) return;
			PluginCallbacks.Later(() => AdShown?.Invoke(this, EventArgs.Empty));
		}
	}
}
