/*
 * Plays game music through pooled AudioSources: main carries a track with an optional intro, and
 * extra carries an ambient loop. It moves mixer snapshots through the AudioManager singleton and
 * tracks whether the secondary snapshots are active. The ChangeMusic overloads look up a MusicSet
 * by id and restart playback only when the id differs from the current one, or when forced. They
 * then record the current music and set and apply snapshots. Battle music fades sourceBattle in,
 * aligned to the main track's sample position. The snapshot helpers read _currentSet, so they need
 * a successful ChangeMusic first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using DG.Tweening;


namespace Dandara.Audio {

  public class MusicManager : PersistentSingleton<MusicManager> {

    public const string MUSIC_SAVE_ID = "MusicManager.MusicState";


    #region Inner Classes

    [System.Serializable]
    public class MusicSet {
      public MusicID id;
      public AudioClip clip;
      public AudioClip ambientClip;
      public AudioClip intro;
      public AudioClip ambientClipIntro;
      public AudioMixerSnapshot[] normalSnapshots;
      public AudioMixerSnapshot[] secondarySnapshots;
      public bool hasSecondarySnapshots = false;
      public float transitionToMainSnapshotTime = 4.0f;
      public float transitionToSecondarySnapshotTime = 0.1f;


      /// <summary>
      /// ChangeMusicSet passes this as introLengthFixed, so a set without an intro yields 0, and
      /// StartMusic takes the loop-only path.
      /// </summary>
      public float GetIntroTime () {
        // Intro!
        if (intro == null) // Has no intro?
          return 0.0f;

        return intro.length;
      }

      public bool HasPrimaryMusic () {
        return (intro != null || clip != null);
      }

      /// <summary>
      /// ChangeMusicSet uses this to decide whether the extra set plays or is deactivated.
      /// </summary>
      public bool HasAmbientClip () {
        return (ambientClipIntro != null || ambientClip != null);
      }
    }

    [System.Serializable]
    public class BattleMusicSet {
      public MusicID music;
      public AudioClip battleClip;
      public float volume;
      public float fadeInDuration;
      public float fadeOutDuration;
      public AnimationCurve fadeInCurve = AnimationCurve.EaseInOut (0, 0, 1, 1);
    }

    /// <summary>
    /// A ring of four AudioSources on one GameObject. The sources from current up to, but not
    /// including, next (wrapping at 4) hold clips that are playing or scheduled, and current ==
    /// next means none is in use. Starting an intro from 0/0 leaves current 0 and next 2: source 0
    /// holds the intro and source 1 the loop.
    /// </summary>
    public class SourceSet {

      public AudioSource[] sources;
      public int current;
      public int length;
      int next;
      GameObject gameObject;

      public AudioSource Current {
        get {
          // Yields null when current lies outside 0..length-1.
          if (current >= 0 && current < length)
            return sources[current];
          else
            return null;
        }
      }

      public int Next {
        get { return next; }
      }

      public SourceSet (AudioSource source) {
        this.gameObject = source.gameObject;
        // Three clones are added to the same GameObject, so length is 4 and both indices start at
        // 0 (empty range).
        sources = new AudioSource[4] { source, Clone (source), Clone (source), Clone (source) };
        length = sources.Length;
        current = 0;
        next = 0;
      }

      /// <summary>
      /// Clone audio source parameters.
      /// </summary>
      /// <param name="source">Audio source.</param>
      /// <returns>The clone</returns>
      public static AudioSource Clone (AudioSource source) {
        AudioSource clone = source.gameObject.AddComponent<AudioSource>();

        // Clone parameters:
        clone.outputAudioMixerGroup = source.outputAudioMixerGroup;
        clone.ignoreListenerPause = source.ignoreListenerPause;

        return clone;
      }

      /// <summary>
      /// Gets next tracks.
      /// </summary>
      /// <returns>The next after.</returns>
      /// <param name="from">From.</param>
      /// <param name="add">Skip n tracks.</param>
      private int GetNextAfter (int from, int add) {
        // Wraps around the ring. With length 4, from 3 plus 2 gives 1.
        return (from + add) % length;
      }

      /// <summary>
      /// Stops all sources
      /// </summary>
      public void StopAll () {
        // Stops every source, including those outside the in-use range, and empties the range.
        foreach (AudioSource s in sources) {
          s.Stop ();
          s.clip = null;
        }

        current = 0;
        next    = 0;
      }

      #region Play Music

      /// <summary>
      /// Play the specified clip.
      /// </summary>
      /// <param name="loop">Music track.</param>
      /// <param name="transition">Fading transitions.</param>
      public void Play (AudioClip intro, AudioClip loop, MusicTransitionParameters transition, float introLengthFixed, bool dontChangeIfItsPlaying = false) {

        // Activated first, since AudioSources on an inactive GameObject cannot play.
        if (!IsActive()) {
          SetActive (true);
        }

        // Don't play if loop is on playlist already
        if (dontChangeIfItsPlaying && IsPlayingAlready (loop)) {
          return;
        }

        // Sources are in use, so the old music must be faded or cut. Normal waits for the fade-out
        // tween to finish before starting. CrossFade starts the new clip at once on the sources
        // after the old range, so both overlap while the old one fades.
        if (current != next) {
          // There's a track playing. Apply fading or cut.
          if (transition.volumeFadeOutTime > 0f) {
            if (transition.fadingType == MusicTransitionParameters.FadeType.Normal) {
              // Fade

              FadeOutMusic (transition).OnComplete (() => {
                StartMusic (intro, loop, transition, introLengthFixed);
              });
            }
            else if (transition.fadingType == MusicTransitionParameters.FadeType.CrossFade) {
              // Crossfade

              // Fade out music currently playing
              FadeOutMusic (transition);

              StartMusic (intro, loop, transition, introLengthFixed);
            }
          }
          else {
            // Clean out current & next sources

            StopMusic();
            // StopMusic resets both indices to 0, so the new music starts on source 0.
            StartMusic (intro, loop, transition, introLengthFixed);
          }
        }
        else {
          // No playing sources. Just play it!
          StartMusic (intro, loop, transition, introLengthFixed);
        }
      }


      /// <summary>
      /// Start playing music with a simple fade in, no cross fading.
      /// </summary>
      /// <param name="loop">Music track.</param>
      /// <param name="transition">Transition.</param>
      Tween StartMusic (AudioClip intro, AudioClip loop, MusicTransitionParameters transition, float introLengthFixed) {

        // Start playing the music

        if (introLengthFixed > 0f) {
          return StartMusicWithIntro (intro, loop, transition, introLengthFixed);
        } else {
          return StartMusicOnlyLoop (loop, transition);
        }
      }

      /// <summary>
      /// The intro goes on source next without looping, fading in if volumeFadeTime is positive.
      /// The loop goes on the following source at full volume, scheduled on the DSP clock for now
      /// plus the intro length, so it starts as the intro ends. With next 1, the intro is on 1, the
      /// loop on 2, and current and next become 1 and 3.
      /// </summary>
      Tween StartMusicWithIntro (AudioClip intro, AudioClip loop, MusicTransitionParameters transition, float introLengthFixed) {

        Tween t = null;

        int source = next;
        sources[source].clip = intro;
        sources[source].loop = false;
        // Fade in intro track
        if (transition.volumeFadeTime > 0f) {
          // Fade!
          sources[source].volume = 0;
          t = sources[source].DOFade (1f, transition.volumeFadeTime).SetEase (transition.volumeEaseFunc);
          t.Play();
        }
        else {
          sources[source].volume = 1f;
        }

        sources[source].Play();

        source = (next + 1) % length;

        // Queue loop track
        sources[source].clip = loop;
        sources[source].loop = true;
        sources[source].volume = 1.0f;
        sources[source].PlayScheduled (AudioSettings.dspTime + introLengthFixed);

        current = next;
        next = GetNextAfter (current, 2);

        return t;
      }

      /// <summary>
      /// First looks for a source in the range already holding this loop. If found, it restores
      /// full volume, resumes it if stopped and makes it current, with no fade and a null tween.
      /// Sources between the old current and that index leave the range without being stopped here.
      /// </summary>
      Tween StartMusicOnlyLoop (AudioClip loop, MusicTransitionParameters transition) {
        Tween t = null;

        // Start playing the music
        int sourceIndex = current;
        while (sourceIndex != next) {
          if (sources[sourceIndex].clip == loop) {
            sources[sourceIndex].volume = 1f;
            if (!sources[sourceIndex].isPlaying)
              sources[sourceIndex].Play();
            current = sourceIndex;
            return t;
          }

          sourceIndex = (sourceIndex + 1) % length;
        }

        // The track is not playing, get the next track
        sources[sourceIndex].clip = loop;
        sources[sourceIndex].loop = true;

        if (transition.volumeFadeTime > 0f) {
          // Fade!
          sources[sourceIndex].volume = 0;
          t = sources[sourceIndex].DOFade (1f, transition.volumeFadeTime).SetEase (transition.volumeEaseFunc);
          t.Play();
        }
        else {
          sources[sourceIndex].volume = 1f;
        }

        sources[sourceIndex].Play ();

        // Move current to next track
        current = next;
        // Cue next track (AFTER THIS, OR THE NEXT TRACK WILL BE PLAYED/OVERWRITTEN AFTER THIS!)
        next = GetNextAfter (current, 1);

        return t;
      }

      public bool IsPlayingAlready (AudioClip loop) {
        if (loop == null) return false;

        int sourceIndex = current;
        while (sourceIndex != next) {
          // Clips are compared by reference.
          if (sources[sourceIndex].clip == loop) {
            return true;
          }
          sourceIndex = (sourceIndex + 1) % length;
        }

        return false;
      }

      /// <summary>
      /// Stop all sources. Volume will not be affected.
      /// </summary>
      public void StopMusic () {
        // Stop playing

        int sourceIndex = current;
        // Only sources in the range are stopped and cleared; volumes are left as they are.
        while (sourceIndex != next) {
          sources[sourceIndex].Stop();
          sources[sourceIndex].clip = null;
          sourceIndex = (sourceIndex + 1) % length;
        }

        current = next = 0;
      }

      /// <summary>
      /// Fade all out.
      /// </summary>
      /// <param name="transition">Fading transitions.</param>
      public Tween FadeOutMusic (MusicTransitionParameters transition) {
        Tween t = null;

        // Each in-range source gets its own sequence, which fades it to 0 and then stops it and
        // clears its clip. Only the last sequence is returned, but all share one duration. current
        // and next are not moved, so a start that follows lands after the old range.
        if (transition.volumeFadeOutTime > 0f) {

          // Fade out & stop
          int sourceIndex = current;
          while (sourceIndex != next) {
            // A per-iteration copy for the completion lambda. sourceIndex is declared outside the
            // loop and keeps advancing, so capturing it would hit the wrong source.
            var toTween = sources[sourceIndex];
            var seq = DOTween.Sequence ();

            seq.Insert (0f, sources[sourceIndex].DOFade (0f, transition.volumeFadeOutTime).SetEase (transition.volumeEaseFunc).OnComplete (
              () => {
                toTween.Stop ();
                toTween.clip = null;
              }));

            t = seq;
            sourceIndex = (sourceIndex + 1) % length;
          }
        }
        else {
          // Stop cold
          int sourceIndex = current;
          // With no positive fade-out time, sources are silenced and stopped at once, and the
          // method returns null.
          while (sourceIndex != next) {
            sources[sourceIndex].volume = 0;
            sources[sourceIndex].Stop();
            sources[sourceIndex].clip = null;
            sourceIndex = (sourceIndex + 1) % length;
          }
        }

        return t;
      }

      public Sequence FadeInMusic (MusicTransitionParameters transition) {
        Sequence seq = DOTween.Sequence ();
        int sourceIndex = current;
        while (sourceIndex != next) {
          sources[sourceIndex].volume = 0;
          // All sources in the range start from 0 and fade up together at time 0 of one sequence.
          seq.Insert (0f, sources[sourceIndex].DOFade (1f, transition.volumeFadeTime).SetEase (transition.volumeEaseFunc));
          sourceIndex = (sourceIndex + 1) % length;
        }

        return seq;
      }
      #endregion


      /// <summary>
      /// Sets source state
      /// </summary>
      /// <param name="value">If set to <c>true</c> value.</param>
      public void SetActive (bool value) {
        // Toggles the GameObject of the source given to the constructor, which holds all four
        // sources of the set.
        gameObject.SetActive (value);
      }

      public bool IsActive () {
        // Uses activeSelf, so an inactive parent does not make this false.
        return gameObject.activeSelf;
      }
    }

    [System.Serializable]
    public struct MusicState {
      public MusicID music;
    }
    #endregion


    #region Public Fields
    [Header ("Sources")]
    public AudioSource sourceMain;
    protected SourceSet main;
    public AudioSource sourceExtra;
    protected SourceSet extra;
    public AudioSource sourceBattle;
    protected SourceSet battle;
    [ReadOnly]
    public int currentMain, nextMain;
    [ReadOnly]
    public int currentSecond, nextSecond;

    [Header ("The music")]
    public MusicSet[] musicOfTheGame;

    public BattleMusicSet[] battleMusicOfTheGame;

    /// <summary>
    /// Used by the overloads without a transition argument, and by MusicChanger when it has no
    /// custom transition.
    /// </summary>
    public MusicTransitionParameters defaultTransition;

	  #endregion

    #region Private Fields
    private bool _secondarySnapshotActive = false;
    private bool _secondarySnapshotHasReceivedEndingSignal = false;
    private bool _secondarySnapshotMinimumTimePassed = false;
    private bool _playingBattleMusic = false;
    private AudioMixerSnapshot _snapshotBeforeBattle;
    private MusicSet _currentSet;
    #endregion

    MusicState _state;

    private MusicID CurrentMusic {
      get {
        return _currentMusic;
      }
      set {
        _currentMusic = value;
      }
    }
    [SerializeField][ReadOnly]
    private MusicID _currentMusic = MusicID.Nothing;

    public MusicID GetCurrentMusic () {
      return CurrentMusic;
    }
    #region Unity Callbacks

    protected override void Awake () {
      base.Awake();

      if (sourceMain == null || sourceExtra == null) {
        Debug.LogWarning ("Audiosources not setted on " + this.name + "!");
        Destroy (this.gameObject);
      }

      sourceMain.ignoreListenerPause  = true;
      sourceExtra.ignoreListenerPause = true;
      sourceBattle.ignoreListenerPause = true;

      // Each set adds three clones to its source's GameObject and stays inactive until Play
      // activates it.
      main = new SourceSet (sourceMain);
      main.SetActive (false);

      extra = new SourceSet (sourceExtra);
      extra.SetActive (false);

      battle = new SourceSet (sourceBattle);
      battle.SetActive (false);

      ChangeMusic (MusicID.Nothing);

    }

    public void OnDestroy () {
      CancelInvoke ();
    }


    #endregion

    #region Music Changing Interface

    public void ChangeMusic (MusicID music, MusicTransitionParameters transition, AudioMixerSnapshot overrideSnapshot) {
      // Nothing, or an id missing from musicOfTheGame, returns before any state changes.
      if (music == MusicID.Nothing) {
        return;
      }

      MusicSet newSet = FindMusic (music);
      if (newSet == null) {
        return;
      }

      // Asking again for the current id keeps playback and only applies the snapshot. A null
      // overrideSnapshot is skipped by ChangeSnapshot. transition must not be null, since its
      // snapshotChangeTime is read.
      if (music != CurrentMusic) {
        ChangeMusicSet (newSet, transition);
      }

      CurrentMusic = music;
      _currentSet = newSet;

      ChangeSnapshot (overrideSnapshot, transition.snapshotChangeTime);
    }

    public void ChangeMusic (MusicID music, MusicTransitionParameters transition, bool force = false) {
      if (music == MusicID.Nothing) {
        return;
      }

      MusicSet newSet = FindMusic (music);
      if (newSet == null) {
        return;
      }

      // force restarts playback even for the same id. main.Play is still called with
      // dontChangeIfItsPlaying set, though, so a loop already in main's range keeps playing.
      if (force || music != CurrentMusic) {
        ChangeMusicSet (newSet, transition);
      }

      CurrentMusic = music;
      _currentSet = newSet;

      // Applies the set's normal snapshots but leaves _secondarySnapshotActive as it was.
      ChangeSnapshots (newSet.normalSnapshots, transition.snapshotChangeTime);
    }

    public void ChangeMusic (MusicID music, AudioMixerSnapshot snapshot) {
      if (music == MusicID.Nothing) {
        return;
      }

      MusicSet newSet = FindMusic (music);
      if (newSet == null) {
        return;
      }

      if (music != CurrentMusic) {
        // Uses defaultTransition for both the volume fades and the snapshot time.
        ChangeMusicSet (newSet, defaultTransition);
      }

      CurrentMusic = music;
      _currentSet = newSet;

      ChangeSnapshot (snapshot, defaultTransition.snapshotChangeTime);
    }

    public void ChangeMusic (MusicID music) {
      ChangeMusic (music, defaultTransition);
    }

    #endregion

    public void ChangeMusicSet (MusicSet newSet, MusicTransitionParameters transition) {
      // Main gets the intro and loop, with the intro length scheduling the loop. Extra gets only
      // the ambient loop, with no intro, or is deactivated. Both skip the restart when their loop
      // is already in range.
      float introTime = newSet.GetIntroTime();

      // Change music to main source
      main.Play (newSet.intro, newSet.clip, transition, introTime, true);

      // Change ambient clip to extra source
      if (newSet.HasAmbientClip()) {
        extra.Play (null, newSet.ambientClip, transition, 0, true);
      }
      else {
        extra.SetActive (false);
      }
    }

    #region Snapshot management

    public void ChangeSnapshot (AudioMixerSnapshot snapshot, float time) {
      // A null snapshot is ignored.
      if (snapshot != null) {
        PersistentSingleton<AudioManager>.instance.TransitionToSnapshot (snapshot, time);
      }
    }

    public void ChangeSnapshots (IEnumerable<AudioMixerSnapshot> snapshots, float time) {
      // Every snapshot in the list transitions over the same time, in list order.
      foreach (var snapshot in snapshots) {
        PersistentSingleton<AudioManager>.instance.TransitionToSnapshot (snapshot, time);
      }
    }

    public bool GetSecondaryMusicActive () {
      return _secondarySnapshotActive;
    }

    public void SetSecondaryMusicActive (bool active) {

      // Found by CurrentMusic. If no music has been set, the call returns without touching the
      // flag.
      MusicSet currentSet = FindMusic (CurrentMusic);

      if (currentSet == null) {
        return;
      }

      // Change snapshot
      if (active)
        ChangeSnapshots (currentSet.secondarySnapshots, currentSet.transitionToSecondarySnapshotTime);
      else
        ChangeSnapshots (currentSet.normalSnapshots, currentSet.transitionToMainSnapshotTime);

      _secondarySnapshotActive = active;
    }
    #endregion


    #region Battle music management

    public void PlayBattleMusicCoordinated (MusicID id) {
      // The first matching entry is used; with no match, nothing happens.
      var set = battleMusicOfTheGame.FirstOrDefault (x => x.music == id);

      if (set != null)
        PlayBattleMusicCoordinated (set.battleClip, set.volume, set.fadeInDuration, set.fadeInCurve);
    }

    public void PlayBattleMusicCoordinated (AudioClip clip, float volume, float timeIn, AnimationCurve fadeInCurve) {
      // Kills any running fade on the battle source, including a pending stop whose completion
      // would deactivate its GameObject.
      sourceBattle.DOKill ();
      sourceBattle.clip = clip;
      sourceBattle.volume = 0f;

      // Copies the main track's sample position, so the battle layer lines up with it. Without a
      // current main source, the position is left as set.
      if (main.Current != null)
        sourceBattle.timeSamples = main.Current.timeSamples;

      sourceBattle.gameObject.SetActive (true);

      sourceBattle.DOFade (volume, timeIn).SetEase (fadeInCurve);
    }

    public void StopBattleMusic (MusicID id) {
      var set = battleMusicOfTheGame.FirstOrDefault (x => x.music == id);

      // An id with no battle entry stops without a fade.
      if (set != null)
        StopBattleMusic (set.fadeOutDuration);
      else
        StopBattleMusic (0f);
    }

    public void StopBattleMusic (float timeOut) {

      // Fades linearly to 0, then stops, clears and deactivates the battle source. A later
      // PlayBattleMusicCoordinated cancels this through DOKill.
      sourceBattle.DOFade (0, timeOut)
      .SetEase (Ease.Linear)
      .OnComplete (() => {
        sourceBattle.Stop();
        sourceBattle.clip = null;
        sourceBattle.gameObject.SetActive (false);
      });
    }

    #endregion

    /// <summary>
    /// Called when [secondary snapshot minimum time passed].
    /// </summary>
    void OnSecondarySnapshotMinimumTimePassed () {
      // Switches back to the normal snapshots only if the ending signal flag was already set.
      _secondarySnapshotMinimumTimePassed = true;

      if (_secondarySnapshotHasReceivedEndingSignal) {
        SetSecondaryMusicActive (false);
      }
    }

    /// <summary>
    /// Change to the snapshots of the current music.
    /// </summary>
    public void ChangeToCurrentSnapshots () {
      // Secondary snapshots are used only when the flag is on and the current set has them;
      // otherwise the normal ones are used.
      if (_secondarySnapshotActive) {
        if (_currentSet.hasSecondarySnapshots)
          ChangeToSecondarySnapshots();
        else
          ChangeToNormalSnapshots();
      }
      else {
        ChangeToNormalSnapshots();
      }
    }

    public void ChangeToCurrentSnapshots (float time) {
      // Same choice as above, but the given time replaces the set's own transition times.
      if (_secondarySnapshotActive) {
        if (_currentSet.hasSecondarySnapshots)
          ChangeToSecondarySnapshots(time);
        else
          ChangeToNormalSnapshots(time);
      }
      else {
        ChangeToNormalSnapshots(time);
      }
    }

    public void ChangeToNormalSnapshots () {
      ChangeSnapshots (_currentSet.normalSnapshots, _currentSet.transitionToMainSnapshotTime);
    }

    public void ChangeToNormalSnapshots (float time) {
      ChangeSnapshots (_currentSet.normalSnapshots, time);
    }


    public void ChangeToSecondarySnapshots () {
      ChangeSnapshots (_currentSet.secondarySnapshots, _currentSet.transitionToSecondarySnapshotTime);
    }
    
    public void ChangeToSecondarySnapshots (float time) {
      ChangeSnapshots (_currentSet.secondarySnapshots, time);
    }

    [ContextMenu ("Toggle Secondary Music")]
    public void ToggleSecondaryMusic () {
      // With no current set, SetSecondaryMusicActive returns early, so the flag does not flip.
      SetSecondaryMusicActive (!_secondarySnapshotActive);
    }

    MusicSet FindMusic (MusicID music) {
      // Returns the first entry with that id, or null. With duplicate ids, the earlier array entry
      // wins.
      return musicOfTheGame.FirstOrDefault (x => x.id == music);
    }

    public MusicID debugChange;
    [Button]
    public void ChangeToDebug () {
      // Plays the inspector-chosen id with the default transition.
      ChangeMusic (debugChange);
    }


  }

  [System.Serializable]
  public class MusicTransitionParameters {
    public enum FadeType { Normal, CrossFade }

    public float snapshotChangeTime;

    public FadeType fadingType;
    public float	volumeFadeOutTime;
    public float volumeFadeTime;
    public Ease volumeEaseFunc = Ease.InOutSine;
  }
}
