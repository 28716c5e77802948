/// <summary>
/// Platform updater that AlLauncher holds beside its other handlers.
/// </summary>
public interface IUpdater
{
}
