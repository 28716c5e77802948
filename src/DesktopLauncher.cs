using System.Diagnostics;
using System.IO;

/// <summary>
/// Starts a game's executable in its own folder with the user's name and password as arguments.
/// </summary>
public class DesktopLauncher : ILauncher
{
    public void LaunchGame(string path, string UserName, string Password)
    {
        ProcessStartInfo startInfo = new ProcessStartInfo(path)
        {
            WorkingDirectory = Path.GetDirectoryName(path),
            UseShellExecute = false
        };
        startInfo.ArgumentList.Add(UserName);
        startInfo.ArgumentList.Add(Password);
        Process.Start(startInfo);
    }
}
