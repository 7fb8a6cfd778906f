/*
 * Gathers the IReusable components under this object once in Awake and plays them one after
 * another from a coroutine, optionally looping. OnFinish fires only after a pass that does not
 * loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VFXSystemChildren : MonoBehaviour, IReusable {

    private List<IReusable> list;
    public bool loop;
    public float delayBetweenPlays = 1;

    public bool getUnactiveChildren = true;
    public bool makesChildrenReusable = true;

    private Coroutine playing;

    public event IReusableEvent OnFinish;

    private void Awake() {
        list = MakeList();
    }

    private List<IReusable> MakeList() {
        IReusable[] reusables = GetComponentsInChildren<IReusable>(getUnactiveChildren);
        // The search includes this component itself, which is filtered out below, so the capacity
        // is one less.
        List<IReusable> list = new List<IReusable>(reusables.Length - 1);

        foreach (var item in reusables) {
            if (item != this) {
                list.Add(item);
            }
        }

        return list;
    }

    public bool IsPlaying() {
        // IsPlaying reports whether the coroutine handle is held, not whether the children are
        // still playing.
        return playing != null;
    }

    public void MakeItReusable() {
        if (makesChildrenReusable) {
            foreach (var item in list) {
                if (item.Equals(null)) {
                    continue;
                }
                item.MakeItReusable();
            }
        }
    }

    public void Play() {
        playing = StartCoroutine(PlayRoutine());
    }

    /// <summary>
    /// With delayBetweenPlays 1 and three children, they play at 1, 2 and 3 seconds. Stop ends the
    /// coroutine, so OnFinish is not raised.
    /// </summary>
    IEnumerator PlayRoutine() {
        do {
            foreach (var item in list) {
                if (item.Equals(null)) {
                    continue;
                }
                yield return new WaitForSeconds(delayBetweenPlays);
                item.Play();
            }
            // Waits one frame per pass, so a loop over only destroyed children cannot spin within
            // a single frame.
            yield return null;
        } while (loop);

        if (OnFinish != null) {
            OnFinish();
        }
        playing = null;
    }

    public void Stop() {
        StopAllCoroutines();
        playing = null;
    }

    void OnDisable() {
        if (enabled) {
            playing = null;
        }
    }

    Transform IReusable.transform { get { return transform; } }
}
