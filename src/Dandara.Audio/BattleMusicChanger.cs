/*
 * Keeps a static list of every enabled instance so BattleMusicChangerChecker can scan them. Awake
 * creates the list on first use, and each instance adds itself on enable and removes its own node
 * on disable.
 */
using Dandara.Audio;
using UnityEngine;
using System.Collections.Generic;

namespace Dandara.Audio
{
    public class BattleMusicChanger : MonoBehaviour
    {

        public float distanceToMakeMusic = 10;

        public static LinkedList<BattleMusicChanger> battlerList = null;

        LinkedListNode<BattleMusicChanger> node;

        void Awake()
        {
            if (battlerList == null)
            {
                battlerList = new LinkedList<BattleMusicChanger>();
            }
        }

        void OnEnable()
        {
            node = battlerList.AddLast(this);
        }

        void OnDisable()
        {
            battlerList.Remove(node);
        }
    }
}
