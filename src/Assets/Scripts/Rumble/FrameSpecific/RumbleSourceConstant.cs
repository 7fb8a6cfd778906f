/*
 * RumbleSource subtype with no members of its own, which gives RumbleSourceConstantChanger a
 * distinct type to require.
 */
using UnityEngine;

namespace Dandara.Rumble
{
    public class RumbleSourceConstant : RumbleSource
    {
    }
}
