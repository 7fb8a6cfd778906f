/*
 * Gizmo helper that draws two rotated wire rectangles for a camera view of a given height, one at
 * the narrow width proportion and one at the wide one, both centered on the given position. The
 * Transform overload only unpacks the position and rotation.
 */
using UnityEngine;

public class CameraGizmoHelper
{
    public const float MinWidthCameraProportion = 4.0f/3.0f;
    public const float MaxWidthCameraProportion = 16.0f/9.0f;
    public const float ExtendedWidthCameraProportion = 2.1653333f;

    public static void DrawCameraGizmos(Transform toUse, float height, 
        float minWidthCameraProportion = MinWidthCameraProportion, float maxWidthCameraProportion = MaxWidthCameraProportion)
    {
        DrawCameraGizmos(toUse.position, toUse.rotation, height, minWidthCameraProportion, maxWidthCameraProportion);
    }
    
    public static void DrawCameraGizmos(Vector3 toUsePosition, Quaternion toUseRotation, float height,
        float minWidthCameraProportion = MinWidthCameraProportion, float maxWidthCameraProportion = MaxWidthCameraProportion)
    {
        // Width is the proportion times the height; with the defaults and a height of 9, the
        // rectangles are 12 by 9 and 16 by 9.
        Rect cameraRect = new Rect(0, 0, minWidthCameraProportion * height, height);
        cameraRect.center = toUsePosition;
        GizmosUtils.DrawRotatedWireCube(cameraRect.center, cameraRect.size, toUseRotation);
        
        cameraRect = new Rect(0, 0, maxWidthCameraProportion * height, height);
        cameraRect.center = toUsePosition;
        GizmosUtils.DrawRotatedWireCube(cameraRect.center, cameraRect.size, toUseRotation);
    }
}
