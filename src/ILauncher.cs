/// <summary>
/// Contract for launching a game at a path with a user name and password.
/// </summary>
public interface ILauncher
{
    void LaunchGame(string path, string UserName, string Password);
}
