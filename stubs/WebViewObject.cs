// Stand-in for the web-view plug-in that SampleWebView drives, written for this project; not the
// plug-in. There is no browser here: LoadURL logs the URL and keeps it.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    Action<string> callback;
    /// <summary>The last URL handed to LoadURL.</summary>
    public string url;

    public void Init(Action<string> cb = null)
    {
        callback = cb;
    }

    public void LoadURL(string url)
    {
        this.url = url;
        Debug.Log("WebViewObject.LoadURL " + url);
    }
}
