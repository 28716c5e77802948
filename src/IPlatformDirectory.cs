/*
 * Contract for finding a Content item's executable file and feeding game directory information
 * into a PlatformDirectoryManager.
 */
using System.Collections.Generic;

public interface IPlatformDirectory
{
    string SearchForExecutableFile(Content content);
    void FeedGameDirectoryInfo(List<Content> contents, GameDownloadPathList gameDownloadPaths, PlatformDirectoryManager gameDirectoryManager);

}
