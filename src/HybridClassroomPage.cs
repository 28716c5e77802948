/*
 * Shows one game on the hybrid classroom page. AddGame stores the content and fills in the item
 * and description, and each enable starts a coroutine that fills the media carousel with that
 * stored content, so AddGame needs to run before the page is enabled.
 */
using System.IO;
using TMPro;
using UnityEngine;
using Directory = UnityEngine.Windows.Directory;

public class HybridClassroomPage : MonoBehaviour
{
    [SerializeField] MyGameItem _Item;
    [SerializeField] MediaCarouselExample _carouselDataFiller;
    [SerializeField] GameObject _arrow;
    [SerializeField] TextMeshProUGUI _gameDescription;

    Content _content;

    public void AddGame(Content content, ExploreItem exploreItem)
    {
        _content = content;
        _Item.Setup(content, exploreItem);
        _gameDescription.text = content.Description;
    }

    float timer = 2.0f;
    public float interval = 2f;

    private void OnEnable()
    {
        StartCoroutine(_carouselDataFiller.FillMediaItemsRandomly(null, _content));
    }
}
