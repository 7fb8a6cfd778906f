/*
 * Marks a landing point whose up vector and radius decide, according to checkMode, whether a given
 * position and surface normal match it. CheckMatch sends the test to the angle check, the distance
 * check, both, or a fixed answer. The two Align methods are editor helpers: they raycast along the
 * target's own -up on positioningMask and snap its normal or position to the surface hit. They and
 * Awake clear the local Y rotation.
 */
using UnityEngine;

public class JumpTarget : MonoBehaviour
{
    [Header("Only for editor positioning")]
    public LayerMask positioningMask;

    public CheckMode checkMode = CheckMode.MaxAngle;
    /// <summary>
    /// Inclusive limit in degrees between transform.up and the tested normal; with 89, a normal at
    /// exactly 90 degrees fails.
    /// </summary>
    public float matchMaxAngle = 89;
    public float matchMaxDistance = 1;

    public enum CheckMode
    {
        AlwaysTrue,
        MaxAngle,
        MaxDistance,
        DistanceAndAngle,
        AlwaysFalse
    }

    public void OnDrawGizmos()
    {
        if (checkMode == CheckMode.DistanceAndAngle || checkMode == CheckMode.MaxDistance)
            Gizmos.DrawSphere(transform.position, matchMaxDistance);

        Gizmos.DrawLine(transform.position - 0.2f * transform.up, transform.position + transform.up);

        // The two lines show the accepted cone, matchMaxAngle to each side of up, turned about the
        // z axis.
        Vector3 left = Quaternion.AngleAxis(-matchMaxAngle, Vector3.forward) * transform.up;
        Gizmos.DrawLine(transform.position, transform.position + left);
        Vector3 right = Quaternion.AngleAxis(matchMaxAngle, Vector3.forward) * transform.up;
        Gizmos.DrawLine(transform.position, transform.position + right);
    }

    private void Awake()
    {
        // Keeps only the local X and Z Euler angles.
        Vector3 rotation = transform.localRotation.eulerAngles;
        rotation.y = 0;
        transform.localRotation = Quaternion.Euler(rotation);
    }

    public bool CheckMatch(Vector2 position, Vector2 normal)
    {
        switch (checkMode)
        {
            case CheckMode.AlwaysTrue:
                return true;

            case CheckMode.MaxAngle:
                return CheckMatchAngle(normal);

            case CheckMode.MaxDistance:
                return CheckMatchDistance(position);

            case CheckMode.DistanceAndAngle:
                return CheckMatchAngle(normal) && CheckMatchDistance(position);

            case CheckMode.AlwaysFalse:
                return false;

            default:
                return false;

        }
    }

    public bool CheckMatchAngle(Vector2 normal)
    {
        if (Vector2.Angle(transform.up, normal) <= matchMaxAngle)
            return true;

        return false;
    }

    public bool CheckMatchDistance(Vector2 position)
    {
        if (Vector2.Distance(transform.position, position) <= matchMaxDistance)
            return true;

        return false;
    }

    public void AlignNormalToSurface()
    {
        // The ray has no length limit, so the first collider on positioningMask below the target
        // is used however far away it is.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, -transform.up, float.MaxValue, (int)positioningMask);

        if(hit.collider != null)
        {
            // Assigning up can leave a Y rotation, so it is cleared right after.
            transform.up = hit.normal;
            Vector3 rotation = transform.localRotation.eulerAngles;
            rotation.y = 0;
            transform.localRotation = Quaternion.Euler(rotation);
            Debug.LogWarning("Normal aligned");
        }
        else
        {
            Debug.LogWarning("Could not find a surface underneath Jump Target");
        }
    }

    public void AlignPositionToSurface()
    {
        RaycastHit2D hit = Physics2D.Raycast(transform.position, -transform.up, float.MaxValue, (int)positioningMask);

        if (hit.collider != null)
        {
            transform.position = hit.point;
            Vector3 rotation = transform.localRotation.eulerAngles;
            rotation.y = 0;
            transform.localRotation = Quaternion.Euler(rotation);
            Debug.LogWarning("Position aligned");
        }
        else
        {
            Debug.LogWarning("Could not find a surface underneath Jump Target");
        }
    }
}
