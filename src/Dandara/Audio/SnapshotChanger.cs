/*
 * Drives audio mixer snapshots through the persistent AudioManager: turning on moves to the onOn
 * snapshots, and turning off moves to the onOff ones, then optionally back to recorded or normal
 * snapshots. Lifecycle flags call these automatically, Switch toggles on _isOn, and every path is
 * skipped when no AudioManager instance exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace Dandara.Audio {
  public class SnapshotChanger : MonoBehaviour, ISwitchable {

    public bool onOnEnable;
    public bool onOnStart;
    public bool offOnDisable;
    public AudioMixerSnapshot[] onOn;
    public AudioMixerSnapshot[] onOff;
    public bool backToOldSnapshotWhenOff;
    public bool backToNormalSnapshotWhenOff;

    /// <summary>
    /// Filled by TurnOn when backToOldSnapshotWhenOff is set; it stays null until then, which
    /// TurnOff checks before restoring.
    /// </summary>
    List<AudioMixerSnapshot> oldSnapshots;

    public float timeToOn = 1f;
    public float timeToOff = 1f;

    bool _isOn;

    void Start() {
      if (onOnStart) {
        TurnOn();
      }
    }

    public void OnEnable() {
      if (onOnEnable) {
        TurnOn();
      }
    }

    public void OnDisable() {
      if (offOnDisable) {
        TurnOff();
      }
    }

    [Button]
    public void TurnOn() {
      // Returning here leaves _isOn unchanged, so Switch will try the same direction again on its
      // next call.
      if (!PersistentSingleton<AudioManager>.instance) return;
      if (backToOldSnapshotWhenOff) {
        // A new list is made on every call, so a second TurnOn before TurnOff overwrites the
        // earlier record.
        oldSnapshots = new List<AudioMixerSnapshot>();
        PersistentSingleton<AudioManager>.instance.GetAllCurrentSnapshots(ref oldSnapshots, onOn);
      }

      foreach (var snapshot in onOn) {
        PersistentSingleton<AudioManager>.instance.TransitionToSnapshot(snapshot, timeToOn);
      }

      _isOn = true;
    }

    [Button]
    public void TurnOff() {
      if (!PersistentSingleton<AudioManager>.instance) return;
      foreach (var snapshot in onOff) {
        PersistentSingleton<AudioManager>.instance.TransitionToSnapshot(snapshot, timeToOff);
      }

      // Restoring old snapshots takes precedence; if none were captured, the normal-snapshot
      // branch runs when its flag is set.
      if (backToOldSnapshotWhenOff && oldSnapshots != null) {
        foreach (var snapshot in oldSnapshots) {
          PersistentSingleton<AudioManager>.instance.TransitionToSnapshot(snapshot, timeToOff);
        }
      }
      else if (backToNormalSnapshotWhenOff) {
        PersistentSingleton<AudioManager>.instance.TransitionToNormal(timeToOff);
      }

      _isOn = false;
    }

    /// <summary>
    /// Same as TurnOn, but every transition has zero duration.
    /// </summary>
    public void TurnOnImmediate() {
      if (!PersistentSingleton<AudioManager>.instance) return;
      if (backToOldSnapshotWhenOff) {
        oldSnapshots = new List<AudioMixerSnapshot>();
        PersistentSingleton<AudioManager>.instance.GetAllCurrentSnapshots(ref oldSnapshots, onOn);
      }

      foreach (var snapshot in onOn) {
        PersistentSingleton<AudioManager>.instance.TransitionToSnapshot(snapshot, 0);
      }

      _isOn = true;
    }

    public void TurnOffImmediate() {
      if (!PersistentSingleton<AudioManager>.instance) return;
      foreach (var snapshot in onOff) {
        PersistentSingleton<AudioManager>.instance.TransitionToSnapshot(snapshot, timeToOff);
      }

      // Only this restore step is instant here, and there is no fallback to the normal snapshot.
      if (backToOldSnapshotWhenOff && oldSnapshots != null) {
        foreach (var snapshot in oldSnapshots) {
          PersistentSingleton<AudioManager>.instance.TransitionToSnapshot(snapshot, 0);
        }
      }

      _isOn = false;
    }

    public void Switch() {
      if (_isOn) {
        TurnOff();
      }
      else {
        TurnOn();
      }
    }
  }

}
