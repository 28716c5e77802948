/*
 * Drives the launcher through the Explore list, the game page, My Games and the header, and checks
 * what each step leaves behind. Each test opens a Launch in a using block and signs in or reaches
 * the catalogue. It then sends click commands by object name or path and matches strings in the
 * text dump from Commands.Show, in Launch.Log or in a saved file. Whether alice has a plan depends
 * only on a SetPlan call on the backend before launch.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CatalogueTests
{
    [Fact]
    public void ExploreListsCategorisedGamesByNameAndHybridClassroomGoesToItsPage()
    {
        using var launch = new Launch();
        var screen = launch.Catalogue();
        // Keeps only lines indented by exactly eight spaces, so deeper lines such as a game's Name
        // or Toggle are left out; Trim then strips the indent, giving entries like "Math Quest
        // [button]".
        var names = screen.Split('\n').Where(l => l.StartsWith("        ") && !l.StartsWith("         ")).Select(l => l.Trim()).ToArray();
        // The four entries must come in this order and nothing else may sit at that depth.
        Assert.Equal(new[] { "Math Quest [button]", "Ocean Life [button]", "Star Gazer [button]", "Word Builder [button]" }, names);
        // The hybrid classroom has its own button rather than an entry in this list.
        Assert.DoesNotContain("HYBRID CLASSROOM", screen);
        launch.Run("click HybridClassroomButton");
        screen = Commands.Show();
        Assert.Contains("Name \"HYBRID CLASSROOM\"", screen);
        Assert.Contains("Description \"Join a shared classroom.\"", screen);
        Assert.Contains("Index \"1 of 2\"", screen);
    }

    [Fact]
    public void AnExploreItemOpensTheGamePage()
    {
        using var launch = new Launch();
        launch.Catalogue();
        launch.Run("click ExploreList/Star Gazer");
        var screen = launch.Until("GameImage [image sprite");
        Assert.Contains("GameName \"Star Gazer\"", screen);
        Assert.Contains("Description \"Explore the night sky.\"", screen);
        Assert.Contains("Index \"1 of 1\"", screen);
        // With a single preview, Index reads "1 of 1", and the container's x position must still
        // be a number, not NaN.
        Assert.False(float.IsNaN(((RectTransform)Commands.Find("SingleGamePage/Carousel/Previews/Viewport/Container").transform).anchoredPosition.x));
        launch.Run("click CloseButton");
        Assert.False(Launch.Active("SingleGamePage"));
    }

    [Fact]
    public void PickingAGameSavesItAndListsItOnMyGames()
    {
        // The before callback runs ahead of the launch, so the backend's events reply already
        // carries alice's active silver plan.
        using var launch = new Launch(before: server => server.SetPlan("alice", "silver", "active"));
        launch.Catalogue();
        launch.Run("click ExploreList/Word Builder", "click SelectButton", "click Cancel");
        // Cancel leaves the button with no colour mark, so the newline must follow "[button]"
        // directly.
        Assert.Contains("SelectButton [button]\n", Commands.Show());
        launch.Run("click SelectButton", "click Confirm");
        var screen = Commands.Show();
        Assert.Contains("Information \"Selected games: 1 of 12\"", screen);
        // After Confirm the count rises to 1 and the button turns grey.
        Assert.Contains("SelectButton [button] [image #7F7F7F]", screen);
        // The pick is written to a file named after the user, here alice.
        Assert.Contains("Word Builder", File.ReadAllText(Path.Combine(launch.Persistent, "alice_localContentData.json")));
        launch.Run("click SelectButton");
        Assert.Contains("The game is already in your subscription", Commands.Show());
        launch.Run("click CloseButton", "click ExploreList/Math Quest", "click SelectButton", "click Confirm");
        Assert.Contains("Information \"Selected games: 2 of 12\"", Commands.Show());
        // A Restart without SetPlan leaves alice unpaid (see GameTests), so the plan is set again
        // for the second launch.
        using var next = launch.Restart(server => server.SetPlan("alice", "silver", "active"));
        // Both picks come back after the restart, and Math Quest's toggle in the catalogue shows
        // on.
        Assert.Contains("Name \"Math Quest\"\n          Toggle [toggle on]", next.Catalogue());
        next.Run("click MyGamesButton");
        screen = Commands.Show();
        // Math Quest must be listed above Word Builder even though Word Builder was picked first;
        // the whole screen is the failure message.
        Assert.True(screen.IndexOf("Name \"Math Quest\"") < screen.IndexOf("Name \"Word Builder\""), screen);
    }

    [Fact]
    public void UnpaidCannotPickAGame()
    {
        // No SetPlan here, so the events reply has an empty subscription list.
        using var launch = new Launch();
        launch.Catalogue();
        launch.Run("click ExploreList/Math Quest", "click SelectButton");
        var screen = Commands.Show();
        Assert.Contains("To select more games please upgrade your subscription", screen);
        // A popup clone whose message starts with "New update" is cut out first, so only a
        // selection confirmation popup fails the check.
        Assert.DoesNotContain("ConfirmationPopup", screen.Replace("ConfirmationPopup(Clone)\n  Message \"New update", ""));
    }

    [Fact]
    public void HeaderTabsShowOneTabAndTheLinksOpenTheirAddresses()
    {
        using var launch = new Launch();
        launch.SignIn();
        launch.Run("click MyGamesButton");
        var screen = Commands.Show();
        Assert.Contains("MyGamesTab", screen);
        Assert.DoesNotContain("ExploreTab", screen);
        // Only the clicked tab's button is marked selected and blue; the other keeps no colour
        // mark.
        Assert.Contains("MyGamesButton [button selected] [image #3399FF]", screen);
        Assert.Contains("ExploreButton [button]\n", screen);
        launch.Run("click CreateEventsButton", "click CreateEventButton", "click WebsiteButton", "click HelpButton");
        Assert.Contains("OpenURL https://connect.example/members/alice/create-event/", launch.Log);
        // The newline pins the website address to end at its slash, so the help address does not
        // satisfy this check.
        Assert.Contains("OpenURL http://localhost:5183/\n", launch.Log);
        Assert.Contains("OpenURL http://localhost:5183/help", launch.Log);
        launch.Run("click ProfileButton");
        Assert.True(Launch.Active("ProfileTab"));
        // A second click on ProfileButton closes the profile tab again.
        launch.Run("click ProfileButton");
        Assert.False(Launch.Active("ProfileTab"));
    }
}
