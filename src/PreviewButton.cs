/*
 * A carousel thumbnail that holds its sprite and optional video URL, and reports its index to the
 * owning MediaCarousel when clicked; Setup must run before a click.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreviewButton : MonoBehaviour
{
    public Image Image;
    public Sprite Sprite { get; private set; }

    public string VideoUrl;
    [SerializeField] private GameObject _playIcon;

    private MediaCarousel _mediaCarousel;

    [SerializeField] private int _index;


    public void Setup(int index, MediaCarousel mediaCarousel, string videoUrl = null)
    {
        _mediaCarousel = mediaCarousel;
        _index = index;
        VideoUrl = videoUrl;
        // The play icon is only ever turned on here, never off.
        if (videoUrl != null)
        {
            _playIcon.SetActive(true);
        }
    }

    public void SetImage(Sprite sprite)
    {
        Sprite = sprite;
        Image.sprite = sprite;
    }


    public void OnButtonClick()
    {
        _mediaCarousel.SelectItem(_index);
    }
}
