// Stand-in for Tapjoy's Unity plugin placements (TapjoyUnity.TJPlacement): RequestContent takes blank
// content and reports OnContentReady a frame later; ShowContent plays it through (nothing is drawn) and a
// frame later reports OnVideoComplete and OnContentDismiss.
namespace TapjoyUnity
{
	public class TJPlacement
	{
		public delegate void OnContentReadyHandler(TJPlacement placement);
		public delegate void OnVideoCompleteHandler(TJPlacement placement);
		public delegate void OnContentDismissHandler(TJPlacement placement);

		public static event OnContentReadyHandler OnContentReady;
		public static event OnVideoCompleteHandler OnVideoComplete;
		public static event OnContentDismissHandler OnContentDismiss;

		readonly string m_name;
		bool m_contentReady;
		bool m_showing;

		TJPlacement(string name) { m_name = name; }

		public static TJPlacement CreatePlacement(string placementName)
		{
			return new TJPlacement(placementName);
		}

		public string GetName() { return m_name; }
		public bool IsContentAvailable() { return m_contentReady; }
		public bool IsContentReady() { return m_contentReady; }

		public void RequestContent()
		{
			if (m_showing) return;
			PluginCallbacks.Later(() =>
			{
				m_contentReady = true;
				OnContentReady?.Invoke(this);
			});
		}

		public void ShowContent()
		{
			if (!m_contentReady || m_showing) return;
			m_contentReady = false;
			m_showing = true;
			PluginCallbacks.Later(() =>
			{
				m_showing = false;
				OnVideoComplete?.Invoke(this);
				OnContentDismiss?.Invoke(this);
			});
		}
	}
}
