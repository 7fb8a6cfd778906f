/*
 * Blinks sprites while the health container is invincible. The base class routes the start,
 * per-update and end events of invincibility here.
 */
using UnityEngine;

public class BlinkingOnInvincible : HealthContainerFeedback, HealthContainerFeedback.HealthContainerInvincibleFeedback
{
    public SpriteRenderer[] feedbacks;
    /// <summary>
    /// Half the blink period, in hundredths of a second.
    /// </summary>
    public int flickerTime = 20;

    /// <summary>
    /// Seconds elapsed since invincibility started, reset by OnInvincible.
    /// </summary>
    float count;
    /// <summary>
    /// Tracks visibility, so each half-period toggles the renderers only once.
    /// </summary>
    bool appearing = true;

    public void OnInvincible(IHealthContainer container)
    {
        count = 0;
    }

    public void OnNotInvincible(IHealthContainer container)
    {

        // Forces every renderer back on, so none stays hidden if invincibility ends mid-blink.
        for (int i = 0, max = feedbacks.Length; i < max; i++)
        {
            SpriteRenderer feedback = feedbacks[i];

            if (feedback == null)
                continue;

            if (!feedback.enabled)
                feedback.enabled = true;
        }
    }

    public void UpdateInvincible()
    {
        count += Time.deltaTime;
        // With flickerTime 20, count 0.13 gives 13 % 40 = 13, which is the hidden half. Count 0.25
        // gives 25, which is the shown half, so each cycle lasts 0.4 s.
        int result = (int)(count * 100) % (flickerTime * 2);


        if (result < flickerTime && appearing)
        {
            for (int i = 0, max = feedbacks.Length; i < max; i++)
            {
                SpriteRenderer feedback = feedbacks[i];

                if (feedback == null)
                    continue;

                feedback.enabled = false;
            }

            appearing = false;
        }
        else if (result >= flickerTime && !appearing)
        {
            for (int i = 0, max = feedbacks.Length; i < max; i++)
            {
                SpriteRenderer feedback = feedbacks[i];

                if (feedback == null)
                    continue;

                feedback.enabled = true;
            }

            appearing = true;
        }
    }
}
