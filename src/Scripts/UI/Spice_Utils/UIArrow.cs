/*
 * Stretches a UI element into an arrow between two points in its parent's space, and sets its tint
 * and thickness.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class UIArrow : MonoBehaviour
{
    Image[] arrowImages;

    public float minWidth = 5;
    public float maxWidth = 10;
    public float fromMinDistance = 5;
    public float toMinDistance = 5;

    void Awake()
    {
        arrowImages = GetComponentsInChildren<Image>();
    }

    public void SetFromTo(Vector3 from, Vector3 to)
    {
        RectTransform rt = transform as RectTransform;
        Vector3 dist = (to - from).normalized;

        // Leaves a gap at both ends. From (0,0) to (0,30) with gaps of 5 and 5, the arrow starts
        // at (0,5) with length 20.
        float newDist = Vector3.Distance(from, to) - fromMinDistance - toMinDistance;

        rt.localPosition = from + dist * fromMinDistance;
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newDist);
        // Points the local up axis along the direction, so the vertical size runs along the arrow.
        rt.up = dist;
    }

    public void SetColor(Color color)
    {
        foreach (Image image in arrowImages)
        {
            image.color = color;
        }
    }

    public void SetWidth(float widthRatio)
    {
        RectTransform rt = transform as RectTransform;
        // A ratio of 0 gives minWidth and 1 gives maxWidth. With the defaults, 0.5 gives 7.5.
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (maxWidth - minWidth) * widthRatio + minWidth);
    }
}
