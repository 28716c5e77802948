/*
 * Loads a page into a Windows WebView2 and sizes its texture to a UI rect. TestingWebview waits
 * half a second, then asks WebViewFactory for the shared view. The factory creates one
 * WindowsWebViewAdapter, caches it in a static field, and is called back when the adapter's
 * WebView2 reports ready. Later requests get the cached adapter at once, and DisposeWebView
 * destroys it and clears the cache, so the next request builds a new one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Microsoft.MixedReality.WebView;

public class TestingWebview : MonoBehaviour
{
    public RectTransform webUI; // Reference to your UI RawImage or a RectTransform for sizing.
    private IALWebView webView;

    IEnumerator Start()
    {
        // Event subscription delay
        yield return new WaitForSeconds(0.5f);
        
        // Get the web view instance
        WebViewFactory.GetWebView((view) =>
        {
            var testUrl = "https://www.youtube.com/embed/XtOLyo-3tzA?si=dznMQ00aJhooY_6c";

            webView = view;
            webView.LoadURL(testUrl);
            webView.Resize(webUI,2f); // Resize the UI image to match the web view texture size

            Debug.Log(" Callback received on Testing Webview object");
        });
    }
}

public class WebViewFactory
{
    public static IALWebView _webViewInstance;

    public static void GetWebView(System.Action<IALWebView> onWebViewCreated)
    {
        if (_webViewInstance == null)
        {
            // The field takes the adapter as soon as its constructor returns, so a request made
            // before the view is ready goes down the else branch and is answered at once. The
            // lambda later stores that same adapter again.
            _webViewInstance = new WindowsWebViewAdapter((webViewInstance) =>
            {
                _webViewInstance = webViewInstance; 
                onWebViewCreated?.Invoke(_webViewInstance);
            });
        }else {
            onWebViewCreated?.Invoke(_webViewInstance);
        }
    }

    public static void DisposeWebView()
    {
        if(_webViewInstance != null)
        {
            _webViewInstance.Dispose();
            _webViewInstance = null;
        }
    }
}

// Windows specific WebView adapter
public class WindowsWebViewAdapter : IALWebView
{
    private WebView2 _webView;
    private System.Action<IALWebView> _callback;

    public WindowsWebViewAdapter(System.Action<IALWebView> onWebViewCreated)
    {
        _callback = onWebViewCreated;
        CreateWebView();
    }
    
    public void CreateWebView()
    {
        if (_webView == null)
        {
            _webView = new GameObject("WebView").AddComponent<WebView2>();
            // Readiness comes only through this event, and OnWebViewReady passes the adapter
            // itself, not the WebView2, to the stored callback.
            _webView.WebViewReady += OnWebViewReady;
        }
    }

    void OnWebViewReady(object sender,IWebView e)
    {
        _callback?.Invoke(this);
    }

    public void LoadURL(string url)
    {
        if (_webView != null)
        {
            _webView.Load(url);
        }
    }

    public void Resize(RectTransform rectTransform, float quality)
    {
        if (_webView != null)
        {
            _webView.MatchTextureSizeToRectTransform(rectTransform, quality);
        }
    }
    
    public void Dispose()
    {
        if (_webView != null)
        {
            UnityEngine.Object.Destroy(_webView.gameObject);
        }
        
    }
}
