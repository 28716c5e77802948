[System.Serializable]
public class Launcher
{
    public string AndroidUrl;          // URL for downloading the Android version
    public string WindowsUrl;          // URL for downloading the Windows version
    public string MacUrl;              // URL for downloading the Mac version
    /// <summary>
    /// Kept as text; the updater writes the fetched size here.
    /// </summary>
    public string downloadSize;        // Size of the file to download
}
