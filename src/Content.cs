/// <summary>
/// One catalogue game. The catalogue fills the first block; the launcher fills the rest at runtime.
/// </summary>
[System.Serializable]
public class Content
{
    public string GameName;
    public string Category;
    public string Description;
    public string ImageIcon;
    public string ImageURL;
    public string[] ImageUrls;
    public string[] VideoUrls;
    public string WindowsDownloadUrl;

    public string downloadSize;
    public string gameFolder;
    public string LatestVersion;
    public string DownloadedVersion = "--";
    public bool IsSelected;
    public bool IsDownloaded;
    public bool IsUpdateAvailable;
}
