/// <summary>
/// Contract for anything that can be handed a float progress value.
/// </summary>
public interface IItem
{
    void UpdateProgress(float progress);
}
