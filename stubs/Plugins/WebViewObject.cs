// Stand-in for the gree unity-webview plugin's WebViewObject: no page is drawn; a loaded URL is printed to standard output as "WEBVIEW <url>" and reported loaded on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    private Action<string> m_OnLoaded;
    private string m_Loading;

    public string Url { get; private set; }

    public bool Visible { get; private set; }

    public List<string> EvaluatedScripts { get; } = new List<string>();

    public void Init(Action<string> cb, bool transparent, string ua, Action<string> err, Action<string> ld, bool enableWKWebView)
    {
        m_OnLoaded = ld;
    }

    public void LoadURL(string url)
    {
        Url = url;
        m_Loading = url;
        Console.WriteLine("WEBVIEW " + url);
    }

    // Nothing is drawn, so the margins change nothing.
    public void SetMargins(int left, int top, int right, int bottom)
    {
    }

    public void SetVisibility(bool v)
    {
        Visible = v;
    }

    public void EvaluateJS(string js)
    {
        EvaluatedScripts.Add(js);
    }

    void Update()
    {
        if (m_Loading == null) return;
        string url = m_Loading;
        m_Loading = null;
        if (m_OnLoaded != null) m_OnLoaded(url);
    }
}
