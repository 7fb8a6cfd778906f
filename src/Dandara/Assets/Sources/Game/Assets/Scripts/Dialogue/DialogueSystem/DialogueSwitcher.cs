/*
 * Option enums for the dialogue system covering how runtime data combines with children, the image
 * side, text speed and line behaviour. The TalkSpeed members are not ordered by speed, so
 * comparing their values does not rank speeds.
 */
using UnityEngine;

namespace DialogueSystem
{
    public enum DialogueGetRuntimeMode
    {
        GrabNothingFromChildren, OverrideWithChildren, AddChildren
    }


    public enum DialogueSide
    {
        RightSide, LeftSide, NoImage
    }

    public enum TalkSpeed
    {
        Normal,
        Instant,
        VerySlow,
        Slow,
        Fast,
        VeryFast,
    }

    public enum DialogueLineMode
    {
        Dialogue,
        HidePanel,
        HideAll,
        HideAndWaitForContinue
    }
}
