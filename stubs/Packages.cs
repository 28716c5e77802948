// Stand-ins for two packages that can't be had here: Crosstales.FB (the native folder dialog) and
// Microsoft.MixedReality.WebView (an embedded browser). Neither shows a window.
using System;
using System.IO;
using UnityEngine;

namespace Crosstales.FB
{
    public class FileBrowser
    {
        public static FileBrowser Instance { get; } = new FileBrowser();

        /// <summary>Where the chosen folder comes from: the host hands on the next typed line.</summary>
        public static Func<string> ReadLine = Console.ReadLine;

        public event Action<bool, string, string[]> OnOpenFoldersComplete;

        /// <summary>An existing folder is chosen; an empty line or a missing folder cancels.</summary>
        public void OpenSingleFolderAsync()
        {
            string folder = ReadLine()?.Trim();
            bool selected = !string.IsNullOrEmpty(folder) && Directory.Exists(folder);
            OnOpenFoldersComplete?.Invoke(selected, selected ? folder : "", selected ? new[] { folder } : new string[0]);
        }
    }
}

namespace Microsoft.MixedReality.WebView
{
    public interface IWebView { }

    public class WebView2 : MonoBehaviour, IWebView
    {
        public event Action<object, IWebView> WebViewReady;

        void Start() => WebViewReady?.Invoke(this, this);

        public void Load(string url) => Debug.Log("WebView2 loads " + url);

        public void MatchTextureSizeToRectTransform(RectTransform rectTransform, float quality) =>
            Debug.Log($"WebView2 texture fitted to {rectTransform.name}: {rectTransform.rect.size * quality}");
    }
}
