/*
 * Briefly slows time through the GameManager singleton after an optional real-time delay, then
 * restores it. A static countdown shared by all calls lets a new request lengthen an active freeze
 * instead of starting another coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FrameFreeze
{
    private static bool hasInstance = false;
    private static float timeWaiting;

    public static void DoFreeze(float timeFrozen, float delayBefore)
    {
        if (!hasInstance && PersistentSingleton<GameManager>.instance)
        {
            hasInstance = true;
        }

        if (hasInstance)
        {
            // Example: with 0.05 s left and a new request of 1 s with a 0.1 s delay, the countdown
            // becomes 1.1 s.
            if (timeWaiting > 0 && timeWaiting < delayBefore)
            {
                timeWaiting = Mathf.Max(timeFrozen + delayBefore, timeWaiting);
                return;
            }

            GameManager gm = PersistentSingleton<GameManager>.instance;
            gm.StartCoroutine(FreezeRoutine(timeFrozen, delayBefore));
        }
    }

    static IEnumerator FreezeRoutine
        (float timeFrozen, float waitBefore)
    {
        GameManager gm = PersistentSingleton<GameManager>.instance;

        if (waitBefore > 0)
        {
            yield return new WaitForSecondsRealtime(waitBefore);
        }
        timeWaiting = timeFrozen;


        float scale = Time.timeScale;

        gm.SetTimeScale(0.05f, 0f);

        while (timeWaiting > 0f)
        {
            yield return new WaitForEndOfFrame();

            // Unscaled time keeps the countdown in real seconds while the time scale is lowered.
            timeWaiting -= Time.unscaledDeltaTime;
        }

        gm.SetBackToRegularTimeScale(0.025f);

    }


}
