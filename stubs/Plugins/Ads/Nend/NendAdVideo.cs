// Stand-in for nend's Unity plugin video ads (NendUnityPlugin.AD.Video.NendAdVideo and
// NendAdRewardedVideo): Load takes a blank video, loaded a frame later; Show plays it to the end at
// once and reports AdCompleted then AdClosed a frame later. Shows nothing.
namespace NendUnityPlugin.AD.Video
{
	public delegate void NendAdVideoCallback(NendAdVideo instance);

	public abstract class NendAdVideo
	{
		readonly string m_spotId;
		readonly string m_apiKey;
		bool m_isLoaded;
		bool m_isReleased;
		int m_loadRequest;

		public event NendAdVideoCallback AdCompleted;
		public event NendAdVideoCallback AdClosed;

		protected NendAdVideo(string spotId, string apiKey)
		{
			m_spotId = spotId;
			m_apiKey = apiKey;
		}

		public bool IsLoaded() { return m_isLoaded && !m_isReleased; }

		public void Load()
		{
			if (m_isReleased) return;
			int request = ++m_loadRequest;
			PluginCallbacks.Later(() =>
			{
				if (!m_isReleased && request == m_loadRequest) m_isLoaded = true;
			});
		}

		public void Show()
		{
			if (!IsLoaded()) return;
			m_isLoaded = false;
			PluginCallbacks.Later(() =>
			{
				if (m_isReleased) return;
				AdCompleted?.Invoke(this);
				AdClosed?.Invoke(this);
			});
		}

		public void Release()
		{
			m_isReleased = true;
			m_isLoaded = false;
		}
	}

	public class NendAdRewardedVideo : NendAdVideo
	{
		NendAdRewardedVideo(string spotId, string apiKey) : base(spotId, apiKey) { }

		public static NendAdRewardedVideo NewVideoAd(string spotId, string apiKey)
		{
			return new NendAdRewardedVideo(spotId, apiKey);
		}
	}
}
