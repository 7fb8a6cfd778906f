/*
 * Asks the shared MusicManager to switch the track, the primary or secondary music mode, or both,
 * as whatToChange selects. This happens on Start, on enable, or from the context menu, depending
 * on the flags. Before each track change it records the manager's current music, so disabling with
 * revertMusicOnDisable set can restore it. Awake fetches the manager and removes this component if
 * there is none. ChangeTrack and ChangeMusicMode call Awake again if the manager is still unset.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Dandara.Audio {
  public class MusicChanger : MonoBehaviour {

    public enum AudioChange { MUSIC, MODE, BOTH }
    public enum MusicModeChange { PRIMARY, SECONDARY, TOGGLE }

    public AudioChange whatToChange;
    [Header ("MUSIC change")]
    public MusicID music;
    /// <summary>
    /// Starts as Nothing, so reverting before any ChangeTrack asks the manager for Nothing, which
    /// its ChangeMusic ignores.
    /// </summary>
    MusicID oldMusic = MusicID.Nothing;
    [Header ("Leave null to use default values")]
    public AudioMixerSnapshot customSnapshot;
    public MusicTransitionParameters customTransition;
    MusicManager manager;
    public bool startMusicOnStart = true;
    public bool startMusicOnEnable = false;
    public bool revertMusicOnDisable = false;

    [Header ("MODE change")]
    public MusicModeChange modeChange = MusicModeChange.TOGGLE;

    private void Awake () {
      manager = PersistentSingleton<MusicManager>.instance;

      if (manager == null) {
        Debug.LogError ("No music manager in scene!");
        // Removes only this component, not its GameObject.
        Destroy (this);
        return;
      }
    }

    void Start () {
      Debug.Log ("Start!" + this);

      if (startMusicOnStart)
        ChangeMusic ();
    }

    private void OnEnable () {
      Debug.Log ("On Enable!" + this);

      if (startMusicOnEnable)
        ChangeMusic ();
    }

    private void OnDisable () {
      if (revertMusicOnDisable)
        RevertMusic ();
    }

    [ContextMenu ("Change the music")]
    public void ChangeMusic () {
      switch (whatToChange) {
        case AudioChange.MUSIC:
          ChangeTrack ();
          break;
        case AudioChange.MODE:
          ChangeMusicMode ();
          break;
        case AudioChange.BOTH:
          ChangeTrack ();
          ChangeMusicMode ();
          break;
      }
    }

    public void ChangeTrack () {
      // Retries the lookup when this is called before Awake has run or after Awake found no
      // manager.
      if (manager == null)
        Awake ();

      // Recorded before the change, so oldMusic holds the previous track rather than the new one.
      SaveMusic ();

      // With no track but a custom snapshot, only the mixer moves. The time comes from
      // customTransition, or else from the manager's defaultTransition.
      if (music == MusicID.Nothing && customSnapshot != null) {
        manager.ChangeSnapshot (customSnapshot, (customTransition != null ? customTransition : manager.defaultTransition).snapshotChangeTime);
      }
      else {
        // Picks the manager overload that matches whichever overrides are set. With neither set,
        // the manager uses its default transition and the set's normal snapshots; if music is also
        // Nothing, nothing changes.
        if (customSnapshot != null && customTransition != null) {
          manager.ChangeMusic (music, customTransition, customSnapshot);
        }
        else if (customSnapshot != null && customTransition == null) {
          manager.ChangeMusic (music, customSnapshot);
        }
        else if (customSnapshot == null && customTransition != null) {
          manager.ChangeMusic (music, customTransition);
        } else {
          manager.ChangeMusic (music);
        }
      }
    }

    public void ChangeMusicMode () {
      if (manager == null)
        Awake ();

      switch (modeChange) {
        case MusicModeChange.PRIMARY:
          manager.SetSecondaryMusicActive (false);
          break;
        case MusicModeChange.SECONDARY:
          manager.SetSecondaryMusicActive (true);
          break;
        case MusicModeChange.TOGGLE:
          manager.ToggleSecondaryMusic ();
          break;
      }
    }

    void SaveMusic () {
      if (manager != null)
        oldMusic = manager.GetCurrentMusic ();
    }

    protected void RevertMusic () {
      if (manager != null)
        manager.ChangeMusic (oldMusic);
    }
  }
}
