using System;
using System.IO;

/// <summary>
/// Downloads a game's Windows package into its game folder, keeping the file name of the URL.
/// </summary>
public class DesktopDownloadHandler : IDownloadHandler
{
    public void DownloadGame(Content content, Action<string> onComplete, Action<string> onError, IItem caller)
    {
        string zipPath = Path.Combine(content.gameFolder, Path.GetFileName(content.WindowsDownloadUrl));
        APIManager.Instance.DownloadFile(content.WindowsDownloadUrl, zipPath, onComplete, onError, caller);
    }

    public void UpdateGame(Content content, Action<string> onComplete, Action<string> onError, IItem caller)
    {
        DownloadGame(content, onComplete, onError, caller);
    }
}
