/*
 * Plays the base effect at a random point in a rectangle or circle and turns that point according
 * to rotationStyle. Play moves a child transform made in Awake to the point, rotates it and passes
 * it to the base Play. The region is offset from this object's position when relativeToTransform
 * is set, and from the world origin otherwise. OnDrawGizmosSelected draws the same region in the
 * editor.
 */
using UnityEngine;

public class VFXSystemRegion : VFXSystem {

    public bool useCircle;
    public Rect regionRect;
    public Circle regionCircle;

    public bool relativeToTransform = true;

    public enum RotationStyle {
        Same, Random, AwayFromCenter, TowardsCenter
    }

    public RotationStyle rotationStyle = RotationStyle.AwayFromCenter;

    /// <summary>
    /// Reused for every play, so each play overwrites the previous spawn position and rotation.
    /// </summary>
    private Transform whereToCreate;

    private void Awake() {
        if (whereToCreate == null) {
            GameObject none = new GameObject("VFX System Position");
            none.transform.SetParent(transform);
            whereToCreate = none.transform;
        }
    }

    public void OnDrawGizmosSelected() {
        Vector3 center = GetCenter();

        Gizmos.color = new Color(0.2f, 1f, 0.2f, 0.75f);

        if (useCircle) {
            if (regionCircle.radius > 0f)
                Gizmos.DrawSphere(center + (Vector3)regionCircle.center, regionCircle.radius);
        } else if (regionRect.size.sqrMagnitude > 0f) {
            Gizmos.DrawCube(center + (Vector3)regionRect.center, regionRect.size);
        }
    }

    [Button]
    public override void Play() {
        Vector3 center = GetCenter();
        if (useCircle) {
            center += (Vector3)regionCircle.center;
            float randomRad = UnityEngine.Random.Range(0f, Mathf.PI * 2);
            // The angle is uniform over the full turn and the distance is uniform in [0, radius],
            // so points cluster towards the middle. For example, radius 2 puts half of them within
            // 1 unit.
            Vector3 randomCircle = new Vector3(Mathf.Cos(randomRad), Mathf.Sin(randomRad)) * UnityEngine.Random.Range(0f, regionCircle.radius);
            center += randomCircle;
        } else {
            // Rect bounds act as offsets from the center. A rect at (-1,-1) sized 2 by 2 picks x
            // and y in [-1, 1] around it.
            center.x += UnityEngine.Random.Range(regionRect.xMin, regionRect.xMax);
            center.y += UnityEngine.Random.Range(regionRect.yMin, regionRect.yMax);
        }
        whereToCreate.position = center;
        ChangeRotation(whereToCreate);
        base.Play(whereToCreate);
    }

    private Vector3 GetCenter() {
        Vector3 center = relativeToTransform ? transform.position : Vector3.zero;
        return center;
    }

    private Vector3 GetCompleteCenter() {
        return GetCenter() + (Vector3)((useCircle) ? regionCircle.center : regionRect.center);
    }

    private void ChangeRotation(Transform alreadyChangedPosition) {
        switch (rotationStyle) {
            case RotationStyle.Same:
                break;
            case RotationStyle.Random:
                alreadyChangedPosition.rotation = Quaternion.Euler(0f,0f, UnityEngine.Random.Range(0f,360f));
                break;
            case RotationStyle.AwayFromCenter:
                // Forward stays on Z and the up vector is the offset, so the transform's Y axis
                // points along the offset in the 2D plane.
                alreadyChangedPosition.rotation = Quaternion.LookRotation(Vector3.forward,(alreadyChangedPosition.position - GetCompleteCenter()));
                break;
            case RotationStyle.TowardsCenter:
                alreadyChangedPosition.rotation = Quaternion.LookRotation(Vector3.forward, (GetCompleteCenter() - alreadyChangedPosition.position));
                break;
            default:
                break;
        }
    }
}
