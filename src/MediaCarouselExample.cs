using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Video;
using UnityEngine.UI;
using System;

public class MediaCarouselExample : MonoBehaviour
{
    [SerializeField]
    private MediaCarousel mediaCarousel;

    [SerializeField]
    private string[] imageUrls; // URLs for images

    [SerializeField]
    private string[] videoUrls; // URLs for videos

    [SerializeField]
    private int maxMediaItems = 8; // Maximum number of media items to display

    private List<PreviewButton> items = new List<PreviewButton>(); // List to store media items

    /// <summary>
    /// Walks a fixed list of "type:index" entries, skipping out-of-range indices; each image
    /// download is awaited before the next entry.
    /// </summary>
    public IEnumerator FillMediaItemsManually()
    {
        items.Clear();

        // Example to add specific media items manually
        var manualItems = new List<string> { "image:0", "video:0", "image:1", "video:1" };
        foreach (var item in manualItems)
        {
            if (items.Count >= maxMediaItems) break;

            // Entries are "type:index"; int.Parse throws if the index part is not a number.
            var parts = item.Split(':');
            var type = parts[0];
            var index = int.Parse(parts[1]);

            if (type == "image" && index >= 0 && index < imageUrls.Length)
            {
                yield return StartCoroutine(DownloadImage(imageUrls[index], (result) =>
                {
                    // A failed download yields null, which this check drops.
                    if (result is Sprite image)
                    {
                        AddMediaItem(image);
                    }
                }));
            }
            else if (type == "video" && index >= 0 && index < videoUrls.Length)
            {
                AddMediaItem(videoUrl: videoUrls[index]);
            }
        }

        ApplyMediaItemsToCarousel();
    }

    /// <summary>
    /// Content must hold at least one image URL; the first image is always the leading preview.
    /// </summary>
    public IEnumerator FillMediaItemsRandomly(string ImageUrl = null,Content content = null)
    {
        //Initializing contents; without content the serialized URLs are used
        if (content != null)
        {
            this.videoUrls = content.VideoUrls;
            this.imageUrls = content.ImageUrls;
        }
        ImageUrl = this.imageUrls[0];

        items.Clear();

        // Combine all possible items into a list
        var allItems = new List<string>();

        // Adding Image Preview Button to carousel
        if (ImageUrl!= null)
        {
            items.Add(mediaCarousel.SpawnPreviewButton(ImageUrl,null,this));
        }
        

        // Add all image indices
        for (int i = 0; i < imageUrls.Length; i++)
        {
            // Image 0 is left out because it was already spawned as the leading preview.
            if(i != 0)
            {
                allItems.Add($"image:{i}");
            }
        }

        // Add all video indices
        for (int i = 0; i < videoUrls.Length; i++)
        {
            allItems.Add($"video:{i}");
        }

        // Shuffle the combined list
        ShuffleList(allItems);

        // Build media items until the maximum number is reached
        foreach (var item in allItems)
        {
            if (items.Count >= maxMediaItems) break;

            var parts = item.Split(':');
            var type = parts[0];
            var index = int.Parse(parts[1]);

            if (type == "image" && index >= 0 && index < imageUrls.Length)
            {
                items.Add(mediaCarousel.SpawnPreviewButton(imageUrls[index] ,null,this));
            }
            else if (type == "video" && index >= 0 && index < videoUrls.Length)
            {
                items.Add(mediaCarousel.SpawnPreviewButton(null,videoUrls[index],this));
            }
        }   
        // Everything is spawned synchronously; this single yield only lets the method run as a
        // coroutine.
        yield return null;
    }

    #region Preview Button for Videos

    //Video player attached this gameobject will get first frame from video as sprite
    //Renders the video frame into a RenderTexture.
    //Uses Texture2D.ReadPixels to copy the frame to a readable texture.
    //Converts the texture to a Sprite.
    public IEnumerator GetSpriteCoroutine(string videoUrl,Action<Sprite> callback)
    {
        // Add and configure the VideoPlayer
        VideoPlayer videoPlayer = this.gameObject.AddComponent<VideoPlayer>();
        // Frames are always captured at 1920x1080, whatever the source resolution.
        RenderTexture renderTexture = new RenderTexture(1920, 1080, 0); // Create a RenderTexture to render the video frame
        videoPlayer.targetTexture = renderTexture;
        videoPlayer.SetDirectAudioMute(0, true); // Mute the audio to avoid issues
        videoPlayer.url = videoUrl;
        // Prepare the video
        videoPlayer.Prepare();

        // Wait until prepared
        yield return new WaitUntil(() => videoPlayer.isPrepared);

        // Play the video briefly to capture a frame
        videoPlayer.Play();

        // After Play, the second gives the player time to write a frame into the render texture.
        yield return new WaitForSeconds(1f); // Allow some time for frame availability

        // Capture a frame
        Texture2D frameTexture = new Texture2D(renderTexture.width, renderTexture.height);
        // ReadPixels reads from the active RenderTexture, so it is set here and cleared after.
        RenderTexture.active = renderTexture;
        frameTexture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        frameTexture.Apply();
        RenderTexture.active = null;

        // Create a Sprite from the captured frame
        Sprite sprite = Sprite.Create(frameTexture, new Rect(0, 0, frameTexture.width, frameTexture.height), new Vector2(0.5f, 0.5f));

        // Stop and clean up
        videoPlayer.Stop();
        // The player is detached before its target texture is destroyed.
        videoPlayer.targetTexture = null;
        UnityEngine.Object.Destroy(renderTexture);
        UnityEngine.Object.Destroy(videoPlayer);

        // Return the sprite via callback
        callback?.Invoke(sprite);
    }

    #endregion

    #region Download Sprite/Image
    private IEnumerator DownloadImage(string url, System.Action<object> onMediaDownloaded)
    {
        // The using block disposes the request on both the success and failure paths.
        using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(url))
        {
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                // Downloaded sprites get a bottom-left pivot, unlike video frames, which are
                // centred.
                Texture2D texture = DownloadHandlerTexture.GetContent(request);

                // Convert the texture to a Sprite
                Sprite image = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);

                onMediaDownloaded?.Invoke(image);
            }
            else
            {
                Debug.LogError("Failed to download image from " + url + ": " + request.error);
                onMediaDownloaded?.Invoke(null); // Pass null if download fails
            }
        }
    }
    #endregion

    #region Add/Preview Item to the Carousel

    private void AddMediaItem(Sprite img = null, Sprite videoPreview = null, string videoUrl = null)
    {
        if (items.Count >= maxMediaItems)
        {
            return;
        }
    }

    void ApplyMediaItemsToCarousel()
    {
        if (mediaCarousel != null)
        {
            mediaCarousel.SetMediaItems(items);
        }
        else
        {
            Debug.LogWarning("MediaCarousel is not assigned!");
        }
    }

    /// <summary>
    /// A value of 0 or less stops the fill loops before they add anything, though the leading
    /// preview is still spawned.
    /// </summary>
    public void SetMaxMediaItems(int maxItems)
    {
        maxMediaItems = maxItems;
    }

    #endregion

    /// <summary>
    /// Fisher-Yates shuffle in place. For 3 items, k is drawn from 0..2 for the last slot, then
    /// 0..1 for the middle one.
    /// </summary>
    private void ShuffleList<T>(List<T> list)
    {
        System.Random rng = new System.Random();
        // Lists with 0 or 1 items are left unchanged.
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }


}
