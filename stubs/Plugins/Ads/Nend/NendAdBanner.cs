// Stand-in for nend's Unity plugin banner (NendUnityPlugin.AD.NendAdBanner): keeps its account and
// whether it is shown, loads a blank ad when it starts and reports AdLoaded a frame later; draws nothing.
using System;
using UnityEngine;
using NendUnityPlugin.Common;

namespace NendUnityPlugin.AD
{
	public class NendAdBanner : MonoBehaviour
	{
		[SerializeField] string m_androidApiKey;
		[SerializeField] int m_androidSpotId;
		[SerializeField] string m_iosApiKey;
		[SerializeField] int m_iosSpotId;
		[SerializeField] bool m_isShown = true;
		bool m_isLoaded;

		public event EventHandler AdLoaded;
		public event EventHandler<NendAdErrorEventArgs> AdFailedToReceive;

		public void SetAccount(string androidApiKey, int androidSpotId, string iosApiKey, int iosSpotId)
		{
			m_androidApiKey = androidApiKey;
			m_androidSpotId = androidSpotId;
			m_iosApiKey = iosApiKey;
			m_iosSpotId = iosSpotId;
		}

		void Start()
		{
			// The blank ad arrives from the ad server a frame later.
			PluginCallbacks.Later(() =>
			{
				if (this == null) return;
				m_isLoaded = true;
				AdLoaded?.Invoke(this, EventArgs.Empty);
			});
		}

		public void Show() { m_isShown = true; }
		public void Hide() { m_isShown = false; }
		public void Resume() { }
	}
}
