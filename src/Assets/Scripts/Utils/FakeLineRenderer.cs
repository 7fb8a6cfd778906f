/*
 * Stretches and rotates a single transform so it spans two points like a line; optional marker
 * transforms are moved to the two ends.
 */
using UnityEngine;

public class FakeLineRenderer : MonoBehaviour
{
    [Header("This has to have it's pivot in the bottom.")]
    public Transform toMakeALine;
    public Transform beginningOfLine;
    public Transform endOfLine;

    public float percentageLength = 1f;
    public float pixelToUnitRatio = 15.384615384615f;

    public void SetPosition(Vector2 beginning, Vector2 end)
    {
        Vector2 diff = end - beginning;

        // percentageLength shortens from the start: beginning (0,0), end (4,0) and 0.5 give end
        // (2,0), centre (1,0) and length 2.
        if (percentageLength != 1)
        {
            diff *= percentageLength;
            end = beginning + diff;
        }

        if (beginningOfLine != null)
        {
            beginningOfLine.position = beginning;
        }

        if (endOfLine != null)
        {
            endOfLine.position = end;
        }

        float length = diff.magnitude;

        toMakeALine.position = (beginning + end) * 0.5f;
        toMakeALine.localScale = new Vector3(1, length * pixelToUnitRatio, 1);
        // Subtracting 90 degrees aligns the transform's local y axis, the one the scale stretches,
        // with the line.
        toMakeALine.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg - 90);
    }
}
