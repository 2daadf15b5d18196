// Stand-in for the gree unity-webview plugin's WebViewObject: no page is drawn; a loaded URL is printed to standard output as "WEBVIEW <url>" and reported loaded on the next frame.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    private Action<string> m_OnLoaded;
    private string m_Loading;

    public void Init(Action<string> cb, bool transparent, string ua, Action<string> err, Action<string> ld, bool enableWKWebView)
    {
        m_OnLoaded = ld;
    }

    public void LoadURL(string url)
    {
        m_Loading = url;
        Console.WriteLine("WEBVIEW " + url);
    }

    // Nothing is drawn, so the margins change nothing.
    public void SetMargins(int left, int top, int right, int bottom)
    {
    }

    // Nothing is drawn, so showing or hiding changes nothing.
    public void SetVisibility(bool v)
    {
    }

    // No page runs, so there is no script to run it in.
    public void EvaluateJS(string js)
    {
    }

    void Update()
    {
        if (m_Loading == null) return;
        string url = m_Loading;
        m_Loading = null;
        if (m_OnLoaded != null) m_OnLoaded(url);
    }
}
