/*
 * Starts or stops a chosen battle track through MusicManager, optionally on enable and disable.
 * Both calls do nothing when no MusicManager exists or the track is MusicID.No_Change.
 */
using Dandara.Audio;
using UnityEngine;

namespace Dandara.Audio
{
    public class BattleMusicToggler : MonoBehaviour
    {

        public MusicID music;
        /// <summary>
        /// Checked in OnEnable and OnDisable to tie the music to this object's active state.
        /// </summary>
        public bool beginOnEnable = false;
        public bool endOnDisable = false;

        public void StartBattleMusic()
        {
            if (MusicManager.instance != null && music != MusicID.No_Change)
            {
                MusicManager.instance.PlayBattleMusicCoordinated(music);
            }
        }

        public void StopBattleMusic()
        {
            if (MusicManager.instance != null && music != MusicID.No_Change)
            {
                MusicManager.instance.StopBattleMusic(music);
            }
        }

        void OnEnable()
        {
            if (beginOnEnable)
            {
                StartBattleMusic();
            }
        }

        void OnDisable()
        {
            if (endOnDisable)
            {
                StopBattleMusic();
            }
        }

    }
}
