/*
 * Checks the game detail carousel, video playback and seeking, the web view panel, the logged rect
 * sizes and the drifting pop-up message, each on a fresh Launch. Math Quest's carousel holds three
 * items, one of them a video. OpenMathQuest finds which thumbnail container carries the play icon,
 * so the tests click the video whichever position it takes.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MediaTests
{
    /// <summary>Opens Math Quest (two images and a video) and returns the video preview's name.</summary>
    static string OpenMathQuest(Launch launch)
    {
        launch.Catalogue();
        launch.Run("click ExploreList/Math Quest");
        // Once the first thumbnail has a sprite, the carousel has been built.
        launch.Until("0 [button] [image sprite");
        // Only the video thumbnail carries a PlayIcon, so if container 1 has none, the video is
        // taken to be container 2.
        return Launch.Active("Container/1/PlayIcon") ? "1" : "2";
    }

    [Fact]
    public void TheCarouselCountsWrapsSelectsAndPlaysItsVideo()
    {
        using var launch = new Launch();
        var video = OpenMathQuest(launch);
        var screen = Commands.Show();
        Assert.Contains("Index \"1 of 3\"", screen);
        Assert.Contains("MainImage [image sprite 1x1]", screen);
        // Previous on the first item wraps round to the last, 3 of 3, and Next then wraps back to
        // 1 of 3.
        launch.Run("click Carousel/Previous");
        Assert.Contains("Index \"3 of 3\"", Commands.Show());
        launch.Run("click Carousel/Next");
        Assert.Contains("Index \"1 of 3\"", Commands.Show());
        launch.Run("click Container/" + video);
        // Containers count from 0 while the index counts from 1, so container 2 shows as 3 of 3.
        Assert.Contains($"Index \"{int.Parse(video) + 1} of 3\"", Commands.Show());
        Assert.True(Launch.Active("Carousel/MainVideo"));
        Assert.False(Launch.Active("Carousel/MainImage"));
        launch.Until("playing", () => Object.FindObjectOfType<VideoPlayerController>().videoPlayer.isPlaying);
        // Until waits here because the 1920x1080 sprite arrives some frames after the click.
        Assert.Contains($"{video} [button selected] [image sprite 1920x1080]", launch.Until("sprite 1920x1080"));
    }

    [Fact]
    public void TheCarouselTakesNoMoreThanEightItems()
    {
        using var launch = new Launch();
        var catalogue = Path.Combine(launch.Data, "catalogue.json");
        // Before sign-in, Star Gazer's one image is replaced by ten copies in this launch's
        // catalogue copy. Of these ten, the carousel must keep only eight.
        File.WriteAllText(catalogue, File.ReadAllText(catalogue).Replace("[\"files/star-gazer-1.png\"]",
            "[" + string.Join(",", Enumerable.Repeat("\"files/star-gazer-1.png\"", 10)) + "]"));
        launch.Catalogue();
        launch.Run("click ExploreList/Star Gazer");
        Assert.Contains("Index \"1 of 8\"", launch.Until("GameImage [image sprite"));
    }

    [Fact]
    public void PlayPauseFlipsPlayingAndDraggingTheSliderSeeks()
    {
        using var launch = new Launch();
        launch.Run("click Container/" + OpenMathQuest(launch));
        var player = Object.FindObjectOfType<VideoPlayerController>().videoPlayer;
        launch.Until("PlayPause [button] [image pause]");
        launch.Run("click PlayPause");
        Assert.False(player.isPlaying);
        Assert.Contains("PlayPause [button selected] [image play]", Commands.Show());
        launch.Run("click PlayPause");
        Assert.True(player.isPlaying);
        launch.Run("drag MainVideo/Slider 4");
        // Dragging the slider to 4 seeks to 4 seconds. The upper bound allows for the playback
        // that happens during the drag's frame, and the video keeps playing.
        Assert.InRange(player.time, 4, 4.1);
        Assert.True(player.isPlaying);
    }

    [Fact]
    public void TheWebViewPanelLoadsItsPageAndFitsThePanel()
    {
        using var launch = new Launch();
        launch.Run("wait 1");
        // Both lines come from the console output that the harness captures. The fitted size
        // equals the 1600x900 panel.
        Assert.Contains("WebView2 loads https://www.youtube.com/embed/", launch.Log);
        Assert.Contains("WebView2 texture fitted to WebViewPanel: (1600.00, 900.00)", launch.Log);
    }

    [Fact]
    public void SpaceLogsTheRectHelpersSizesAndPositions()
    {
        using var launch = new Launch();
        launch.Run("key Space");
        Assert.Contains("Relative size (1920.00, 1080.00)", launch.Log);
        Assert.Contains("AnchoredPos(200.00, 100.00)", launch.Log);
        Assert.Contains("Pos (200.00, 100.00, 0.00) LocalPos (200.00, 100.00, 0.00) Center(0.00, 0.00)", launch.Log);
    }

    [Fact]
    public void APopUpMessageDriftsUpAndIsGoneAfterTwoSeconds()
    {
        using var launch = new Launch();
        launch.Catalogue();
        // Pressing Play on the hybrid classroom before it has been downloaded raises the pop-up
        // message.
        launch.Run("click HybridClassroomButton", "click HybridItem/Play");
        var popup = Commands.Find("PopUpText(Clone)").transform;
        float start = popup.position.y;
        launch.Run("wait 1");
        Assert.True(popup.position.y > start);
        Assert.Contains("PopUpText(Clone) \"First download to play\"", Commands.Show());
        // The extra 1.1 seconds take the total past two seconds, and by then the pop-up has been
        // destroyed.
        launch.Run("wait 1.1");
        Assert.False(Launch.Active("PopUpText(Clone)"));
    }
}
