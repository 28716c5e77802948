using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using UnityEngine;

/// <summary>
/// Extracts a package on a worker thread and reports back on the main thread. With a content the
/// package goes into its game folder, which is then recorded; without one it is extracted beside
/// the zip.
/// </summary>
public class DesktopInstaller : IInstaller
{
    public void InstallGame(string zipPath, Action<bool> result, Content content = null)
    {
        // Taken here, on the main thread, because the dispatcher creates its GameObject on first use.
        UnityMainThreadDispatcher dispatcher = UnityMainThreadDispatcher.Instance();
        string destination = content != null ? content.gameFolder : Path.GetDirectoryName(zipPath);

        new Thread(() =>
        {
            bool extracted;
            try
            {
                ZipFile.ExtractToDirectory(zipPath, destination, true);
                File.Delete(zipPath);
                extracted = true;
            }
            catch (Exception e)
            {
                Debug.LogError("Couldn't extract " + zipPath + ": " + e.Message);
                extracted = false;
            }

            dispatcher.Enqueue(() =>
            {
                if (extracted && content != null)
                {
                    PlatformDirectoryManager.Instance.AddOrUpdateGameDownloadPath(content.GameName, content.gameFolder);
                }
                result?.Invoke(extracted);
            });
        }).Start();
    }
}
