using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Manages directory paths and their corresponding game names.
/// </summary>

public class PlatformDirectoryManager : Singleton<PlatformDirectoryManager>
{
    // Path to the file where directory paths will be stored
    private string _rootPath;
    /// <summary>
    /// Loaded in Awake before any caller can reach the add, remove or feed methods, which all
    /// assume gameDownloadPaths is not null.
    /// </summary>
    private string _gameDownloadPathsFilePath;

    [SerializeField]
    private GameDownloadPathList gameDownloadPaths;

    private IPlatformDirectory platformDirectory;
    
    [SerializeField]
    private ConfirmationPopup _confirmationPopupPrefab; // Assign in the inspector or via code

    protected override void Awake()
    {
        // Call the base class's Awake method to initialize the singleton properly
        base.Awake();
        // Initialize the path to the file where directory information will be stored
        _rootPath = Application.persistentDataPath;
        _gameDownloadPathsFilePath = Path.Combine(_rootPath, "gameDownloadPaths.json");
        LoadGameDownloadPaths();
        // Only the Windows lookup is wired in, so all executable and version logic goes through
        // this object.
        platformDirectory = new WindowsDirectory();
    }

    public void FeedGameDirectoryInfo(List<Content> contents)
    {
        platformDirectory.FeedGameDirectoryInfo(contents, gameDownloadPaths, this);
    }

    // Load directory paths and their corresponding game names from a file
    private void LoadGameDownloadPaths()
    {
         if (File.Exists(_gameDownloadPathsFilePath))
        {
            string json = File.ReadAllText(_gameDownloadPathsFilePath);
            // A file holding just "null" deserializes to null, so this falls back to an empty
            // list.
            gameDownloadPaths = JsonConvert.DeserializeObject<GameDownloadPathList>(json) ?? new GameDownloadPathList();
        }
        else
        {
            Debug.Log("Path is not there");
            gameDownloadPaths = new GameDownloadPathList();
        }
    }

    // Save directory paths and their corresponding game names to a file
    private void SaveGameDownloadPaths()
    {
         // Every change rewrites the whole file with the full list.
         string json = JsonConvert.SerializeObject(gameDownloadPaths);
        File.WriteAllText(_gameDownloadPathsFilePath, json);
    }

    // Add or update a directory path and its corresponding game name
    public void AddOrUpdateGameDownloadPath(string gameName, string downloadPath)
    {
        // Entries are keyed by exact, case-sensitive game name, so one name keeps at most one
        // path.
        var existingPath = gameDownloadPaths.Paths.FirstOrDefault(p => p.GameName == gameName);
        if (existingPath == null)
        {
            gameDownloadPaths.Paths.Add(new GameDownloadPath { GameName = gameName, DownloadPath = downloadPath });
        }
        else
        {
            existingPath.DownloadPath = downloadPath;
        }
        SaveGameDownloadPaths();
    }


    public void RemoveGameDownloadPath(string gameName)
    {
        Debug.Log("Game name is :" + gameName);
        var pathToRemove = gameDownloadPaths.Paths.FirstOrDefault(p => p.GameName == gameName);
        if (pathToRemove != null)
        {
            Debug.Log(" " + gameName + " removed from the download path");
            gameDownloadPaths.Paths.Remove(pathToRemove);
            SaveGameDownloadPaths();
        }
    }
    
    public void SetDefaultDownloadFolderPath(string path)
    {
        gameDownloadPaths.DefaultDownloadFolder = path;
        SaveGameDownloadPaths();
    }
    

    public string GetDefaultDownloadFolderPath()
    {
        var folderPath = gameDownloadPaths.DefaultDownloadFolder;
        // An unset or empty default falls back to the app's persistent data folder.
        if (string.IsNullOrEmpty(folderPath))
        {
            folderPath = _rootPath;
        }

        return folderPath;
    }

    public string SearchForExecutableFile(Content content)
    {
        return platformDirectory.SearchForExecutableFile(content);
    }

    /// <summary>
    /// Takes the text after the last underscore of the file name without its extension, e.g.
    /// "Game_1.2.zip" gives "1.2". No underscore, or one at the very end, gives an empty string.
    /// </summary>
    public string ExtractVersionFromUrl(string downloadUrl)
    {
        downloadUrl = Path.GetFileNameWithoutExtension(downloadUrl);
        int lastUnderscoreIndex = downloadUrl.LastIndexOf('_');
        if (lastUnderscoreIndex != -1 && lastUnderscoreIndex < downloadUrl.Length - 1)
        {
            return downloadUrl.Substring(lastUnderscoreIndex + 1);
        }

        return string.Empty; // Return empty if no version is found
    }

    public void ShowConfirmationPopup(string message1, string message2, Action onConfirm, Action onCancel)
    {
        var popup = Instantiate(_confirmationPopupPrefab);
        popup.Show(message1,message2 ,onConfirm, onCancel);
    }
}
