/*
 * Drives a WebViewObject. ReDraw registers the page-message, error and load handlers, then loads
 * the URL; the view becomes visible only when a load is reported. Page messages are URL-unescaped.
 * Messages starting with "#" are split at the first "?" into a tag and a parameter and sent to the
 * tag receiver, and messages starting with "http" navigate the view. CloseView hides the view.
 */
using System;
using static GameData;
using UnityEngine;

public class WebViewService
{
    WebViewTagCallBackReceiver m_tagCallBackReceiver;
    private WebViewObject m_view;
    private RectTransform m_resizeTransform;

    public WebViewService(WebViewTagCallBackReceiver _tagCallBackReceiver, WebViewObject _view, RectTransform _resizeTransform)
    {
        m_tagCallBackReceiver = _tagCallBackReceiver;
        m_view = _view;
        m_resizeTransform = _resizeTransform;
    }

    public void ReDraw(string _url)
    {
        Debug.Log($"Opening Webview: {_url}");
        m_view.Init(
            msg =>
            {
                Debug.Log(string.Format("CallFromJS[{0}]", msg));
                var data = WWW.UnEscapeURL(msg);
                var subMsg = string.Empty;
                if (data.StartsWith("#"))
                {
                    // "#accept?x=1" gives tag "#accept" and parameter "x=1"; without a "?" the
                    // parameter is empty.
                    if (data.Contains("?"))
                    {
                        subMsg = data.Substring(data.IndexOf("?", StringComparison.Ordinal) + 1);
                        data = data.Substring(0,data.IndexOf("?", StringComparison.Ordinal));
                    }
                    m_tagCallBackReceiver.ExecCallBack(data, subMsg);
                }
                else if (data.StartsWith("http") || data.StartsWith("https"))
                {
                    m_view.LoadURL(data);
                }
            },
            false,
            string.Empty,
            msg => { Debug.Log(string.Format("CallOnError[{0}]", msg)); },
            msg =>
            {
                Debug.Log(string.Format("CallOnLoaded[{0}]", msg));
                // Visibility is switched on only here, after a page has loaded.
                m_view.SetVisibility(true);
            },
            true
        );
        m_view.LoadURL(_url);
    }

    public void CloseView()
    {
        m_view.SetVisibility(false);
    }
}
