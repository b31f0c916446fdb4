// Stand-in for Unity's Google Play OBB downloader plug-in (not the plug-in itself): the expansion
// folder is the one that the OBB_PATH setting names; FetchOBB only records the request.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public class GooglePlayDownloader
{
    /// <summary>The OBB folder, or null when it doesn't exist.</summary>
    public static string GetExpansionFilePath()
    {
        string path = Environment.GetEnvironmentVariable("OBB_PATH");
        return path != null && Directory.Exists(path) ? path : null;
    }

    public static string GetMainOBBPath(string expansionFilePath) => Find(expansionFilePath, "main.*.obb");
    public static string GetPatchOBBPath(string expansionFilePath) => Find(expansionFilePath, "patch.*.obb");

    static string Find(string folder, string pattern) =>
        folder == null ? null : Directory.GetFiles(folder, pattern).OrderBy(f => f).FirstOrDefault();

    public static void FetchOBB()
    {
        Debug.Log("[GooglePlayDownloader] FetchOBB");
    }
}
