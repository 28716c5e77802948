public class DesktopUpdater : IUpdater
{
}
