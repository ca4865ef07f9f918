// Stand-in for the embedded web view plugin (WebViewObject, not rebuilt): keeps the page and visibility;
// a URL finishes loading on a later frame (the load callback, or the error callback for a missing local file), and
// while the view is visible with a loaded page it shows a "[web view]" line naming that page.
using System;
using System.IO;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    private Action<string> onError;
    private Action<string> onLoaded;
    private Action<string> onStarted;

    private bool visible;
    private string loadedUrl;
    private int loadRequest;

    public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null,
        Action<string> httpErr = null, Action<string> ld = null, bool enableWKWebView = false, Action<string> started = null)
    {
        onError = err;
        onLoaded = ld;
        onStarted = started;
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
    }

    public void SetVisibility(bool v)
    {
        bool wasVisible = visible;
        visible = v;
        if (v && !wasVisible && loadedUrl != null) ShowPage();
    }

    public void LoadURL(string url)
    {
        int request = ++loadRequest;
        if (onStarted != null) Stubs.Loop.Later(0f, () => { if (request == loadRequest) onStarted(url); });
        Stubs.Loop.Later(0f, () =>
        {
            if (request != loadRequest) return; // a later LoadURL replaced this one
            string missing = MissingLocalFile(url);
            if (missing != null)
            {
                if (onError != null) onError("file not found: " + missing);
                return;
            }
            loadedUrl = url;
            if (visible) ShowPage();
            if (onLoaded != null) onLoaded(url);
        });
    }

    private void ShowPage()
    {
        Console.WriteLine("[web view] showing " + loadedUrl);
    }

    /// <summary>The local path of a file:// URL that does not exist, else null.</summary>
    private static string MissingLocalFile(string url)
    {
        if (url == null || !url.StartsWith("file://")) return null;
        string path = Uri.UnescapeDataString(url.Substring("file://".Length));
        return File.Exists(path) ? null : path;
    }
}
