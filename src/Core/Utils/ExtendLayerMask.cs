/*
 * Tests whether a layer index's bit is set in a LayerMask.
 */
using UnityEngine;

public static class ExtendLayerMask
{
    public static bool Contains(this LayerMask mask, int layer)
    {
        // Layer 3 checks value bit 8 (1 << 3).
        return (mask.value & (1 << layer)) != 0;
    }
}
