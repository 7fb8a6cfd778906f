/*
 * RumbleSource subtype that adds no members, giving it a separate component type.
 */
using UnityEngine;

namespace Dandara.Rumble
{
    public class RumbleSourceConstantAnimateable : RumbleSource
    {
    }
}
