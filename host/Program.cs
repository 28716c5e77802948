// The start, the Unity player's part: builds the launcher's scene, runs its frame loop at
// Application.targetFrameRate and takes the typed commands of Commands from standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using Crosstales.FB;
using UnityEngine;

var lines = new BlockingCollection<string>();
new Thread(() =>
{
    for (string line; (line = Console.ReadLine()) != null;) lines.Add(line);
    lines.CompleteAdding();
}) { IsBackground = true }.Start();
FileBrowser.ReadLine = () => lines.TryTake(out var line, Timeout.Infinite) ? line : null;

LauncherScene.Start();
var clock = Stopwatch.StartNew();
double last = 0, waitUntil = 0;
while (!Engine.Quitting)
{
    double now = clock.Elapsed.TotalSeconds;
    if (now >= waitUntil && lines.TryTake(out var command))
    {
        try
        {
            waitUntil = now + Commands.Run(command);
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException)
        {
            Console.WriteLine("Bad command: " + e.Message);
        }
    }
    else if (now >= waitUntil && lines.IsCompleted)
    {
        Application.Quit();
    }
    Engine.Step((float)(now - last));
    last = now;
    int frameRate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
    Thread.Sleep(Math.Max(0, (int)(1000.0 / frameRate - (clock.Elapsed.TotalSeconds - now) * 1000)));
}
