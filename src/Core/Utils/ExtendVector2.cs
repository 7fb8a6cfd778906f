/*
 * Rotates a 2D vector counterclockwise by an angle given in degrees.
 */
using UnityEngine;

public static class ExtendVector2
{
    public static Vector2 Rotate(this Vector2 vec, float angle)
    {
        float sin = Mathf.Sin(angle * Mathf.Deg2Rad);
        float cos = Mathf.Cos(angle * Mathf.Deg2Rad);

        // Cached so the new y is computed from the unrotated x.
        float tx = vec.x;
        float ty = vec.y;
        vec.x = cos * tx - sin * ty;
        vec.y = sin * tx + cos * ty;

        return vec;
    }
}
