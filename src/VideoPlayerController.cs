using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Plays a video from a URL into a RawImage, with a play/pause button and a seekable progress
/// slider measured in seconds.
/// </summary>
public class VideoPlayerController : MonoBehaviour
{
    public VideoPlayer videoPlayer;
    public RawImage videoDisplay;
    public Slider progressSlider;
    public Button playPauseButton;
    public Sprite playSprite;
    public Sprite pauseSprite;

    private bool isPlaying;
    private bool isPrepared;
    private bool isDragging;
    private bool isSeeking;

    public string url;

    void Start()
    {
        playPauseButton.onClick.AddListener(TogglePlayPause);
        videoPlayer.prepareCompleted += OnVideoPrepared;
        videoPlayer.errorReceived += OnVideoErrorReceived;
        videoPlayer.seekCompleted += OnSeekCompleted;

        // The extra pointer and drag events let the slider tell a user drag apart from the values
        // Update writes.
        AddEventTriggers();
        progressSlider.onValueChanged.AddListener(OnSliderValueChanged);
        
    }

    // Function to add event triggers for slider
    private void AddEventTriggers()
    {
        EventTrigger trigger = progressSlider.gameObject.AddComponent<EventTrigger>();

        // PointerDown event
        EventTrigger.Entry pointerDownEntry = new EventTrigger.Entry();
        pointerDownEntry.eventID = EventTriggerType.PointerDown;
        pointerDownEntry.callback.AddListener((eventData) => { OnPointerDown(); });
        trigger.triggers.Add(pointerDownEntry);

        // BeginDrag event
        EventTrigger.Entry beginDragEntry = new EventTrigger.Entry();
        beginDragEntry.eventID = EventTriggerType.BeginDrag;
        beginDragEntry.callback.AddListener((eventData) => { OnBeginDrag(); });
        trigger.triggers.Add(beginDragEntry);

        // EndDrag event
        EventTrigger.Entry endDragEntry = new EventTrigger.Entry();
        endDragEntry.eventID = EventTriggerType.EndDrag;
        endDragEntry.callback.AddListener((eventData) => { OnEndDrag(); });
        trigger.triggers.Add(endDragEntry);

        // PointerUp event
        EventTrigger.Entry pointerUpEntry = new EventTrigger.Entry();
        pointerUpEntry.eventID = EventTriggerType.PointerUp;
        pointerUpEntry.callback.AddListener((eventData) => { OnPointerUp(); });
        trigger.triggers.Add(pointerUpEntry);
    }

    /// <summary>
    /// Setting the URL starts preparation, and playback starts automatically once prepared.
    /// </summary>
    public void SetUrl(string url)
    {
        this.url = url;
        videoPlayer.url = url;
        PrepareVideo(); // Prepare the video for playback if necessary
    }

    private void PrepareVideo()
    {
        // With an empty URL nothing is prepared, so the toggle button stays inert.
        if (!string.IsNullOrEmpty(url))
        {
            videoPlayer.Prepare(); // Prepare the video clip for playback
        }
    }

    private void OnVideoPrepared(VideoPlayer source)
    {
        isPrepared = true;
        // Marks playback as on so that a freshly prepared video autoplays.
        isPlaying = true;
        // The slider range is the clip length in seconds, matching videoPlayer.time written in
        // Update.
        progressSlider.maxValue = (float)videoPlayer.length;
        videoDisplay.texture = videoPlayer.texture;

        // Start playing the video
        if (isPlaying)
        {
            videoPlayer.Play();
        }

        UpdatePlayPauseButton();
    }

    private void OnVideoErrorReceived(VideoPlayer source, string message)
    {
        Debug.LogError("Video Player Error: " + message);
    }

    void Update()
    {
        // Skipped while dragging or waiting on a seek, so Update doesn't snap the handle back
        // under the user.
        if (isPrepared && !isDragging && !isSeeking && videoPlayer.isPlaying)
        {
            progressSlider.value = (float)videoPlayer.time;
        }
    }

    private void TogglePlayPause()
    {
        // Ignored until preparation completes.
        if (!isPrepared)
            return;

        if (isPlaying)
        {
            videoPlayer.Pause();
        }
        else
        {
            videoPlayer.Play();
        }

        isPlaying = !isPlaying;
        UpdatePlayPauseButton();
    }

    private void UpdatePlayPauseButton()
    {
        playPauseButton.image.sprite = isPlaying ? pauseSprite : playSprite;
    }

    #region Slider Event Handlers

    // Function called when pointer down event is triggered
    private void OnPointerDown()
    {
        // Pausing here leaves isPlaying unchanged, so PointerUp can resume playback.
        isDragging = true;
        videoPlayer.Pause(); // Pause the video playback when dragging starts
    }

    // Function called when drag begins
    private void OnBeginDrag()
    {
        isDragging = true;
    }

    // Function called when drag ends
    private void OnEndDrag()
    {
        isDragging = false;
        // isSeeking stays true until seekCompleted fires, which keeps Update off the slider in the
        // meantime.
        isSeeking = true;
        videoPlayer.time = progressSlider.value; // Update video time based on slider value
    }

    // Function called when pointer up event is triggered
    private void OnPointerUp()
    {
        isDragging = false;
        isSeeking = true;
        videoPlayer.time = progressSlider.value; // Update video time based on slider value
        if (isPlaying)
        {
            videoPlayer.Play(); // Resume the video playback if it was playing before dragging
        }
    }

    private void OnSeekCompleted(VideoPlayer vp)
    {
        isSeeking = false; // Reset isSeeking to false when seeking is completed
    }

    /// <summary>
    /// Live scrubbing happens only while a drag is in progress, so slider updates from code never
    /// seek.
    /// </summary>
    private void OnSliderValueChanged(float value)
    {
        if (isPrepared && isDragging)
        {
            videoPlayer.time = value; // Set the video time to the dragged value
        }
    }
    #endregion
    /// <summary>
    /// OnEnable runs before Start on first enable, so the prepare and seek handlers are not
    /// subscribed yet at that point.
    /// </summary>
    private void OnEnable()
    {
        if (videoPlayer != null)
        {
            // Assign the texture again when the VideoPlayerController is enabled
            videoDisplay.texture = videoPlayer.texture;

            // Check if the video is prepared and playing
            if (isPrepared && isPlaying)
            {
                // Start playback
                videoPlayer.Play();
            }
            else
            {
                // Prepare and start playback if not prepared
                if (!videoPlayer.isPrepared)
                {
                    PrepareVideo();
                }
            }
        }
    }

    private void OnDisable()
    {
        // Stop playback when the object is disabled
        videoPlayer.Stop();
        // Rewinds both the player and the slider. isPrepared and isPlaying are kept, so the next
        // OnEnable calls Play again.
        videoPlayer.time = 0;
        progressSlider.value = 0;
    }
}
