/*
 * Three shake strengths, numbered 0 to 2 from Small to Big.
 */
using UnityEngine;

public enum ScreenShakeIntensity
{
    Small,
    Medium,
    Big,
}
