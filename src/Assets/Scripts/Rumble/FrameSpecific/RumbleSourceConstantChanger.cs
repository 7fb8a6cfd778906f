/*
 * Requires a RumbleSourceConstant on the same object and caches it in Awake, so the lookup always
 * finds one.
 */
using UnityEngine;

namespace Dandara.Rumble
{
    [RequireComponent(typeof(RumbleSourceConstant))]
    public class RumbleSourceConstantChanger : MonoBehaviour
    {
        RumbleSourceConstant source;
        void Awake()
        {
            source = GetComponent<RumbleSourceConstant>();
        }
    }
}
