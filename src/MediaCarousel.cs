/*
 * Shows a strip of preview buttons and one main display for the selected item. The main area shows
 * a video through VideoPlayerController or a sprite in an Image. SpawnPreviewButton adds a button
 * and loads its thumbnail asynchronously, from an image download or from a sprite taken from the
 * video URL. A button whose thumbnail comes back null is removed again. Next and Previous wrap
 * around the list. Each change goes through UpdateCarousel, which refreshes the main display, the
 * "n of m" text, button scales, layout and the strip's scroll position. Disabling the object
 * destroys all previews and resets the state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;
using static MediaCarouselExample;

public class MediaCarousel : MonoBehaviour
{
    [SerializeField] private Image mainImageDisplay;
    [SerializeField] private RawImage mainVideoDisplay;
    [SerializeField] private Transform previewContainer;
    [SerializeField] private PreviewButton previewButtonPrefab;
    [SerializeField] private TextMeshProUGUI indexDisplay;
    [SerializeField] private ScrollRect previewScrollRect;
    [SerializeField] private VideoPlayerController videoPlayerController;
    /// <summary>
    /// Selected position in previewButtons. It is reset to 0 on enable and clamped into range by
    /// UpdateCarousel.
    /// </summary>
    [SerializeField] int currentIndex = 0;
    [SerializeField] private List<PreviewButton> previewButtons = new List<PreviewButton>();
    [SerializeField] private Color selectedColor = Color.white;
    [SerializeField] private Color darkColor = new Color(0.5f, 0.5f, 0.5f, 1);
    /// <summary>
    /// Half the horizontal range the preview container slides through, from +_offset at the first
    /// item to -_offset at the last.
    /// </summary>
    [SerializeField] private float _offset = 0;
    private void OnEnable()
    {
        currentIndex = 0;
        if (previewButtons.Count > 0)
        {
            UpdateCarousel();
        }
    }

    /// <summary>
    /// The index given to Setup and used as the object name is the button's list position at spawn
    /// time.
    /// </summary>
    public PreviewButton SpawnPreviewButton(string imageUrl = null, string videoUrl = null, MediaCarouselExample mediaCarouselData = null)
    {
        PreviewButton previewButton = Instantiate(previewButtonPrefab, previewContainer);
        previewButtons.Add(previewButton);
        // Example: 6 buttons gives (6 - 4) * 125 + 25 = 275. SetMediaItems computes the value
        // without the extra 25.
        _offset = CalculateOffsetValue(previewButtons.Count) + 25;
        int index = previewButtons.Count - 1;
        previewButton.Setup(index, this, videoUrl);
        previewButton.gameObject.name = index.ToString();
        RectTransform parentRt = previewContainer.GetComponent<RectTransform>();
        // Each spawn moves the container to x = 500; EnsureButtonIsVisible may move it again
        // afterwards.
        parentRt.anchoredPosition = new Vector2(500, parentRt.anchoredPosition.y);

        UpdateCarousel();

        if (!string.IsNullOrEmpty(imageUrl))
        {
            // mediaCarouselData is used only on the video branch below. With neither URL the
            // button keeps no sprite and is not removed.
            APIManager.Instance.GetRequest(imageUrl, null, (data) => { OnPreviewSpawned(previewButton, ImageLoader.OnImageDownloadSuccess(data)); });
        }
        else if (!string.IsNullOrEmpty(videoUrl))
        {
            StartCoroutine(mediaCarouselData.GetSpriteCoroutine(videoUrl, (sprite) => OnPreviewSpawned(previewButton, sprite, videoUrl)));
        }
        return previewButton;
    }

    private void OnPreviewSpawned(PreviewButton previewButton, Sprite sprite, string videoUrl = null)
    {
        // A null sprite means no thumbnail was produced, so the button is dropped and the carousel
        // re-clamped. The null check on the button matters because it may already have been
        // destroyed, for example by ResetCarousel.
        if (sprite == null)
        {
            Debug.Log("Destroyed");
            previewButtons.Remove(previewButton);
            if (previewButton != null)
                Destroy(previewButton.gameObject);
            UpdateCarousel();
            return;
        }

        if (previewButton != null)
        {
            previewButton.SetImage(sprite);
            
            UpdateCarousel();
        }

    }

    /// <summary>
    /// Replaces the whole list. The count feeds the offset, but no buttons are instantiated here.
    /// </summary>
    public void SetMediaItems(List<PreviewButton> items)
    {
        _offset = CalculateOffsetValue(items.Count);
        previewButtons = items;
        UpdateCarousel();
    }

    public void NextItem()
    {
        if (previewButtons.Count == 0) return;
        // Wraps forward; with 3 items, index 2 becomes 0.
        currentIndex = (currentIndex + 1) % previewButtons.Count;
        UpdateCarousel();
    }

    public void PreviousItem()
    {
        if (previewButtons.Count == 0) return;
        // Adding Count keeps the value non-negative; with 3 items, (0 - 1 + 3) % 3 = 2.
        currentIndex = (currentIndex - 1 + previewButtons.Count) % previewButtons.Count;
        UpdateCarousel();
    }

    public void SelectItem(int index)
    {
        // No bounds check here; an index at or past the end is clamped to the last item by
        // UpdateCarousel.
        currentIndex = index;
        UpdateCarousel();
    }

    private void UpdateCarousel()
    {
        if (previewButtons.Count == 0) return;
        // Needed after removals shrink the list below the current index.
        if (currentIndex >= previewButtons.Count) currentIndex = previewButtons.Count - 1;

        var currentItem = previewButtons[currentIndex];

        // A video URL takes priority over a sprite. An item with neither leaves the main display
        // as it was.
        if (!string.IsNullOrEmpty(currentItem.VideoUrl))
        {
            mainImageDisplay.gameObject.SetActive(false);
            mainVideoDisplay.gameObject.SetActive(true);
            videoPlayerController.SetUrl(currentItem.VideoUrl);
        }
        else if (currentItem.Sprite != null)
        {
            mainImageDisplay.gameObject.SetActive(true);
            mainVideoDisplay.gameObject.SetActive(false);
            mainImageDisplay.sprite = currentItem.Sprite;
        }

        indexDisplay.text = $"{currentIndex + 1} of {previewButtons.Count}";
        UpdatePreviewHighlight();
        // The layout is rebuilt before EnsureButtonIsVisible so that the world corners it reads
        // reflect the new scales.
        LayoutRebuilder.ForceRebuildLayoutImmediate(previewContainer.GetComponent<RectTransform>());
        EnsureButtonIsVisible();

    }

    private void UpdatePreviewHighlight()
    {
        for (int i = 0; i < previewButtons.Count; i++)
        {
            RectTransform rt = previewButtons[i].transform.GetComponent<RectTransform>();
            if (i == currentIndex)
            {
                // The selected button is shown at 1.1 scale and all others at 0.9.
                rt.localScale = Vector3.one * 1.1f;
            }
            else
            {
                rt.localScale = Vector3.one * 0.9f;
            }
        }
    }

    /// <summary>
    /// Compares the selected button's world x extent with the viewport's, using corners 0
    /// (bottom-left) and 3 (bottom-right). The container moves only when the button sticks out on
    /// either side.
    /// </summary>
    private void EnsureButtonIsVisible()
    {
        if (previewButtons.Count == 0) return;

        RectTransform parentRt = previewContainer.GetComponent<RectTransform>();
        RectTransform buttonRt = previewButtons[currentIndex].GetComponent<RectTransform>();
        RectTransform viewportRt = previewScrollRect.viewport.GetComponent<RectTransform>();

        Canvas.ForceUpdateCanvases(); // Ensure the layout is updated before getting corners

        Vector3[] buttonCorners = new Vector3[4];
        buttonRt.GetWorldCorners(buttonCorners);

        Vector3[] viewportCorners = new Vector3[4];
        viewportRt.GetWorldCorners(viewportCorners);

        float buttonMinX = buttonCorners[0].x;
        float buttonMaxX = buttonCorners[3].x;
        float viewportMinX = viewportCorners[0].x;
        float viewportMaxX = viewportCorners[3].x;
        int max = previewButtons.Count - 1;
        // Calculate the container position for the selected button
        var left = Mathf.Lerp(_offset, -_offset, (float)currentIndex / Mathf.Max(max, 1));
        float leftOverflow = viewportMinX - buttonMinX;
        float rightOverflow = buttonMaxX - viewportMaxX;
        if (leftOverflow > 0 || rightOverflow > 0)
        {
            parentRt.anchoredPosition = new Vector2(left, parentRt.anchoredPosition.y);
        }
    }



    /// <summary>
    /// Destroys every child of the container, not only those still listed, and puts the container
    /// back at the origin.
    /// </summary>
    private void ResetCarousel()
    {
        currentIndex = 0;
        previewButtons.Clear();
        mainImageDisplay.sprite = null;
        mainImageDisplay.gameObject.SetActive(false);
        mainVideoDisplay.texture = null;
        mainVideoDisplay.gameObject.SetActive(false);
        indexDisplay.text = string.Empty;

        // Clear the preview buttons
        foreach (Transform child in previewContainer)
        {
            Destroy(child.gameObject);
        }
        previewButtons.Clear();
        previewContainer.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    private float CalculateOffsetValue(int count)
    {
        // Up to four previews need no sliding range, so the offset is 0.
        if (count <= 4)
        {
            return 0;
        }
        else
        {
            return (count - 4) * 125;
        }
    }

    private void OnDisable()
    {
        ResetCarousel();
    }
}
