using System.IO;
using UnityEngine;
using Xunit;

public class SignInTests
{
    [Fact]
    public void StartShowsTheLoginPanelWithEndpointsLoaded()
    {
        using var launch = new Launch();
        // The three-second wait gives the endpoint configuration time to load before IsLoaded and
        // the log are checked.
        launch.Run("wait 3");
        var screen = Commands.Show();
        Assert.Contains("Username [input \"\"]", screen);
        Assert.Contains("Password [input \"\"]", screen);
        // With both fields empty, the login button stays disabled.
        Assert.Contains("LoginButton [button disabled]", screen);
        Assert.DoesNotContain("HeaderPanel", screen);
        Assert.True(APIConfig.Instance.IsLoaded);
        Assert.DoesNotContain("Error", launch.Log);
        Assert.DoesNotContain("Exception", launch.Log);
    }

    [Fact]
    public void SignInWithTabFocusAndEnterShowsTheUserInTheHeader()
    {
        using var launch = new Launch();
        launch.Run("type Username alice");
        Assert.Contains("Username [input \"alice\" focused]", Commands.Show());
        // Tab moves focus from Username to Password and then on to the login button, so the
        // following Enter presses it.
        launch.Run("key Tab", "type Password alice-pass", "key Tab");
        Assert.Contains("LoginButton [button selected]", Commands.Show());
        launch.Run("key Return");
        var screen = launch.Until("UserEmail \"alice");
        Assert.Contains("UserName \"Alice Example\"", screen);
        Assert.Contains("UserEmail \"alice@example.com\"", screen);
        // The version label fills in after the user details, so it gets its own wait.
        Assert.Contains("Version \"Version: V1.0.0\"", launch.Until("V1.0.0"));
        Assert.DoesNotContain("LoginPanel", screen);
    }

    [Fact]
    public void EnterWithAnEmptyFieldDoesNothingAndAWrongPasswordIsTold()
    {
        using var launch = new Launch();
        // Enter with Password still empty starts no sign-in: no loading message appears and no
        // user name is saved.
        launch.Run("type Username alice", "key Return", "wait 1");
        Assert.DoesNotContain("LoadingMessage", Commands.Show());
        Assert.Equal("", PlayerPrefs.GetString("userName"));
        launch.Run("type Password wrong", "key Return");
        var screen = launch.Until("WrongLogin");
        Assert.Contains("Wrong username or password", screen);
        Assert.DoesNotContain("HeaderPanel", screen);
    }

    [Fact]
    public void ASecondManagerIsDestroyedAndTheFirstStaysTheInstance()
    {
        using var launch = new Launch();
        var first = APIManager.Instance;
        // The second APIManager is gone within a frame, and the first stays as Instance. Unity's
        // overloaded == makes the destroyed component compare equal to null.
        var second = new GameObject("Second").AddComponent<APIManager>();
        launch.Frames(0.1f);
        Assert.True(second == null);
        Assert.Same(first, APIManager.Instance);
    }

    [Fact]
    public void ASavedSessionSignsInByItselfAtTheNextStart()
    {
        using var launch = new Launch();
        launch.SignIn();
        // The next launch finds the user name saved in PlayerPrefs and signs in without anything
        // being typed.
        using var next = launch.Restart();
        Assert.Contains("UserName \"Alice Example\"", next.Until("UserName \"Alice"));
    }

    [Fact]
    public void LogOutClearsTheSessionAndRebuildsTheScene()
    {
        using var launch = new Launch();
        launch.SignIn();
        launch.Run("click ProfileButton", "click LogoutButton", "wait 1");
        var screen = Commands.Show();
        Assert.Contains("Username [input \"\"]", screen);
        Assert.DoesNotContain("HeaderPanel", screen);
        Assert.Equal("", PlayerPrefs.GetString("userName"));
        // After logout, a restart comes back to the login panel, so no session carries over.
        using var next = launch.Restart();
        next.Run("wait 2");
        Assert.Contains("LoginPanel", Commands.Show());
        Assert.DoesNotContain("HeaderPanel", Commands.Show());
    }

    [Fact]
    public void TheEyeButtonMasksAndUnmasksThePassword()
    {
        using var launch = new Launch();
        launch.Run("type Password secret");
        // Six typed characters show as six asterisks while the password is masked.
        Assert.Contains("Password [input \"******\"", Commands.Show());
        launch.Run("click EyeButton");
        Assert.Contains("Password [input \"secret\"", Commands.Show());
        Assert.Contains("EyeButton [button selected] [image eye_open]", Commands.Show());
        launch.Run("click EyeButton");
        Assert.Contains("Password [input \"******\"", Commands.Show());
        Assert.Contains("[image eye_closed]", Commands.Show());
    }

    [Fact]
    public void UnpaidDeletesSavedSelectionsAndSaysSoWhilePaidAllowsTwelve()
    {
        using (var unpaid = new Launch())
        {
            var saved = Path.Combine(unpaid.Persistent, "alice_localContentData.json");
            // A saved selection for alice is written before sign-in so the test can check that the
            // unpaid path deletes the file.
            File.WriteAllText(saved, "{\"LocalContents\":[{\"GameName\":\"Math Quest\",\"IsSelected\":true}]}");
            unpaid.SignIn();
            Assert.Contains("Your subscription is not active. Please renew your subscription",
                unpaid.Until("Your subscription is not active"));
            Assert.False(File.Exists(saved));
            // With no active plan, zero games may be selected.
            Assert.Equal(0, SubscriptionManager.Instance.MaxSelectedItems);
        }
        // SetPlan runs before the scene starts, and an expired silver plan gives the same
        // not-active message as having no plan.
        using (var expired = new Launch(before: server => server.SetPlan("alice", "silver", "expired")))
        {
            expired.SignIn();
            expired.Until("Your subscription is not active");
        }
        // An active silver plan raises the selection limit to twelve, and the information line
        // shows it.
        using var paid = new Launch(before: server => server.SetPlan("alice", "silver", "active"));
        paid.SignIn();
        Assert.Contains("Information \"Selected games: 0 of 12\"", paid.Until("Selected games"));
        Assert.Equal(12, SubscriptionManager.Instance.MaxSelectedItems);
    }
}
