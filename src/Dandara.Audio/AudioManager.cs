/*
 * Persistent audio controller that remembers, for each AudioMixer, which snapshot was last chosen.
 * Awake seeds that map from initialNormalSnapshots. TransitionToSnapshot updates the map as it
 * transitions, and GetCurrentSnapshot reads it back through any snapshot of the same mixer. Pause
 * and normal transitions are passed on to a SnapshotChanger and to MusicManager.
 */
using Dandara.Audio;
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

namespace Dandara.Audio
{
    public class AudioManager : PersistentSingleton<AudioManager>
    {
        public AudioMixerSnapshot[] initialNormalSnapshots;
        public AudioMixerSnapshot[] musicDownSnapshot;

        public SnapshotChanger pauseSnapshotChanger;

        private Dictionary<AudioMixer, AudioMixerSnapshot> _mixersCurrentSnapshot = new Dictionary<AudioMixer, AudioMixerSnapshot>(3);

        protected override void Awake()
        {
            base.Awake();

            foreach (var snap in initialNormalSnapshots)
            {
                _mixersCurrentSnapshot[snap.audioMixer] = snap;
            }
        }

        public void TransitionToNormal()
        {
            MusicManager.instance.ChangeToCurrentSnapshots();
        }

        /// <summary>
        /// A call with no argument binds to the parameterless overload, since C# prefers a
        /// candidate that needs no default arguments.
        /// </summary>
        public void TransitionToNormal(float time = 1f)
        {
            MusicManager.instance.ChangeToCurrentSnapshots(time);
        }

        public void TransitionToPause()
        {
            pauseSnapshotChanger.TurnOn();
        }

        public void TransitionToUnpause()
        {
            pauseSnapshotChanger.TurnOff();
        }

        public void TransitionToSnapshot(AudioMixerSnapshot snapshot, float time)
        {
            if (snapshot == null)
            {
                return;
            }
            _mixersCurrentSnapshot[snapshot.audioMixer] = snapshot;
            snapshot.TransitionTo(time);
        }

        public AudioMixerSnapshot GetCurrentSnapshot(AudioMixerSnapshot snapshotOrigin)
        {
            // Throws KeyNotFoundException for a mixer that was neither seeded in Awake nor passed
            // to TransitionToSnapshot.
            return _mixersCurrentSnapshot[snapshotOrigin.audioMixer];
        }

        /// <summary>
        /// Appends to list without clearing it first.
        /// </summary>
        public void GetAllCurrentSnapshots(ref List<AudioMixerSnapshot> list, IEnumerable<AudioMixerSnapshot> snapshotOrigins)
        {
            foreach (var snap in snapshotOrigins)
            {
                list.Add(GetCurrentSnapshot(snap));
            }
        }

        /// <summary>
        /// These transitions are not recorded in the map, so GetCurrentSnapshot still returns the
        /// earlier snapshot.
        /// </summary>
        public void TurnMusicDown(float time)
        {
            foreach (var snap in musicDownSnapshot)
            {
                snap.TransitionTo(time);
            }
        }
    }
}
