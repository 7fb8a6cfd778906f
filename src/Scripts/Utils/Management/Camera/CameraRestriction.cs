using System;
using UnityEngine;

/// <summary>
/// Everything about the restriction of the camera.
/// </summary>
[Serializable]
public class CameraRestriction {
    public const float MaxCameraAspect = 1.7777778f;

    /// <summary>
    /// If this restriction is a circle or a rectangle.
    /// </summary>
    public bool usingCircle;
    /// <summary>
    /// If this restriction will be relative or absolute to the current position and orientation of the camera.
    /// </summary>
    public bool useRelativeDistances;
    /// <summary>
    /// The rectangle transformed.
    /// </summary>
    public Rect rectangle;
    /// <summary>
    /// The restriction circle transformed.
    /// </summary>
    public Circle circle;

    public void DrawRestrictionGizmos(Vector3 basePosition, Quaternion baseLocalRotation, float cameraOrthogonalSize, Color color) {
        Gizmos.color = Color.cyan;
        Gizmos.DrawSphere(basePosition, 1f);

        Gizmos.color = color;
        if (!useRelativeDistances)
            baseLocalRotation = Quaternion.identity;

        if (usingCircle) {
            if (!IsValid(circle))
                return;
            Gizmos.DrawWireSphere(GetPosition(circle.center, basePosition, baseLocalRotation), circle.radius);

            color.a = 0.3f;
            Gizmos.color = color;
            Vector2 correctionAboveAndBelow = Vector2.up * cameraOrthogonalSize * 2f;
            Vector2 correctionMaxAspectInner = Vector2.right * cameraOrthogonalSize * 2f * 2.1653333f;
            Vector2 correctionMaxAspectCircle = Vector2.right * cameraOrthogonalSize * 2f * (16f / 9f);
            Vector2 correction4by3Inner = Vector2.right * cameraOrthogonalSize * 2f * (4f / 3f);

            Vector2 sizeVector = new Vector2(circle.radius * 2f, circle.radius * 2f);

            //corrected above and below as if aspect ratio was 1
            sizeVector += correctionAboveAndBelow;

            //corrected for the maximum aspect ratio for the rectangle, but not the circle
            //this represents the actual margins of the game area with the circle restriction
            sizeVector += correctionMaxAspectCircle;

            Rect maxAspectCircle = new Rect {
                size = sizeVector,
                center = circle.center
            };
            GizmosUtils.DrawRotatedWireCube(GetPosition(maxAspectCircle.center, basePosition, baseLocalRotation), maxAspectCircle.size, baseLocalRotation);

            sizeVector = new Vector2(circle.radius * 2f, circle.radius * 2f);
            //corrected above and below as if aspect ratio was 1
            sizeVector += correctionAboveAndBelow;

            //corrected for 4:3 inner area
            sizeVector += correction4by3Inner;

            Rect _4x3InnerRect = new Rect {
                size = sizeVector,
                center = circle.center
            };
            GizmosUtils.DrawRotatedWireCube(GetPosition(_4x3InnerRect.center, basePosition, baseLocalRotation), _4x3InnerRect.size, baseLocalRotation);

            //totally maximum still on 16:9 aspect ratio
            sizeVector = new Vector2(circle.radius * 2f, circle.radius * 2f);
            //corrected above and below as if aspect ratio was 1
            sizeVector += correctionAboveAndBelow;

            //corrected for maximum width ratio inner area to have margins only on top and bottom
            sizeVector += correctionMaxAspectInner;

            Rect maxAspectInner = new Rect {
                size = sizeVector,
                center = rectangle.center
            };
            GizmosUtils.DrawRotatedWireCube(GetPosition(maxAspectInner.center, basePosition, baseLocalRotation), maxAspectInner.size, baseLocalRotation);
        } else {
            if (!IsValid(rectangle))
                return;
            Rect restricRect = rectangle;
            restricRect.size = rectangle.size;
            restricRect.center = rectangle.center;
            GizmosUtils.DrawRotatedWireCube(GetPosition(restricRect.center, basePosition, baseLocalRotation), restricRect.size, baseLocalRotation);

            color.a = 0.15f;
            Gizmos.color = color;
            Vector2 correctionAboveAndBelow = Vector2.up * cameraOrthogonalSize * 2f;
            Vector2 correctionMaxAspectInner = Vector2.right * cameraOrthogonalSize * 2f * 2.1653333f;
            Vector2 correctionMaxAspectRect = Vector2.right * cameraOrthogonalSize * 2f * (16f / 9f);
            Vector2 correction4by3Inner =  Vector2.right * cameraOrthogonalSize * 2f * (4f / 3f);

            Vector2 sizeVector = restricRect.size;

            //corrected above and below as if aspect ratio was 1
            sizeVector += correctionAboveAndBelow;

            //corrected for the maximum aspect ratio for the rectangle, but not the circle
            //this represents the actual margins of the game area with the circle restriction
            sizeVector += correctionMaxAspectRect;

            Rect maxAspectCircle = new Rect(restricRect) {
                size = sizeVector,
                center = rectangle.center
            };
            GizmosUtils.DrawRotatedWireCube(GetPosition(maxAspectCircle.center, basePosition, baseLocalRotation), maxAspectCircle.size, baseLocalRotation);


            sizeVector = restricRect.size;
            //corrected above and below as if aspect ratio was 1
            sizeVector += correctionAboveAndBelow;

            //corrected for 4:3 inner area
            sizeVector += correction4by3Inner;

            Rect _4x3InnerRect = new Rect(restricRect) {
                size = sizeVector,
                center = rectangle.center
            };
            GizmosUtils.DrawRotatedWireCube(GetPosition(_4x3InnerRect.center, basePosition, baseLocalRotation), _4x3InnerRect.size, baseLocalRotation);

            //totally maximum still on 16:9 aspect ratio
            sizeVector = restricRect.size;
            //corrected above and below as if aspect ratio was 1
            sizeVector += correctionAboveAndBelow;

            //corrected for maximum width ratio inner area to have margins only on top and bottom
            sizeVector += correctionMaxAspectInner;

            Rect maxAspectInner = new Rect(restricRect) {
                size = sizeVector,
                center = rectangle.center
            };
            GizmosUtils.DrawRotatedWireCube(GetPosition(maxAspectInner.center, basePosition, baseLocalRotation), maxAspectInner.size, baseLocalRotation);
        }
    }

    public Vector2 GetCenter(Transform relativeFrom) {
        if (usingCircle) {
            return GetPosition(circle.center, relativeFrom.position, relativeFrom.rotation);
        } else {
            return GetPosition(rectangle.center, relativeFrom.position, relativeFrom.rotation);
        }
    }

    private Vector2 GetPosition(Vector2 center, Vector3 basePosition, Quaternion baseLocalRotation) {
        if (useRelativeDistances) {
            return baseLocalRotation * center + basePosition;
        } else {
            return center;
        }
    }

    private bool IsValid(Circle circ) {
        return circ.radius > 0f;
    }

    private bool IsValid(Rect rect) {
        return rect.size.sqrMagnitude > 0f;
    }

    private float GetDifferenceWidthWithMaxAspectRatio(float orthographicSize, float aspectRatio) {
        //orthographicSize needs to be multiplied by 2 to get height/width of the camera
        //but we will correct both borders to the middle (* 0.5f) so everything is balanced.
        return orthographicSize * (aspectRatio - MaxCameraAspect);
    }

    private void CorrectRectangleToMoreThanMaxAspect(ref Rect toCorrect, float orthographicSize, float aspectRatio, Quaternion baseLocalRot) {
        float halfDifference = GetDifferenceWidthWithMaxAspectRatio(orthographicSize, aspectRatio);
        if (halfDifference * 2f >= toCorrect.size.x) {
            toCorrect.xMax = toCorrect.xMin = (toCorrect.xMin + toCorrect.xMax) * 0.5f;
        } else {
            toCorrect.xMax -= halfDifference;
            toCorrect.xMin += halfDifference;
        }
    }

    public Vector2 CorrectToRestriction(Vector2 cameraPosition, Vector3 basePosition, Quaternion baseLocalRot, float aspectRatio, float orthographicSize) {
        Vector2 toReturn = Vector2.zero;
        if (usingCircle) {
            if (!IsValid(circle))
                return toReturn;
            Vector2 restrictionCenterPosition = GetPosition(circle.center, basePosition, baseLocalRot);
            Vector2 toRestrictionCenter = restrictionCenterPosition - cameraPosition;
            float restrictCircleRadius = circle.radius;
            float distance = toRestrictionCenter.magnitude - restrictCircleRadius;

            if (distance > 0) {
                toReturn += toRestrictionCenter.normalized * distance;
            }
        } else {
            if (!IsValid(rectangle))
                return toReturn;

            Rect transformedRect = new Rect(rectangle);
            if(aspectRatio > MaxCameraAspect) {
                Rect corrected = new Rect(rectangle);
                CorrectRectangleToMoreThanMaxAspect(ref corrected, orthographicSize, aspectRatio, baseLocalRot);
                transformedRect.size = baseLocalRot * corrected.size;
                transformedRect.center = GetPosition(corrected.center, basePosition, baseLocalRot);
            } else {
                transformedRect.size = baseLocalRot * rectangle.size;
                transformedRect.center = GetPosition(rectangle.center, basePosition, baseLocalRot);
            }
            Vector2 transformedRectMax = new Vector2(Mathf.Max(transformedRect.xMax, transformedRect.xMin), Mathf.Max(transformedRect.yMax, transformedRect.yMin));
            Vector2 transformedRectMin = new Vector2(Mathf.Min(transformedRect.xMax, transformedRect.xMin), Mathf.Min(transformedRect.yMax, transformedRect.yMin));

            Vector2 distanceFromMax = cameraPosition - transformedRectMax;
            Vector2 distanceFromMin = cameraPosition - transformedRectMin;
            if (distanceFromMax.x > 0) {
                toReturn.x -= distanceFromMax.x;
            } else if (distanceFromMin.x < 0) { 
                toReturn.x -= distanceFromMin.x;
            }

            if (distanceFromMax.y > 0) {
                toReturn.y -= distanceFromMax.y;
            } else if (distanceFromMin.y < 0) { 
                toReturn.y -= distanceFromMin.y;
            }
        }

        return toReturn;
    }

    public CameraRestriction Copy() {
        return new CameraRestriction {
            usingCircle = usingCircle,
            useRelativeDistances = useRelativeDistances,
            rectangle = rectangle,
            circle = circle
        };
    }
}

[Serializable]
public struct Circle {
    public Vector2 center;
    public float radius;
    public float squaredRadius {
        get { return radius * radius; }
        set { radius = Mathf.Sqrt(value); }
    }

    public bool Contains(Vector2 point) {
        return (point - center).sqrMagnitude < radius * radius;
    }
}
