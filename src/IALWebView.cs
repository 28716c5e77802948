/*
 * Contract for a web view that loads URLs, resizes to a RectTransform and is disposed.
 */
using UnityEngine;

public interface IALWebView
{
    void LoadURL(string url);
    void Resize(RectTransform rectTransform, float Quality); 
    void Dispose();
}
