using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Lists the catalogue games that have a category, keyed by game name, with one information label
/// for the subscription.
/// </summary>
public class ExplorePage : MonoBehaviour
{
    [SerializeField] private ExploreItem _exploreItemPrefab;
    [SerializeField] private Transform _contentParent;
    [SerializeField] private TextMeshProUGUI _information;
    private Dictionary<string, ExploreItem> _exploreItems = new Dictionary<string, ExploreItem>();

    public void UpdateInformation(string message)
    {
        _information.text = message;
    }

    public void UpdateInformation(int max, int count)
    {
        _information.text = $"Selected games: {count} of {max}";
    }

    public ExploreItem SpawnItems(Content content, bool isSelected)
    {
        var exploreItem = Instantiate(_exploreItemPrefab, _contentParent);
        exploreItem.name = content.GameName;
        exploreItem.Setup(content, isSelected);
        _exploreItems[content.GameName] = exploreItem;
        return exploreItem;
    }

    public ExploreItem GetExploreItem(Content content)
    {
        _exploreItems.TryGetValue(content.GameName, out var exploreItem);
        return exploreItem;
    }

    /// <summary>
    /// Orders the items in the hierarchy by name, as MyGamesPage does.
    /// </summary>
    public void SortExploreItems()
    {
        var sortedItems = _exploreItems.Values.OrderBy(item => item.gameObject.name).ToList();

        for (int i = 0; i < sortedItems.Count; i++)
        {
            sortedItems[i].transform.SetSiblingIndex(i);
        }
    }

    /// <summary>
    /// Only the toggles are turned off; the games stay picked or unpicked.
    /// </summary>
    public void ClearAllExploreItemSelections()
    {
        foreach (var exploreItem in _exploreItems.Values)
        {
            exploreItem.SetToggle(false);
        }
    }
}
