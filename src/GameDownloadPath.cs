/*
 * Serializable record pairing a game name with a download path string.
 */
using System;

[Serializable]
public class GameDownloadPath
{
    public string GameName;
    public string DownloadPath;
}
