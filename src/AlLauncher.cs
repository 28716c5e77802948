/*
 * Runs the game lifecycle of download, install, update, launch and uninstall by delegating to
 * desktop handler implementations created in Start. Download and update both build a versioned
 * folder under the default download path, store it in content.gameFolder, then chain the download
 * success callback into the installer. On any failure the new folder is deleted, and for updates
 * gameFolder is restored to the previous path, while a successful update deletes the old folder.
 * Handlers are null until Start has run.
 */
using System;
using System.IO;
using UnityEngine;

public class AlLauncher : Singleton<AlLauncher>
{
    IDownloadHandler downloadHandler;
    IInstaller installer;
    ILauncher launcher;
    IUpdater updater;
    IUninstaller uninstaller;

    private string _rootPath;
    private string UserName;
    private string Password;

    public static event Action<bool> ApplicationPause;

    protected override void Awake()
    {
        base.Awake();

        this._rootPath = Application.persistentDataPath;
    }

    private void Start()
    {
        Application.targetFrameRate = 30;

        InitializeHandlers();
    }

    /// <summary>
    /// If no LoginManager exists, the previously copied credentials, or null, are kept.
    /// </summary>
    private void SetUserData()
    {
        if (LoginManager.Instance != null)
        {
            this.UserName = LoginManager.Instance.username.text;
            this.Password = LoginManager.Instance.password.text;
        }
    }

    void InitializeHandlers()
    {
        downloadHandler = new DesktopDownloadHandler();
        installer = new DesktopInstaller();
        launcher = new DesktopLauncher();
        updater = new DesktopUpdater();
        uninstaller = new DesktopUninstaller();
    }

    public void DownloadAndInstallGame(Content content, Action<string> onSuccess, Action<string> onError, IItem caller)
    {
        // Example: GameName "My Game" with LatestVersion "1.2" gives a folder named "My-Game_1.2".
        content.gameFolder = Path.Combine(PlatformDirectoryManager.Instance.GetDefaultDownloadFolderPath(),
            ReplaceSpacesWithHyphens(content.GameName) + "_" + content.LatestVersion);

        // Created before content is handed to the download handler so the target path already
        // exists.
        MakeFolder(content.gameFolder);

        downloadHandler
            .DownloadGame(content, (zipPath) =>
            {
                installer
                    .InstallGame(zipPath, (result) =>
                    {
                        if (result)
                        {
                            onSuccess?.Invoke("Sucess");
                        }
                        else
                        {
                            // An install failure takes the same cleanup path as a download error,
                            // removing the new folder.
                            OnDownloadFailed("Installation failed", content, onError);
                        }
                    }, 
                    content);
            }, (errorMessage) =>
            {
                OnDownloadFailed(errorMessage, content, onError);
            }, caller);

    }

    private void OnDownloadFailed(string errorMessage, Content content, Action<string> onError)
    {
        onError?.Invoke(errorMessage);

        DeleteFolder(content.gameFolder);
    }

    public void UpdateGame(Content content, Action<string> onSuccess, Action<string> onError, IItem caller)
    {
        // Captured before gameFolder is overwritten; it is needed both to delete the old install
        // on success and to restore the path on failure.
        var oldVersionProjectFolder = content.gameFolder;

        content.gameFolder = Path.Combine(PlatformDirectoryManager.Instance.GetDefaultDownloadFolderPath(),
            ReplaceSpacesWithHyphens(content.GameName) + "_" + content.LatestVersion);

        MakeFolder(content.gameFolder);

        downloadHandler.UpdateGame(content, (zipPath) =>
        {
            installer
                .InstallGame(zipPath, (result) =>
                {
                    if (result)
                    {
                        // The old version is removed only after the new one installed
                        // successfully.
                        DeleteFolder(oldVersionProjectFolder);
                        onSuccess?.Invoke("Sucess");
                    }
                    else
                    {
                        OnUpdateFailed("Update installation failed", content, onError, oldVersionProjectFolder);
                    }
                }, content);
        }, (errorMessage) =>
        {
            OnUpdateFailed(errorMessage, content, onError, oldVersionProjectFolder);
        }, caller);
    }

    private void OnUpdateFailed(string errorMessage, Content content, Action<string> onError, string oldVersionProjectFolder)
    {
        onError?.Invoke(errorMessage);

        DeleteFolder(content.gameFolder);

        // Points content back at the old install, which is still on disk.
        content.gameFolder = oldVersionProjectFolder;
    }

    public void LaunchGame(string path)
    {
        // Credentials are read from the login fields at launch time, not cached earlier.
        this.SetUserData();

        launcher.LaunchGame(path, this.UserName, this.Password);
    }

    public void UninstallGame(Content content, Action<bool> onUninstallSucceed)
    {
        uninstaller.UninstallGame(content, (result) =>
        {
            if (result)
            {
                // State is reset only on success; the callback below receives the result either
                // way.
                content.IsDownloaded = false;
                content.IsUpdateAvailable = false;
                content.DownloadedVersion = "--";
            }

            onUninstallSucceed?.Invoke(result);
        });
    }

    private void MakeFolder(string path)
    {
        // CreateDirectory also creates any missing parent folders.
        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);
    }

    private void DeleteFolder(string path)
    {
        if(Directory.Exists(path))
            Directory.Delete(path,true);
    }

    public string ReplaceSpacesWithHyphens(string input)
    {
        if (!string.IsNullOrEmpty(input))
        {
            return input.Replace(" ", "-"); // Replace spaces with hyphens
        }
        // Only literal spaces are replaced; other whitespace stays.
        return input; // Return the original string if it's null or empty
    }

    void OnApplicationPause(bool isPaused)
    {
        // Relays Unity's pause notification, true when pausing, to static subscribers.
        ApplicationPause?.Invoke(isPaused);
    }
}
