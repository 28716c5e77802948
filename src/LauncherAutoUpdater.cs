using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using static UnityEngine.Networking.UnityWebRequest;
using File = System.IO.File;
using Debug = UnityEngine.Debug;

public class LauncherAutoUpdater : Singleton<LauncherAutoUpdater>, IItem
{
    string _downloadedVersion = "1.0.0";
    string _latestVersion;

    string _updateDirectory;
    string _updatePackagePath;
    string _extractedDir;

    string _parentDirPath;
    string _grandParentDirPath;

    ContentMetadata _metaData;

    [SerializeField] ConfirmationPopup _confirmationPopupPrefab;
    [SerializeField] LauncherUpdateUI _updateUI;

    IInstaller _installer;

    private void Start()
    {
        Initialize();
    }

    void Initialize()
    {
        _parentDirPath = Path.GetDirectoryName(Application.dataPath);
        _grandParentDirPath = Directory.GetParent(_parentDirPath).FullName;

        _updateDirectory = Path.Combine(Application.persistentDataPath, "Updates");
        _extractedDir = Path.Combine(_updateDirectory, "Extracted");
        ClearUpdateFiles(_updateDirectory);

        _installer = new DesktopInstaller();

        _downloadedVersion = "V" + Application.version;
    }

    public void SetUp(ContentMetadata metaData)
    {
        _metaData = metaData;
        _updatePackagePath = Path.Combine(_extractedDir, Path.GetFileName(GetDownloadUrl(_metaData)));
        Singleton<APIManager>.Instance.GetFileSize(GetDownloadUrl(metaData),
            (size) =>
            {
                _metaData.Launcher.downloadSize = size.ToString();
                Invoke("CheckForUpdate", 5f);
            });
    }

    public string GetDownloadedVersion()
    {

        _downloadedVersion = "V" + Application.version;
        return _downloadedVersion;
    }

    void CheckForUpdate()
    {
        _latestVersion = Singleton<PlatformDirectoryManager>.Instance.ExtractVersionFromUrl(GetDownloadUrl(_metaData));

        if (_downloadedVersion != _latestVersion)
        {
            ShowConfirmationPopup($"New update available on launcher!\nDo you want to update?\nFile size: {_metaData.Launcher.downloadSize}",
                () =>
                {
                    _updateUI = Instantiate(_updateUI);
                    DownloadAndInstallUpdate(GetDownloadUrl(_metaData));
                },
                null);
        }
    }

    string GetDownloadUrl(ContentMetadata metadata)
    {
#if UNITY_STANDALONE_OSX
        return metadata.Launcher.MacUrl;
#else
        return metadata.Launcher.WindowsUrl;
#endif
    }

    void ShowConfirmationPopup(string message, Action onConfirm, Action onCancel = null)
    {
        var popup = Instantiate(_confirmationPopupPrefab);
        popup.Show(message, onConfirm, onCancel);
    }

    void DownloadAndInstallUpdate(string downloadURL)
    {
        ClearUpdateFiles(_updateDirectory);
        Directory.CreateDirectory(_updateDirectory);

        Singleton<APIManager>.Instance.DownloadFile(downloadURL, _updatePackagePath,
            onSuccess: (path) =>
            {
                Destroy(_updateUI.gameObject);
                OnDownloadSuccess();
            },
            onError: (error) =>
            {
                _updateUI.ErrorDownloadingUpdate();
            },this);
    }

    void ClearUpdateFiles(string directory)
    {
        if (Directory.Exists(directory))
        {
            Directory.Delete(directory,true);
        }
    }

    void OnDownloadSuccess()
    {
        Debug.Log("Preparing Update...");
        PreparingDesktopUpdate();
    }

    void PreparingMobileUpdate()
    {
        Content content = new Content();
        content.gameFolder = _updateDirectory;
        _installer.InstallGame(_updatePackagePath, 
            (installed)=>
            {
                if(installed)
                Debug.Log("Update is sucess on android");
                else
                    ClearUpdateFiles(_updateDirectory);
            },content);
    }

    void PreparingDesktopUpdate()
    {
        _installer.InstallGame(_updatePackagePath, result: (installed) =>
        {
            if (installed && CreateUpdateScript())
            {
                ShowConfirmationPopup("Update downloaded. Do you want to restart the app to apply the update?", () =>
                {
                    RunUpdateAndQuit();
                });
            }
        });

    }

    bool CreateUpdateScript()
    {
#if UNITY_STANDALONE_WIN
        string updaterScriptPath = Path.Combine(_updateDirectory, "Updater.bat");
        return CreateWindowsUpdateScript(updaterScriptPath);
#elif UNITY_STANDALONE_OSX

        string updaterScriptPath = Path.Combine(_updateDirectory, "Updater.sh");
        return CreateMacUpdateScript(updaterScriptPath);
#else
        return true;
#endif
    }

    bool CreateWindowsUpdateScript(string updaterScriptPath)
    {
        string filePath= Directory.GetFiles(_extractedDir, "*.exe", SearchOption.AllDirectories).FirstOrDefault();

        if (filePath == null)
        {
            Debug.LogError("No .exe file found in the extracted directory.");
            return false;
        }

        string destinationPath = Directory.GetParent(filePath)?.FullName;

        Debug.Log("Exe parent dir is " + destinationPath);

        using (StreamWriter writer = new StreamWriter(updaterScriptPath))
        {
            writer.WriteLine("@echo off");
            writer.WriteLine("timeout /T 2");
            writer.WriteLine("del /F /S /Q \"" + _parentDirPath + "\\*\"");
            writer.WriteLine("for /D %%p in (\"" + _parentDirPath + "\\*\") do rmdir \"%%p\" /S /Q");
            writer.WriteLine("xcopy /Y /E \"" + destinationPath + "\\*\" \"" + _parentDirPath + "\\\"");
            writer.WriteLine("cd \"" + _grandParentDirPath + "\"");
            writer.WriteLine("ren \"" + Path.GetFileName(_parentDirPath) + "\" \"" + Path.GetFileNameWithoutExtension(_updatePackagePath) + "\"");

            // Find and run the .exe file
            writer.WriteLine("set \"exePath=\"");
            writer.WriteLine("for /r \"" + Path.Combine(_grandParentDirPath, Path.GetFileNameWithoutExtension(_updatePackagePath)) + "\" %%x in (*.exe) do (");
            writer.WriteLine("   set \"exePath=%%x\"");
            writer.WriteLine("   goto :foundExe");
            writer.WriteLine(")");
            writer.WriteLine(":foundExe");
            writer.WriteLine("if not \"%exePath%\"==\"\" (");
            writer.WriteLine("   start \"\" \"%exePath%\"");
            writer.WriteLine(")");

            writer.WriteLine("exit");
        }
        return true;
    }

    bool CreateMacUpdateScript(string updaterScriptPath)
    {
        string archiveFilePath = Directory.GetDirectories(_extractedDir, "*.app", SearchOption.AllDirectories).FirstOrDefault();

        if (archiveFilePath == null)
        {
            Debug.LogError("No .app file found in the extracted directory.");
            return false;
        }

        string appFileName = Path.GetFileNameWithoutExtension(_updatePackagePath) + ".app";
        Debug.Log("App file name is " + appFileName);

        string appDestinationPath = Path.Combine(_grandParentDirPath, appFileName);

        Debug.Log("App file name variable is " + appDestinationPath);

        using (StreamWriter writer = new StreamWriter(updaterScriptPath))
        {
            writer.WriteLine("#!/bin/bash");
            writer.WriteLine("set -e");
            writer.WriteLine("sleep 2");

            // Remove the original app directory
            writer.WriteLine("if [ -d \"" + _parentDirPath + "\" ]; then");
            writer.WriteLine("    echo \"Deleting parent directory...\";");
            writer.WriteLine("    rm -rf \"" + _parentDirPath + "\" || (echo 'Failed to delete parent directory.'; exit 1)");
            writer.WriteLine("else");
            writer.WriteLine("    echo \"Parent directory not found: " + _parentDirPath + "\";");
            writer.WriteLine("    exit 1;");
            writer.WriteLine("fi");

            //Copy .app file to the same hierarchy as the target directory
            writer.WriteLine("echo \"Copying .app file from " + archiveFilePath + " to " + _grandParentDirPath + "...\";");
            writer.WriteLine("cp -R \"" + archiveFilePath + "\" \"" + _grandParentDirPath + "\" || (echo 'Failed to copy .app file.'; exit 1)");

            // Search for the app copied with the .app extension in the _grandParentDirPath directory
            writer.WriteLine("echo \"Searching for .app file named '" + appFileName + "' in '" + _grandParentDirPath + "'...\";");
            writer.WriteLine("foundApp=$(find \"" + _grandParentDirPath + "\" -name \"" + appFileName + "\")");
            writer.WriteLine("if [ -d \"$foundApp\" ]; then");
            writer.WriteLine("    echo \"App found at: $foundApp, opening the app...\";");
            writer.WriteLine("    chmod +x \"$foundApp\"/Contents/MacOS/* || (echo 'Failed to make app executable.'; exit 1)");
            writer.WriteLine("    open \"$foundApp\" || (echo 'Failed to open the app.'; exit 1)");
            writer.WriteLine("else");
            writer.WriteLine("    echo \"No .app file found at the specified path.\";");
            writer.WriteLine("    exit 1;");
            writer.WriteLine("fi");
            writer.WriteLine("exit 0;");
        }

        Debug.Log("Before update process");
        // Make the Update.sh file executable
        Process.Start(new ProcessStartInfo()
        {
            FileName = "/bin/bash",
            Arguments = "-c \"chmod +x '" + updaterScriptPath.Replace("'", "'\\''") + "'\"",
            UseShellExecute = false,
            CreateNoWindow = true
        });

        Debug.Log("Update script created and made executable.");
        return true;
    }


    void RunUpdateAndQuit()
    {
        Debug.Log("Inside Run and Update");
#if UNITY_STANDALONE_WIN
        string updaterScriptPath = Path.Combine(_updateDirectory, "Updater.bat");
        Process.Start(new ProcessStartInfo()
        {
            FileName = "cmd.exe",
            Arguments = "/C start \"\" \"" + updaterScriptPath + "\"",
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true
        });
#elif UNITY_STANDALONE_OSX
        string updaterScriptPath = Path.Combine(_updateDirectory, "Updater.sh");
        Process.Start(new ProcessStartInfo()
        {
            FileName = "/bin/bash",
            ArgumentList = { updaterScriptPath },
            UseShellExecute = false,
            CreateNoWindow = true
        });
#elif UNITY_ANDROID
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
        AndroidJavaObject packageManager = context.Call<AndroidJavaObject>("getPackageManager");

        AndroidJavaObject intent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", Application.identifier);
        intent.Call<AndroidJavaObject>("setFlags", 0x10000000);
        currentActivity.Call("startActivity", intent);
#endif

        Application.Quit();
    }

    public void UpdateProgress(float progress)
    {
        _updateUI.UpdatePercentageText(progress*100);
    }
}
