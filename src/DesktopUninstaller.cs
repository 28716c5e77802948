using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Deletes a game's folder and its recorded download path.
/// </summary>
public class DesktopUninstaller : IUninstaller
{
    public void UninstallGame(Content content, Action<bool> result)
    {
        try
        {
            Directory.Delete(content.gameFolder, true);
            PlatformDirectoryManager.Instance.RemoveGameDownloadPath(content.GameName);
            result?.Invoke(true);
        }
        catch (Exception e)
        {
            Debug.LogError("Couldn't uninstall " + content.GameName + ": " + e.Message);
            result?.Invoke(false);
        }
    }
}
