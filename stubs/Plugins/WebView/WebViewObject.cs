// Stand-in for unity-webview's WebViewObject: Init keeps the callbacks, LoadURL records the URL and
// reports it loaded a frame later through the loaded callback, SetVisibility keeps the state, CallFromJS
// hands a page's message to the game; no page is fetched and nothing is shown.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	Action<string> m_onMessage;
	Action<string> m_onError;
	Action<string> m_onLoaded;
	int m_loadRequest;

	/// <summary>The last URL asked for.</summary>
	public string Url { get; private set; }

	/// <summary>Whether the view would be shown.</summary>
	public bool Visible { get; private set; }

	public void Init(Action<string> cb, bool transparent, string ua, Action<string> err, Action<string> ld, bool enableWKWebView)
	{
		m_onMessage = cb;
		m_onError = err;
		m_onLoaded = ld;
	}

	public void LoadURL(string url)
	{
		if (string.IsNullOrEmpty(url)) return;
		Url = url;
		int request = ++m_loadRequest;
		PluginCallbacks.Later(() =>
		{
			if (this == null || request != m_loadRequest) return;
			m_onLoaded?.Invoke(url);
		});
	}

	public void SetVisibility(bool visibility)
	{
		Visible = visibility;
	}

	/// <summary>Where the page's script talks to the game (the native side calls it); hands the message to Init's callback.</summary>
	public void CallFromJS(string message)
	{
		m_onMessage?.Invoke(message);
	}
}
