/*
 * Serializable wrapper holding a list of LocalContentData entries, which starts empty.
 */
using System.Collections.Generic;

[System.Serializable]
public class LocalContentDataList
{
    public List<LocalContentData> LocalContents = new List<LocalContentData>();
}
