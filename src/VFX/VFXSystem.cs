/*
 * Plays a configured list of effect entries from a coroutine, either every entry in order with
 * per-entry delays or a single randomly picked one. Each entry either replays one of its own
 * stopped instances or spawns a new one, through the global pool or by instantiating the prefab,
 * and plays its sound effect. The playing flag and OnFinish describe the sequence of starts, not
 * whether the spawned effects are still running. Play(where) overrides the spawn transform for one
 * run only.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VFXSystem : MonoBehaviour, IReusable {

    /// <summary>
    /// AllInOrder yields every entry in array order; OneOfThemRandomly yields one entry chosen with
    /// Random.Range.
    /// </summary>
    public enum MultipleVFXsStyle {
        AllInOrder, OneOfThemRandomly
    }
    [Space(10)]
    public VFXandTimes[] vfxs;
    public bool playOnEnable;
    public MultipleVFXsStyle style;

    /// <summary>
    /// Set by Play and cleared when the coroutine has started every entry, or by Stop or OnDisable.
    /// </summary>
    private bool playing;

    public event IReusableEvent OnFinish;

    public void OnEnable() {
        if (playOnEnable) {
            Play();
        }
    }

    private void OnDisable() {
        StopAllCoroutines();
        playing = false;
    }

    [Button]
    public virtual void Play() {
        Play(null);
    }

    public virtual void Play(Transform where) {
        // Unity cannot start a coroutine on an inactive object, so the call is skipped and playing
        // stays false.
        if (!enabled || !gameObject.activeInHierarchy) {
            return;
        }
        playing = true;
        StartCoroutine(PlayVFXOverTime(where));
    }

    public void Stop() {
        StopAllCoroutines();
        playing = false;
        foreach (VFXandTimes item in vfxs) {
            item.Stop();
        }
    }

    /// <summary>
    /// Delays add up: entries with times 0, 0.5 and 1 appear at 0, 0.5 and 1.5 seconds. OnFinish
    /// fires as soon as the last entry has started.
    /// </summary>
    IEnumerator PlayVFXOverTime(Transform where = null) {
        foreach (var vfx in AllVFXs()) {
            if (vfx.timeToAppear > 0) {
                yield return new WaitForSeconds(vfx.timeToAppear);
            }
            vfx.Play(this.transform, where);
        }
        InvokeFinish();
        playing = false;
    }

    protected void InvokeFinish() {
        if (OnFinish != null) {
            OnFinish();
        }
    }

    /// <summary>
    /// Lazy iterator that subclasses can replace. For a random pick, Range(0, 3) with three entries
    /// returns 0, 1 or 2, because the upper bound is exclusive.
    /// </summary>
    protected virtual IEnumerable<VFXandTimes> AllVFXs() {
        switch (style) {
            case MultipleVFXsStyle.AllInOrder:
                foreach (var vfx in vfxs) {
                    yield return vfx;
                }
                break;
            case MultipleVFXsStyle.OneOfThemRandomly:
                int random = UnityEngine.Random.Range(0, VFXLength);
                yield return vfxs[random];
                break;
            default:
                break;
        }
    }

    protected virtual int VFXLength {
        get {
            return vfxs.Length;
        }
    }

    public bool IsPlaying() {
        return playing;
    }

    public void MakeItReusable() {
    }

    /// <summary>
    /// Explicit interface member that exposes the component's own transform.
    /// </summary>
    Transform IReusable.transform { get { return transform; } }

    [Serializable]
    public class VFXandTimes {
        [Header("Use VFXs or else")]
        public GameObject vfxPrefab;
        public bool useGlobalPool;
        [Header("Time is in order, use 0 to make it appear at the same time as the upper one")]
        public float timeToAppear;
        [Header("Leave null and it will be in this transform.")]
        public Transform whereToInstantiate;
        [Space(10)]
        public bool overridePositionEveryPlay = true;
        public bool sameParent;
        public bool whereToInstantiateIsParent;

        public bool useLocalRotation;
        public bool useLocalScale;

        public SoundEffect sfx;

        /// <summary>
        /// Holds every instance this entry has spawned. A stopped instance is replayed instead of
        /// spawning a new one, and a destroyed slot is refilled.
        /// </summary>
        private List<IReusable> instantiated = new List<IReusable>(1);

        /// <summary>
        /// The spawn position from the last play, which LateUpdate writes back onto playing
        /// instances.
        /// </summary>
        private Vector3 place;

        /// <summary>
        /// The first call with no whereToInstantiate stores parent in the field for good. The
        /// overrider applies to this call only.
        /// </summary>
        public void Play(Transform parent, Transform whereToInstantiateOverrider = null) {
            if (this.whereToInstantiate == null) {
                this.whereToInstantiate = parent;
            }
            Transform whereToInstantiate = this.whereToInstantiate;
            if (whereToInstantiateOverrider != null) {
                whereToInstantiate = whereToInstantiateOverrider;
            }

            int spotFree = -1;
            //go trough to see if any of them has stopped playing
            for (int i = 0; i < instantiated.Count; i++) {
                var type = instantiated[i];

                // Equals(null) is true for destroyed Unity objects. The loop keeps going, so the
                // last destroyed slot is the one that gets refilled.
                if (type.Equals(null)) {
                    spotFree = i;
                } else if (!type.IsPlaying()) {
                    place = whereToInstantiate.position;
                    if (overridePositionEveryPlay) {
                        type.transform.position = whereToInstantiate.position;
                        type.transform.rotation = useLocalRotation ? whereToInstantiate.localRotation : whereToInstantiate.rotation;
                        type.transform.localScale = useLocalScale ? whereToInstantiate.localScale : whereToInstantiate.lossyScale;
                    }
                    type.Play();
                    sfx.PlaySound(whereToInstantiate);
                    return;
                }
            }
            IReusable inter;
            Transform pref;
            if (useGlobalPool) {
                inter = PersistentSingleton<ObjectPoolingManager>.instance.GetFromPool(vfxPrefab, whereToInstantiate.position, useLocalRotation ? whereToInstantiate.localRotation : whereToInstantiate.rotation, whereToInstantiate, false);
                pref = inter.transform;
            } else {
                GameObject gg = Instantiate(vfxPrefab, whereToInstantiate.position, useLocalRotation ? whereToInstantiate.localRotation : whereToInstantiate.rotation);
                inter = gg.GetComponent<IReusable>();
                pref = gg.transform;
            }
            // With useLocalScale off, the world scale (lossyScale) is copied instead.
            pref.localScale = useLocalScale ? whereToInstantiate.localScale : whereToInstantiate.lossyScale;

            // whereToInstantiateIsParent takes precedence over sameParent when both are set.
            if (sameParent || whereToInstantiateIsParent) {
                if (whereToInstantiateIsParent) {
                    pref.SetParent(whereToInstantiate);
                } else {
                    pref.SetParent(parent);
                }
            }
            place = whereToInstantiate.position;
            // If the prefab has no IReusable component, inter is null, so the new object is
            // neither played nor tracked, and no sound plays.
            if (inter != null) {
                inter.MakeItReusable();
                inter.Play();
                sfx.PlaySound(whereToInstantiate);
                if (spotFree == -1) {
                    instantiated.Add(inter);
                } else {
                    instantiated[spotFree] = inter;
                }
            }
        }

        public void Stop() {
            foreach (var item in instantiated) {
                item.Stop();
            }
        }

        /// <summary>
        /// Pins each playing instance to the recorded spawn position, so it stays there even if a
        /// parent moves.
        /// </summary>
        public void LateUpdate() {
            foreach (var item in instantiated) {
                if (item.IsPlaying()) {
                    item.transform.position = place;
                }
            }
        }
    }

}
