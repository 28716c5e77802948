/*
 * Reconciles saved download folders with a list of games on Windows. FeedGameDirectoryInfo looks
 * up each game's saved path and sets its latest version from the download URL. It passes folders
 * whose name starts with the game name to ProcessDirectory, which reads the installed version from
 * the folder name and flags updates. Missing or mismatched folders drop their saved path through
 * the PlatformDirectoryManager, and a folder with no executable is deleted outright.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

public class WindowsDirectory : IPlatformDirectory
{
    private PlatformDirectoryManager _platformDirectoryManager;

    public bool IsDirectoryValid(string dirPath, string gameName)
    {
        string dirName = new DirectoryInfo(dirPath).Name;
        string normalizedDirName = NormalizeString(dirName);
        string normalizedGameName = NormalizeString(gameName);
        // Example: folder "Space-Race_1.2" normalizes to "space race 1.2", which starts with
        // "space race" for a game named "Space_Race".
        return normalizedDirName.StartsWith(normalizedGameName, StringComparison.OrdinalIgnoreCase);
    }

    private string NormalizeString(string input)
    {
        return input.Replace('-', ' ')
            .Replace('_', ' ')
            .Trim()
            .ToLower();
    }

    private void ProcessDirectory(string dirPath, Content content)
    {
        if (Directory.Exists(dirPath))
        {
            // A folder with no executable is deleted with all its contents and its saved path
            // removed; one whose search failed (null) is kept.
            if (SearchForExecutableFile(dirPath) == "")
            {
                Directory.Delete(dirPath, true);
                _platformDirectoryManager.RemoveGameDownloadPath(content.GameName);
                content.IsDownloaded = false;
            }
            else
            {
                // The version is the text after the last underscore, e.g. "Game_1.0.3" gives
                // "1.0.3"; a name without an underscore yields the whole name.
                content.DownloadedVersion = new DirectoryInfo(dirPath).Name.Split('_').Last();
                // Any difference, not only a newer version, counts as an update.
                content.IsUpdateAvailable = content.DownloadedVersion != content.LatestVersion;
                content.IsDownloaded = true;
                content.gameFolder = dirPath;
            }
        }
        else
        {
            content.IsDownloaded = false;
        }
    }

    public string SearchForExecutableFile(Content content)
    {
        return SearchForExecutableFile(content.gameFolder);
    }

    private string SearchForExecutableFile(string folderPath)
    {
        // A missing folder is reported as "", the same as no executable.
        if (!Directory.Exists(folderPath))
            return "";

        try
        {
            // Search for executable files (*.exe) in the folder
            string[] exeFiles = Directory.GetFiles(folderPath, "*.exe", SearchOption.AllDirectories);

            // Return the first executable file found, if any
            return exeFiles.FirstOrDefault(file => !file.Contains("UnityCrashHandler64.exe")) ?? "";
        }
        catch
        {
            // An error is reported as null, apart from no executable.
            return null; // Return null if an error occurs
        }
    }

    public void FeedGameDirectoryInfo(List<Content> contents, GameDownloadPathList gameDownloadPaths,
        PlatformDirectoryManager platformDirectoryManager)
    {
        // Stored on each call because ProcessDirectory needs it to remove saved paths.
        _platformDirectoryManager = platformDirectoryManager;
        var directories =
            gameDownloadPaths.Paths.Select(p => new { GameName = p.GameName, Path = p.DownloadPath })
                .ToList();
        foreach (var content in contents)
        {
            // Set for every game, downloaded or not; e.g. ".../Game_2.1.zip" gives "2.1", the same
            // last-underscore rule ProcessDirectory applies to folder names.
            content.LatestVersion = platformDirectoryManager.ExtractVersionFromUrl(content.WindowsDownloadUrl);
            // Only the first saved entry with a matching game name is used.
            var fileInfo = directories.FirstOrDefault(p => p.GameName == content.GameName);
            if (fileInfo != null)
            {
                string folderPath = fileInfo.Path;
                if (Directory.Exists(folderPath))
                {
                    if (IsDirectoryValid(folderPath, content.GameName))
                    {
                        ProcessDirectory(folderPath, content);
                    }
                    else
                    {
                        // A folder named for another game is kept on disk, but its saved path is
                        // forgotten.
                        content.IsDownloaded = false;
                        platformDirectoryManager.RemoveGameDownloadPath(content.GameName);
                    }
                }
                else
                {
                    content.IsDownloaded = false;
                    platformDirectoryManager.RemoveGameDownloadPath(content.GameName);
                }
            }
            else
            {
                content.IsDownloaded = false;
            }
        }
    }
}
