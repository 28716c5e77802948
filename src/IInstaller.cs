/*
 * Contract for installing a game from a zip path and reporting success as a bool.
 */
using System;

public interface IInstaller {
    void InstallGame(string zipPath, Action<bool> result, Content content = null);
}
