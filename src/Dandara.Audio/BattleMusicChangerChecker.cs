/*
 * Each frame, checks whether transformToUse lies within the radius of any registered
 * BattleMusicChanger. It tells MusicManager to switch the secondary music on or off, but only when
 * that state changes.
 */
using Dandara.Audio;
using UnityEngine;
using System;

namespace Dandara.Audio
{
    public class BattleMusicChangerChecker : MonoBehaviour
    {
        public Transform transformToUse;

        bool _onBattle = false;

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor; it defaults the
        /// target to this object's transform.
        /// </summary>
        public void Reset()
        {
            if (transformToUse == null)
            {
                transformToUse = this.transform;
            }
        }

        public void Update()
        {
            if (BattleMusicChanger.battlerList == null || BattleMusicChanger.battlerList.Count <= 0)
            {
                NotOnBattle();
                return;
            }

            foreach (var battler in BattleMusicChanger.battlerList)
            {
                if(battler == null)
                {
                    continue;
                }
                var pos = battler.transform;
                // Compares squared lengths to avoid a square root: a radius of 10 gives 100, so a
                // battler 9 units away (81) triggers battle music.
                float distance = battler.distanceToMakeMusic * battler.distanceToMakeMusic;
                if ((pos.position - this.transformToUse.position).sqrMagnitude < distance)
                {
                    OnBattle();
                    return;
                }
            }

            NotOnBattle();
        }

        void OnBattle()
        {
            if (!_onBattle)
            {
                _onBattle = true;
                MusicManager.instance.SetSecondaryMusicActive(true);
            }
        }

        void NotOnBattle()
        {
            if (_onBattle)
            {
                _onBattle = false;
                MusicManager.instance.SetSecondaryMusicActive(false);
            }
        }
    }
}
