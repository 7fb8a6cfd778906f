/*
 * Runs a timed flask-drinking sequence on this Animator. Starting plays a start sound and fires
 * the trigger of the first feedback entry for the flask type. After timeToReallyUseFlask it asks
 * the parent PlayerController to apply the effect, spawns visuals and sound, and fires the step
 * trigger. After timeLockedByFlask it reports the end. Interrupting stops the coroutine, fires the
 * step trigger if the effect had not happened yet, and also reports the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class FlaskController : MonoBehaviour
{
    Animator anim;
    PlayerController playerController;

    [Header("Feedbacks")]
    public SoundEffect sfx_startFlask;
    public FlaskFeedback[] feedbacksOfFlasks;
       

    AnimatorEventsGetter getter;
    
    public float timeToReallyUseFlask = 1;
    public float timeLockedByFlask = 0.6f;

    Coroutine flaskRoutine;

    /// <summary>
    /// True only between firing the type's trigger and applying the effect, so an interrupt knows
    /// the animator still needs the step trigger.
    /// </summary>
    bool waitingForEndFlask;

    public enum FlaskType
    {
        HealthFlask, ManaFlask
    }

    public string flaskStepTrigger = "FlaskStep";
    int flaskStepTriggerHash;

    private void Awake()
    {
        playerController = GetComponentInParent<PlayerController>();
        anim = GetComponent<Animator>();
        getter = new AnimatorEventsGetter(anim);

        flaskStepTriggerHash = Animator.StringToHash(flaskStepTrigger);
    }

    public void StartFlaskAnimation(FlaskType type)
    {
        // The handle is kept so InterruptFlaskAnimation can stop this run.
        flaskRoutine = StartCoroutine(FlaskRoutine(type));
    }

    public void InterruptFlaskAnimation()
    {
        if (flaskRoutine != null)
        {
            StopCoroutine(flaskRoutine);

            if (waitingForEndFlask)
            {
                anim.SetTrigger(flaskStepTriggerHash);
            }
        }

        // Runs even when no routine was active, so PlayerController is told the animation ended on
        // every interrupt.
        EndFlaskAnimation();
    }

    IEnumerator FlaskRoutine(FlaskType type)
    {
        FeedbackStartFlask();

        var feedbackToUse = GetFlaskFeedback(type);

        if (feedbackToUse != null)
            anim.SetTrigger(feedbackToUse.AnimationTriggerHash);
        waitingForEndFlask = true;
        // With the default 1 second, the effect lands one second after the trigger; stopping the
        // coroutine earlier skips it entirely.
        yield return new WaitForSeconds(timeToReallyUseFlask);

        FlaskEffect(type);
        FlaskEffectFeedback(feedbackToUse);

        anim.SetTrigger(flaskStepTriggerHash);
        waitingForEndFlask = false;

        yield return new WaitForSeconds(timeLockedByFlask);

        EndFlaskAnimation();
    }

    public void FlaskEffectByAnimation()
    {
    }

    protected void FlaskEffect(FlaskType type)
    {
        playerController.FlaskEffect(type);
    }

    void FlaskEffectFeedback(FlaskFeedback feedback)
    {
        if (feedback != null)
        {
            // Falls back to this object's transform when no spawn point is set.
            Transform parent = feedback.whereToInstantiate != null ? feedback.whereToInstantiate : transform;

            feedback.vfxs.Instantiate(parent);
            feedback.sfx.PlaySound(parent);
        }

    }

    [Serializable]
    public class FlaskFeedback
    {
        public FlaskType type;
        public string animationTrigger = "TakePotionHealth";
        public InstantiatePrefabsHelper vfxs;
        public SoundEffect sfx;
        public Transform whereToInstantiate;

        int animationTriggerHash;

        public int AnimationTriggerHash
        {
            get
            {
                // Zero marks the hash as not yet computed.
                if (animationTriggerHash == 0)
                {
                    animationTriggerHash = Animator.StringToHash(animationTrigger);
                }
                return animationTriggerHash;
            }
        }
    }

    FlaskFeedback GetFlaskFeedback(FlaskType type)
    {
        // Returns null when no entry matches, which skips both the type's trigger and its effect
        // feedback.
        return feedbacksOfFlasks.FirstOrDefault(x => x.type == type);
    }
    
    void FeedbackStartFlask()
    {
        sfx_startFlask.PlaySound(transform);
    }

    void EndFlaskAnimation()
    {
        flaskRoutine = null;
        playerController.EndedFlaskAnimation();
    }
}
