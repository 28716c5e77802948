/*
 * Contract for downloading or updating a Content item, reporting a string result or error through
 * callbacks and passing the requesting IItem.
 */
using System;

public interface IDownloadHandler
{
    void DownloadGame(Content content,Action<string> onComplete, Action<string> onError, IItem caller);
    void UpdateGame(Content content, Action<string> onComplete , Action<string> onError, IItem caller);
}
