/*
 * On Android, starts fetching the expansion OBB, polls until its main path appears, then runs the
 * supplied callback. On other platforms it logs and returns without calling the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadSplitBinary : Singleton<LoadSplitBinary> {

    LoadingUISetup _loadingUI;

    public delegate void DelAction();

    public float timeBetweenChecks = 0.1f;

    public void Load(DelAction afterSuccessfulLoad, LoadingUISetup loadingUI)
    {
        if (!GooglePlayDownloader.RunningOnAndroid())
        {
            Debug.Log("Not running on Android!");
            return;
        }

        _loadingUI = loadingUI;


        StartCoroutine(LoadRoutine(afterSuccessfulLoad));
    }

    IEnumerator LoadRoutine(DelAction afterSuccessfulLoad)
    {
        _loadingUI.UpdateText("Downloading OBB Files");
        _loadingUI.UpdateRate(1);

        string expPath = GooglePlayDownloader.GetExpansionFilePath();
        GooglePlayDownloader.FetchOBB();
        float timeCount = 0;
        string main;
        // There is no timeout: it polls every timeBetweenChecks seconds until a path is returned,
        // and timeCount only feeds the log, e.g. roughly 0.1, 0.2, 0.3 seconds.
        do
        {
            yield return new WaitForSeconds(timeBetweenChecks);
            timeCount += timeBetweenChecks;
            main = GooglePlayDownloader.GetMainOBBPath(expPath);
            Debug.Log("Loading obb, elapsed " + timeCount);
        } while (main == null);

        afterSuccessfulLoad();
    }


}
