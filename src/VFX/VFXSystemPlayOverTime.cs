/*
 * Plays the sibling VFXSystem repeatedly from Update, firing playsAtTheSameTime plays whenever a
 * countdown runs out. The interval can be tweened with DOTween from a start value to an end value.
 * Enabling resets the countdown, so the first burst fires on the first Update.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(VFXSystem))]
public class VFXSystemPlayOverTime : MonoBehaviour {
    public int playsAtTheSameTime = 1;
    public float timeBetweenPlays = 1f;
    public float timeBetweenPlaysRandomRange;
    public Transform locationOverrider;

    private VFXSystem system;
    private float count;

    public bool tweenTheTimesOnEnable;

    public TweenTimeValues tweenValues;

    private Tweener tweener;

    private void Awake() {
        system = GetComponent<VFXSystem>();
    }

    private void OnEnable() {
        count = 0f;
        if (tweenTheTimesOnEnable) {
            Tween();
        }
    }

    public void OnDisable() {
        tweener.Kill();
    }

    private void Update() {
        count -= Time.deltaTime;
        if (count <= 0f) {

            // With an interval of 1 and a range of 0.5, the next wait falls between 1 and 1.5
            // seconds. The tween writes timeBetweenPlays, so each reset picks up its current
            // value.
            count = timeBetweenPlays + UnityEngine.Random.Range(0f, timeBetweenPlaysRandomRange);
            for (int i = 0; i < playsAtTheSameTime; i++) {
                Play();
            }
        }
    }

    public void Tween() {
        if (tweenValues != null) {
            // Completing a running tween jumps the interval to its end value and fires
            // afterTweening before the restart.
            if (tweener != null && tweener.IsPlaying()) {
                tweener.Complete();
            }
            timeBetweenPlays = tweenValues.beginTimeBetweenPlays;

            tweener = DOTween.To(() => timeBetweenPlays, x => timeBetweenPlays = x, tweenValues.endTimeBetweenPlays, tweenValues.duration).SetEase(tweenValues.easeFunc).OnComplete(tweenValues.afterTweening.Invoke);
        }
    }

    public void Play() {
        if (locationOverrider == null) {
            system.Play();
        } else {
            system.Play(locationOverrider);
        }
    }

    [Serializable]
    public class TweenTimeValues {
        public float beginTimeBetweenPlays = 0.5f;
        public float endTimeBetweenPlays = 0.2f;
        public float duration = 1f;

        public Ease easeFunc = Ease.InQuad;

        public UnityEvent afterTweening;

    }
}
