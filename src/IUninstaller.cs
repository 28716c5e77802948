/*
 * Contract for uninstalling a Content item and reporting success through a bool callback.
 */
using System;

public interface IUninstaller
{
    void UninstallGame(Content content, Action<bool> result);
}
