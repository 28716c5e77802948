using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Crosstales.FB;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One start of the launcher through host/'s scene and commands, against its own backend stand-in,
/// with its own home folder and copy of the backend's data. Frames are stepped here.
/// </summary>
public sealed class Launch : IDisposable
{
    public readonly string Home, Data;
    public readonly BackendServer Server;
    readonly StringWriter _log = new StringWriter();
    static readonly TextWriter s_console = Console.Out;
    static Launch s_current;

    public Launch(string home = null, string data = null, Action<BackendServer> before = null)
    {
        s_current?.Dispose();
        s_current = this;
        Home = home ?? Directory.CreateTempSubdirectory("home").FullName;
        Data = data ?? CopyData();
        Environment.SetEnvironmentVariable("HOME", Home);
        Server = new BackendServer(Data);
        Server.Start();
        before?.Invoke(Server);
        Console.SetOut(_log);
        WebViewFactory.DisposeWebView();
        LauncherScene.Start();
        Frames(0.1f);
    }

    public string Log => _log.ToString();
    public string Persistent => Application.persistentDataPath;

    static string CopyData()
    {
        string source = Path.Combine(AppContext.BaseDirectory, "data"), copy = Directory.CreateTempSubdirectory("data").FullName;
        foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(copy, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        return copy;
    }

    /// <summary>Runs typed commands, each followed by a frame, and `wait` by stepping its time.</summary>
    public Launch Run(params string[] commands)
    {
        foreach (var command in commands) Frames(Commands.Run(command));
        return this;
    }

    public void Frames(float seconds)
    {
        for (float t = 0; t <= seconds; t += 1 / 30f)
        {
            Engine.Step(1 / 30f);
            Thread.Sleep(1);
        }
    }

    /// <summary>Steps frames until the screen holds the text (or the condition holds).</summary>
    public string Until(string text, Func<bool> condition = null)
    {
        condition ??= () => Commands.Show().Contains(text);
        var clock = Stopwatch.StartNew();
        while (!condition() && clock.Elapsed.TotalSeconds < 15) Frames(0);
        Assert.True(condition(), $"Never saw {text}:\n{Commands.Show()}\n{Log}");
        Frames(0.1f);
        return Commands.Show();
    }

    /// <summary>Types the credentials and presses Enter, unless a saved session signs in by itself.</summary>
    public string SignIn(string user = "alice", string password = "alice-pass")
    {
        if (PlayerPrefs.GetString("userName") == "") Run("type Username " + user, "type Password " + password, "key Return");
        return Until("ExploreList");
    }

    /// <summary>Signs in and waits until the catalogue's games (and the hybrid classroom) have their sizes.</summary>
    public string Catalogue()
    {
        SignIn();
        return Until("all games", () => Hybrid != null &&
            new[] { "Math Quest [", "Ocean Life [", "Star Gazer [", "Word Builder [" }.All(Commands.Show().Contains));
    }

    public static bool Active(string path) => Commands.Find(path) != null;
    public Content Hybrid => Game("HYBRID CLASSROOM");
    public Content Game(string name) => ((ContentMetadata)typeof(alter.learning.DownloadController)
        .GetField("_metadata", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
        .GetValue(alter.learning.DownloadController.Instance))?.AlterGames.FirstOrDefault(c => c.GameName == name && c.downloadSize != null);

    public Launch Restart(Action<BackendServer> before = null)
    {
        Dispose();
        return new Launch(Home, Data, before);
    }

    public void Dispose()
    {
        if (s_current != this) return;
        s_current = null;
        Engine.Reset();
        Server.Stop();
        FileBrowser.ReadLine = Console.ReadLine;
        Console.SetOut(s_console);
    }
}
