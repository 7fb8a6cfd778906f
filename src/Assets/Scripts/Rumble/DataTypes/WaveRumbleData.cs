/*
 * Base asset for wave rumbles that stores one serialized positional data block. Subclasses may
 * override GetPositionalData to return another.
 */
using UnityEngine;

namespace Dandara.Rumble
{
    public abstract class WaveRumbleData : ScriptableObject
    {
        [SerializeField]
        RumbleSource.PositionalData positionData = new RumbleSource.PositionalData();

        public virtual RumbleSource.PositionalData GetPositionalData()
        {
            return positionData;
        }
    }
}
