/*
 * Switches the camera to this object's cameraParameters while a player is inside its 2D colliders,
 * and hands them back on exit. Awake turns every Collider2D into a trigger. On enter, when there
 * are several colliders, the matched one becomes the parameters' trigger, so distance blending
 * measures against it. The same object passed to ChangeCamera is kept for UnchangeCamera.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class CameraChangerTrigger : CameraChanger {
    private CameraParameters paramToGive;
    private Collider2D[] myColliders;

    

    protected override void OnDrawGizmosSelected() {
        base.OnDrawGizmosSelected();
        // Colliders are fetched again here because the editor can draw gizmos before Awake has
        // run.
        myColliders = GetComponents<Collider2D>();
        if (cameraParameters.followeeToChangerRatio > 0f &&
                cameraParameters.innerColliderRadius > 0f) {
            foreach (Collider2D col in myColliders) {
                // A ratio of exactly 1 makes GetDistanceLerp give full weight anywhere inside, so
                // the whole collider is filled instead of drawing an inner ring.
                if (cameraParameters.innerColliderRadius == 1f) {
                    Gizmos.color = new Color(0.2f, 0.8f, 0.2f, 0.25f);
                    BoxCollider2D box = col as BoxCollider2D;
                    if(box != null) {
                        GizmosUtils.DrawRotatedWireCube(cameraParameters.GetColliderCenter(box), box.size, cameraParameters.positionAndOrientation.rotation);
                    } else {
                        Gizmos.DrawSphere(cameraParameters.GetColliderCenter(col), cameraParameters.GetColliderRadius(col) * cameraParameters.innerColliderRadius);
                    }
                } else {
                    Gizmos.color = new Color(0f, 1f, 0f, 0.5f);
                    Gizmos.DrawWireSphere(cameraParameters.GetColliderCenter(col), cameraParameters.GetColliderRadius(col) * cameraParameters.innerColliderRadius);
                    Gizmos.color = new Color(0.2f, 0.8f, 0.2f, 0.25f);
                    Gizmos.DrawSphere(cameraParameters.GetColliderCenter(col), cameraParameters.GetColliderRadius(col) * cameraParameters.innerColliderRadius);
                }
            }
        }
    }

    protected override void Awake() {
        base.Awake();
        myColliders = GetComponents<Collider2D>();
        foreach(Collider2D col in myColliders) {
            col.isTrigger = true;
        }

        cameraParameters.SetTrigger(myColliders[0]);
    }

    private void OnTriggerEnter2D(Collider2D collision) { OnEnter(collision); }
    private void OnTriggerExit2D(Collider2D collision) { OnExit(collision); }
    public void OnEnter(Collider2D collision) {
        // Anything without a PlayerController on itself or a parent is ignored.
        if (collision.GetComponentInParent<PlayerController>() == null)
            return;
        if (myColliders.Length > 1) {
            cameraParameters.SetTrigger(SearchForCollider(collision));
        }
        paramToGive = cameraParameters;
        ChangeCamera(paramToGive);
    }

    public void OnExit(Collider2D collision) {
        if (collision.GetComponentInParent<PlayerController>() == null)
            return;
        UnchangeCamera(paramToGive);
    }

    /// <summary>
    /// The first collider whose bounds overlap wins; otherwise the nearest bounds center, compared
    /// squared (centers 3 and 5 away give 9 and 25, so the first is chosen).
    /// </summary>
    private Collider2D SearchForCollider(Collider2D collision) {
        Collider2D toReturn = null;
        float minDistance = Mathf.Infinity;
        foreach(Collider2D col in myColliders) {
            if (col.bounds.Intersects(collision.bounds)) {
                return col;
            }
            float distance = (collision.bounds.center - col.bounds.center).sqrMagnitude;
            if (distance < minDistance) {
                minDistance = distance;
                toReturn = col;
            }
        }
        return toReturn;
    }
}
