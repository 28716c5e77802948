using System.IO;
using Crosstales.FB;
using UnityEngine;
using Xunit;

public class GameTests
{
    /// <summary>
    /// Reads the record of download folders that the launcher keeps in its persistent folder.
    /// </summary>
    static string Paths(Launch launch) => File.ReadAllText(Path.Combine(launch.Persistent, "gameDownloadPaths.json"));

    /// <summary>Makes the game's folder at 1.0 and records it as its download folder.</summary>
    static string Recorded(string game)
    {
        // "Ocean Life" becomes "Ocean-Life_1.0", the same name the launcher gives an installed
        // folder, as GameTests checks for Ocean Life. It writes straight into
        // Application.persistentDataPath, so it belongs in a before callback, ahead of the
        // launcher reading the record.
        var folder = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, game.Replace(' ', '-') + "_1.0")).FullName;
        // Overwrites any earlier record with this one entry.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "gameDownloadPaths.json"),
            "{\"Paths\":[{\"GameName\":\"" + game + "\",\"DownloadPath\":\"" + folder + "\"}]}");
        return folder;
    }

    static string Install(Launch launch)
    {
        launch.Run("click HybridClassroomButton", "click HybridItem/Download", "click Confirm");
        // Needs the catalogue to be showing first; the returned screen is the one holding the
        // success message.
        return launch.Until("is sucessfully downloaded");
    }

    /// <summary>Installs the hybrid classroom at 1.0, puts 1.1 on the backend and starts again.</summary>
    static Launch InstalledWithANewerPackage()
    {
        var launch = new Launch();
        launch.Catalogue();
        Install(launch);
        var catalogue = Path.Combine(launch.Data, "catalogue.json");
        // The backend takes the package folder from the text before the last underscore, so a
        // "_1.1" zip name is still built from packages/HYBRID-CLASSROOM.
        File.WriteAllText(catalogue, File.ReadAllText(catalogue).Replace("HYBRID-CLASSROOM_1.0", "HYBRID-CLASSROOM_1.1"));
        // The new launch reads the changed catalogue at start while the installed folder stays at
        // 1.0.
        var next = launch.Restart();
        next.Catalogue();
        return next;
    }

    [Fact]
    public void DownloadShowsProgressExtractsTheGameOnTheMainThreadAndRecordsItsFolder()
    {
        using var launch = new Launch();
        launch.Catalogue();
        launch.Run("click HybridClassroomButton", "click HybridItem/Download");
        Assert.Contains("Do you want to download HYBRID CLASSROOM?\nFile Size: ", Commands.Show());
        launch.Run("click Confirm");
        // The progress bar must show right after Confirm, before the download has finished.
        Assert.True(Launch.Active("HybridItem/Progress/ProgressBar"));
        launch.Until("is sucessfully downloaded");
        var folder = Path.Combine(launch.Persistent, "HYBRID-CLASSROOM_1.0");
        // The backend prefixes every zip entry with the package name, which is why the executable
        // sits in a HYBRID-CLASSROOM folder inside the versioned folder.
        Assert.True(File.Exists(Path.Combine(folder, "HYBRID-CLASSROOM", "HYBRID-CLASSROOM.exe")));
        // The downloaded zip must be gone once it has been extracted.
        Assert.Empty(Directory.GetFiles(folder, "*.zip"));
        Assert.Contains("\"DownloadPath\":\"" + folder + "\"", Paths(launch));
        // This log line is the sign that extraction ran as a queued action on the main thread.
        Assert.Contains("Executing enqueued action", launch.Log);
        Assert.False(Launch.Active("HybridItem/Progress"));
        launch.Run("click HybridItem/Download");
        Assert.Contains("Game Already Installed", Commands.Show());
    }

    [Fact]
    public void ABadArchiveIsReportedAsAFailedInstall()
    {
        using var launch = new Launch();
        var zip = Path.Combine(launch.Persistent, "bad.zip");
        File.WriteAllText(zip, "not a zip");
        bool? installed = null;
        // A text file with a .zip name must end in a false result rather than an exception; the
        // Launch only keeps frames running until the callback fires.
        new DesktopInstaller().InstallGame(zip, result => installed = result);
        launch.Until("a result", () => installed != null);
        Assert.False(installed);
    }

    [Fact]
    public void AFailedDownloadSaysSoAndLeavesNoFolder()
    {
        using var launch = new Launch();
        launch.Catalogue();
        // With the package folder gone, the backend answers 404 for the zip.
        Directory.Delete(Path.Combine(launch.Data, "packages", "HYBRID-CLASSROOM"), true);
        launch.Run("click HybridClassroomButton", "click HybridItem/Download", "click Confirm");
        launch.Until("Couldn't download HYBRID CLASSROOM");
        // A failed download must not leave an empty or partial versioned folder.
        Assert.False(Directory.Exists(Path.Combine(launch.Persistent, "HYBRID-CLASSROOM_1.0")));
    }

    [Fact]
    public void PlayAsksForADownloadFirstThenStartsTheGameWithTheCredentials()
    {
        using var launch = new Launch();
        launch.Catalogue();
        launch.Run("click HybridClassroomButton", "click HybridItem/Play");
        Assert.Contains("First download to play", Commands.Show());
        Install(launch);
        launch.Run("click HybridItem/Play");
        var arguments = Path.Combine(launch.Persistent, "HYBRID-CLASSROOM_1.0", "HYBRID-CLASSROOM", "arguments.txt");
        // Waits until arguments.txt beside the executable holds the user name and password, "alice
        // alice-pass".
        launch.Until("arguments", () => File.Exists(arguments) && File.ReadAllText(arguments).Trim() == "alice alice-pass");
    }

    [Fact]
    public void ANewerPackageIsFlaggedAtStartAndTheUpdateReplacesTheOldFolder()
    {
        using var next = InstalledWithANewerPackage();
        // At start the installed copy is still 1.0 while the catalogue offers 1.1.
        Assert.Equal("1.0", next.Hybrid.DownloadedVersion);
        next.Run("click HybridClassroomButton");
        Assert.True(Launch.Active("HybridItem/UpdateIndicator"));
        next.Run("click HybridItem/Play");
        Assert.Contains("An update is available for \nHYBRID CLASSROOM", Commands.Show());
        next.Run("click Confirm");
        next.Until("is sucessfully updated");
        Assert.True(Directory.Exists(Path.Combine(next.Persistent, "HYBRID-CLASSROOM_1.1", "HYBRID-CLASSROOM")));
        // The 1.1 folder replaces the 1.0 folder, and the record moves to 1.1.
        Assert.False(Directory.Exists(Path.Combine(next.Persistent, "HYBRID-CLASSROOM_1.0")));
        Assert.Contains("HYBRID-CLASSROOM_1.1", Paths(next));
        Assert.False(Launch.Active("HybridItem/UpdateIndicator"));
    }

    [Fact]
    public void AFailedUpdateKeepsTheOldFolder()
    {
        using var next = InstalledWithANewerPackage();
        // Deleted after the restart, so the update download gets a 404 while 1.0 stays installed.
        Directory.Delete(Path.Combine(next.Data, "packages", "HYBRID-CLASSROOM"), true);
        next.Run("click HybridClassroomButton", "click HybridItem/Play", "click Confirm");
        next.Until("Couldn't update HYBRID CLASSROOM");
        Assert.True(Directory.Exists(Path.Combine(next.Persistent, "HYBRID-CLASSROOM_1.0", "HYBRID-CLASSROOM")));
        Assert.False(Directory.Exists(Path.Combine(next.Persistent, "HYBRID-CLASSROOM_1.1")));
        // The game keeps pointing at its 1.0 folder after the failed update.
        Assert.EndsWith("HYBRID-CLASSROOM_1.0", next.Hybrid.gameFolder);
    }

    [Fact]
    public void UninstallRemovesTheFolderAndRecordAndResetsTheButtons()
    {
        using var launch = new Launch();
        launch.Catalogue();
        Install(launch);
        launch.Run("click HybridItem/Delete", "click Confirm");
        var screen = launch.Until("is sucessfully removed");
        Assert.False(Directory.Exists(Path.Combine(launch.Persistent, "HYBRID-CLASSROOM_1.0")));
        Assert.DoesNotContain("HYBRID", Paths(launch));
        // After removal, Download has no colour mark and Play is greyed again.
        Assert.Contains("Download [button]\n", screen);
        Assert.Contains("Play [button] [image #7F7F7F]", screen);
        launch.Run("click HybridItem/Delete");
        Assert.Contains("The game is not downloaded", Commands.Show());
    }

    [Fact]
    public void AnUnpickedInstalledGameCannotBePlayedAndLeavesMyGamesWhenUninstalled()
    {
        using var launch = new Launch(before: server => server.SetPlan("alice", "silver", "active"));
        launch.Catalogue();
        launch.Run("click ExploreList/Ocean Life", "click SelectButton", "click Confirm", "click CloseButton",
            "click MyGamesButton", "click MyGamesList/Ocean Life/Download", "click Confirm");
        launch.Until("is sucessfully downloaded");
        // A restart without SetPlan leaves alice unpaid while Ocean Life stays picked and
        // installed.
        using var unpaid = launch.Restart();
        unpaid.Catalogue();
        unpaid.Run("click MyGamesButton", "click MyGamesList/Ocean Life/Play");
        Assert.Contains("The game is not in your subscription", Commands.Show());
        unpaid.Run("click MyGamesList/Ocean Life/Delete", "click Confirm");
        unpaid.Until("is sucessfully removed");
        // Once it is neither installed nor playable, Ocean Life drops out of the My Games list.
        Assert.False(Launch.Active("MyGamesList/Ocean Life"));
        Assert.False(Directory.Exists(Path.Combine(unpaid.Persistent, "Ocean-Life_1.0")));
    }

    [Fact]
    public void AnInstalledUnpickedGameOpenedFromMyGamesCanBePicked()
    {
        using var launch = new Launch(before: server =>
        {
            server.SetPlan("alice", "silver", "active");
            // An empty Ocean-Life.exe in the recorded folder is enough for the launcher to count
            // the game as installed, unlike the next test, which has no executable.
            File.WriteAllText(Path.Combine(Recorded("Ocean Life"), "Ocean-Life.exe"), "");
        });
        launch.Catalogue();
        launch.Run("click MyGamesButton", "click MyGamesList/Ocean Life/Open", "click SelectButton", "click Confirm");
        launch.Run("click CloseButton", "click ExploreButton");
        var screen = Commands.Show();
        Assert.Contains("Information \"Selected games: 1 of 12\"", screen);
        Assert.Contains("Name \"Ocean Life\"\n          Toggle [toggle on]", screen);
    }

    [Fact]
    public void ARecordedFolderWithoutAnExecutableIsDeletedAtStart()
    {
        string folder = null;
        // No executable is written here, so the launcher must drop both the folder and its record
        // at start.
        using var launch = new Launch(before: _ => folder = Recorded("Star Gazer"));
        launch.Catalogue();
        Assert.False(Directory.Exists(folder));
        Assert.DoesNotContain("Star Gazer", Paths(launch));
        Assert.False(launch.Game("Star Gazer").IsDownloaded);
    }

    [Fact]
    public void TheChosenDownloadFolderShowsOnTheLabelAndTakesTheNextDownload()
    {
        using var launch = new Launch();
        launch.Catalogue();
        var folder = Directory.CreateTempSubdirectory("games").FullName;
        // The folder dialog's answer comes from FileBrowser.ReadLine, set here to a fresh temp
        // folder.
        FileBrowser.ReadLine = () => folder;
        launch.Run("click MyGamesButton", "click SelectLocation");
        Assert.Contains($"FolderLocation \"{folder}\"", Commands.Show());
        Install(launch);
        Assert.True(Directory.Exists(Path.Combine(folder, "HYBRID-CLASSROOM_1.0", "HYBRID-CLASSROOM")));
        // A path that does not exist is refused, and the label keeps the earlier folder.
        FileBrowser.ReadLine = () => folder + "-missing";
        launch.Run("click MyGamesButton", "click SelectLocation");
        Assert.Contains($"FolderLocation \"{folder}\"", Commands.Show());
    }
}
