/*
 * On Start, loads the next build-index scene additively in the background while driving a loading
 * bar and label through LoadingUISetup. It then fades out and unloads the current scene. If a
 * LoadSplitBinary singleton exists, its Load runs first and is handed LaunchGameAsync to call. The
 * bar fills to barFillBeforeLoad while the scene reaches 90% and minTimeBeforeLoad elapses, then
 * moves toward full while activation completes. _going stops a second launch from starting.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

[System.Serializable]
public struct LoadingUISetup {
    /// <summary>
    /// Both references are optional, and each update skips a missing one.
    /// </summary>
    [SerializeField] Text text;
    [SerializeField] Image img;

    public void UpdateText(string loadingText) {
        if(text != null) { text.text = loadingText; }
    }

    public void UpdateRate(float rate) {
        // Clamped so the image fill stays in the 0 to 1 range.
        rate = Mathf.Clamp01(rate);
        if(img != null) { img.fillAmount = rate; }
    }
}

public class LaunchGame : MonoBehaviour {
    public CanvasGroupFade onFinishedLaunchingFadeOut;

    public LoadingUISetup loadingUI;

    private bool _going;

    public float minTimeBeforeLoad = 1f;
    /// <summary>
    /// Share of the bar reserved for the phase before activation. The rest fills during activation.
    /// </summary>
    public float barFillBeforeLoad = 0.7f;
    /// <summary>
    /// Seconds over which the extra time term grows from 0 to 1, in both loading phases.
    /// </summary>
    public float timeToExtraLerp = 35f;

	void Awake () {
        _going = false;
	}

    public void Start() {
        LaunchGameAndroid();
    }
	
	private void LaunchGameNormally() {
        if(_going) {
            Debug.LogWarning("Already launching game!");
            return;
        }
        _going = true;
        SceneManager.LoadScene(
        SceneManager.GetActiveScene().buildIndex + 1);
    }

    private void LaunchGameAsync() {
        StartCoroutine(AsyncLoad());
    }

    public void LaunchGameAndroid() {
        if(Singleton<LoadSplitBinary>.instance != null) {
            Singleton<LoadSplitBinary>.instance.Load(LaunchGameAsync, loadingUI);
        }
        else {
            LaunchGameAsync();
        }
    }

    private IEnumerator AsyncLoad() {
        if(_going) {
            Debug.LogWarning("Already launching game!");
            yield break;
        }
        _going = true;

        int currentSceneIndex = SceneManager.GetActiveScene().buildIndex;

        Debug.LogFormat("Gonna load async after a second!");
        // A fixed one-second pause before loading starts, separate from minTimeBeforeLoad.
        yield return new WaitForSeconds(1f);

        AsyncOperation asyncLoad = 
        SceneManager.LoadSceneAsync(
        currentSceneIndex + 1, LoadSceneMode.Additive);

        Debug.LogFormat("Started loading async!");

        // Holding activation makes Unity report progress up to 0.9 and wait, which is why the loop
        // below compares against 0.9.
        asyncLoad.allowSceneActivation = false;
        loadingUI.UpdateText("Starting");

        float scaledPerc = 0f;
        float currentTime = 0f;
        float lerpedTime = 0f;

        yield return new WaitForEndOfFrame();
        Debug.Log(string.Empty);
        // Both conditions must hold: the load has reached 0.9 and the minimum time has passed.
        while (asyncLoad.progress < 0.9f || currentTime < minTimeBeforeLoad) {
            currentTime += Time.deltaTime;

            float minTime = Mathf.Clamp01(Mathf.InverseLerp(0f, minTimeBeforeLoad, currentTime));
            lerpedTime = Mathf.InverseLerp(0f, timeToExtraLerp, currentTime);
            // Averages three 0 to 1 terms. For example, progress 0.45 (giving 0.5), a minTime term
            // of 0.5 and lerpedTime 0.014 average to about 0.338, then scale by 0.7 to about
            // 0.237.
            scaledPerc = (asyncLoad.progress / 0.9f + minTime + lerpedTime) / 3f;

            Debug.LogFormat("Charging {0} = Progress:{1} + Mintime:{2} + LerpedTime:{3} (barfill is {4})",
            scaledPerc, asyncLoad.progress, minTime, lerpedTime, barFillBeforeLoad);
            scaledPerc = barFillBeforeLoad*scaledPerc;
            
            loadingUI.UpdateRate(scaledPerc);
            yield return new WaitForEndOfFrame();
        }

        // Snaps the bar to the reserved share before activation is allowed.
        scaledPerc = barFillBeforeLoad;
        loadingUI.UpdateRate(scaledPerc);
        asyncLoad.allowSceneActivation = true;
        // The timer restarts so the second phase fills from barFillBeforeLoad.
        currentTime = 0f;

        while (!asyncLoad.isDone) {
            currentTime += Time.deltaTime;

            // Fills the rest over timeToExtraLerp. For example, after 3.5 s with 35 s and a 0.7
            // share, 0.7 + 0.3 × 0.1 = 0.73. InverseLerp clamps, so the bar stops at 1.
            scaledPerc = barFillBeforeLoad + (1f-barFillBeforeLoad)*Mathf.InverseLerp(0f, timeToExtraLerp, currentTime);

            Debug.LogFormat("Scaled {0} = {1} + {2} * InverseLerp ({3},{4},{5}) = {6}",
            scaledPerc, barFillBeforeLoad, 1f-barFillBeforeLoad, 0f, timeToExtraLerp, currentTime, Mathf.InverseLerp(0f, timeToExtraLerp, currentTime));
            
            loadingUI.UpdateRate(scaledPerc);
            yield return new WaitForEndOfFrame();
        }
        
        Debug.LogFormat("It is not done anymore!");
        loadingUI.UpdateRate(1f);
        yield return new WaitForSeconds(0.5f);

        Debug.LogFormat("Waited after, gonna fade!");

        if(onFinishedLaunchingFadeOut != null) {
            onFinishedLaunchingFadeOut.TurnOff();
            // Waits the fade length so the unload happens after the fade-out ends.
            yield return new WaitForSeconds(
            onFinishedLaunchingFadeOut.fadeDuration);
        }

        Debug.LogFormat("Faded, unloading!");

        // Unloads the scene this loader was in, using the index captured before the new scene was
        // added.
        SceneManager.UnloadSceneAsync(currentSceneIndex);

        Debug.LogFormat("Unloaded!");
    }
}
