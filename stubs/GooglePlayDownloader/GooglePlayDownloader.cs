// Stand-in for the Google Play OBB downloader plugin: a device service; on this host it is not running on Android.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
    // Stand-in only: what the device reports, set by tests (cleared by PlayerLoop.Reset).
    public static bool runningOnAndroid;
    public static float fetchSeconds;
    public static int fetchCount;

    private static bool _obbPresent;
    private static float _fetchDoneAt = -1f;

    static GooglePlayDownloader() { PlayerLoop.reset += Reset; }

    private static void Reset()
    {
        runningOnAndroid = false; fetchSeconds = 0f; fetchCount = 0; _obbPresent = false; _fetchDoneAt = -1f;
    }

    public static bool RunningOnAndroid() { return runningOnAndroid; }

    public static string GetExpansionFilePath()
    {
        return runningOnAndroid ? Path.Combine(Application.persistentDataPath, "obb") : null;
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        if (!runningOnAndroid || expansionFilePath == null) return null;
        if (!_obbPresent && _fetchDoneAt >= 0f && Time.realtimeSinceStartup >= _fetchDoneAt) { _obbPresent = true; _fetchDoneAt = -1f; }
        return _obbPresent ? Path.Combine(expansionFilePath, "main.obb") : null;
    }

    public static void FetchOBB()
    {
        if (!runningOnAndroid) return;
        fetchCount++;
        if (!_obbPresent && _fetchDoneAt < 0f) _fetchDoneAt = Time.realtimeSinceStartup + fetchSeconds;
        PlayerLoop.Print("[obb] fetch");
    }
}
