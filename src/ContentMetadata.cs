using System.Collections.Generic;

[System.Serializable]
public class ContentMetadata
{
    public Launcher Launcher;
    public List<Content> AlterGames = new List<Content>();

    public void SortGamesByName()
    {
        AlterGames.Sort((a, b) => string.Compare(a.GameName, b.GameName));
    }
}
