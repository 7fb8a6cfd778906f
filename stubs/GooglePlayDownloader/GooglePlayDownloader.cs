// Stand-in for the Google Play OBB downloader plugin: a device service; on this host it is not running on Android.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
    // Stand-in only: what the device reports, set by tests (cleared by PlayerLoop.Reset).
    public static bool runningOnAndroid;
    public static string expansionFilePath;
    public static bool obbPresent;
    public static bool obbAppearsAfterFetch = true;
    public static float fetchSeconds;
    public static int fetchCount;
    public static string packageName = "com.longhathouse.dandara";
    public static int obbVersion = 1;

    private static float _fetchDoneAt = -1f;

    static GooglePlayDownloader() { PlayerLoop.reset += Reset; }

    private static void Reset()
    {
        runningOnAndroid = false; expansionFilePath = null; obbPresent = false; obbAppearsAfterFetch = true;
        fetchSeconds = 0f; fetchCount = 0; packageName = "com.longhathouse.dandara"; obbVersion = 1; _fetchDoneAt = -1f;
    }

    public static bool RunningOnAndroid() { return runningOnAndroid; }

    public static string GetExpansionFilePath()
    {
        if (!runningOnAndroid) return null;
        return expansionFilePath ?? Path.Combine(Application.persistentDataPath, "Android", "obb", packageName);
    }

    public static string GetMainOBBPath(string expansionFilePath) { return ObbPath(expansionFilePath, "main"); }
    public static string GetPatchOBBPath(string expansionFilePath) { return null; }

    public static void FetchOBB()
    {
        if (!runningOnAndroid) return;
        fetchCount++;
        if (obbAppearsAfterFetch && !obbPresent && _fetchDoneAt < 0f) _fetchDoneAt = Time.realtimeSinceStartup + fetchSeconds;
        PlayerLoop.Print("[obb] fetch");
    }

    private static string ObbPath(string expansionFilePath, string kind)
    {
        if (!runningOnAndroid || expansionFilePath == null) return null;
        if (!obbPresent && _fetchDoneAt >= 0f && Time.realtimeSinceStartup >= _fetchDoneAt) { obbPresent = true; _fetchDoneAt = -1f; }
        return obbPresent ? Path.Combine(expansionFilePath, kind + "." + obbVersion + "." + packageName + ".obb") : null;
    }
}
