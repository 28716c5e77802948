/*
 * Runs the launcher's self-update flow end to end on its own Launch. Once the catalogue has
 * loaded, an update offer appears. Confirming it downloads and extracts the package, and the test
 * then reads the restart script the launcher writes. The second test deletes the launcher package
 * from this launch's copy of the backend data, so the download fails and the error view is
 * checked.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class LauncherUpdateTests
{
    /// <summary>
    /// The screen in the middle of a frame: after Start, before coroutines and Destroy. A small package can
    /// arrive within the frame after the click, and the update UI closes at that frame's end.
    /// </summary>
    class MidFrame : MonoBehaviour
    {
        public string Screen;
        void Update() => Screen = Commands.Show();
    }

    [Fact]
    public void ANewerLauncherIsOfferedDownloadedExtractedAndScriptedForARestart()
    {
        using var launch = new Launch();
        launch.Catalogue();
        Assert.Matches("File size: [1-9][0-9]*\"", launch.Until("New update available on launcher!"));
        // Created before the click so that its Update runs inside the click's frame. A small
        // package can finish and close the progress UI before Until would look.
        var midFrame = new GameObject("MidFrame").AddComponent<MidFrame>();
        launch.Run("click Confirm");
        // The dots after Updating vary in number, so the pattern accepts any count, and the
        // percent may be any whole number.
        Assert.Matches("Status \"Updating\\.*\"\n  Percent \"[0-9]+%\"", midFrame.Screen);
        launch.Until("Do you want to restart the app to apply the update?");
        string updates = Path.Combine(launch.Persistent, "Updates"), app = Path.GetDirectoryName(Application.dataPath);
        var script = File.ReadAllLines(Path.Combine(updates, "Updater.bat"));
        Assert.Contains($"del /F /S /Q \"{app}\\*\"", script);
        Assert.Contains($"xcopy /Y /E \"{Path.Combine(updates, "Extracted", "Launcher")}\\*\" \"{app}\\\"", script);
        Assert.Contains($"ren \"{Path.GetFileName(app)}\" \"Launcher_V1.0.1\"", script);
        // The update UI has already closed by the time the restart question is shown.
        Assert.False(Launch.Active("LauncherUpdateUI(Clone)"));
        launch.Run("click Confirm");
        // Confirming the restart tries to start cmd.exe to run the script. That fails here, and
        // the exception shows in the captured log, yet the popup still closes.
        Assert.Matches("Exception: .*cmd\\.exe", launch.Log);
        Assert.False(Launch.Active("ConfirmationPopup(Clone)"));
    }

    [Fact]
    public void AFailedLauncherDownloadShowsTheErrorAndItsCloseButtonCloses()
    {
        using var launch = new Launch();
        launch.Catalogue();
        launch.Until("New update available on launcher!");
        // Only this launch's copy of the data loses the package, so other tests are unaffected.
        Directory.Delete(Path.Combine(launch.Data, "packages", "Launcher"), true);
        launch.Run("click Confirm");
        var screen = launch.Until("Error occured while downloading updates.");
        Assert.Contains("Close [button]", screen);
        // No Status line means the progress view has been replaced by the error view.
        Assert.DoesNotContain("Status", screen);
        launch.Run("click LauncherUpdateUI(Clone)/Close", "wait 0.1");
        Assert.False(Launch.Active("LauncherUpdateUI(Clone)"));
    }
}
