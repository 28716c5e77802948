/// <summary>
/// Marks a Singleton whose object is kept across scene loads.
/// </summary>
public interface IPersistentSingleton
{
}
