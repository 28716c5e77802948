/*
 * Serializable list of game download paths plus a default download folder.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GameDownloadPathList
{
    public string DefaultDownloadFolder;
    public List<GameDownloadPath> Paths = new List<GameDownloadPath>();
}
