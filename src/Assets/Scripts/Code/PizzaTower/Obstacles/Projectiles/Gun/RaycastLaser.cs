/*
 * Sizes a laser each frame from a 2D raycast along this object's up direction. The end marker is
 * placed at the hit distance, or at maxRange if nothing is hit, and the line and collider are
 * stretched on y by that distance plus laserStartOffset. The collider is switched on and off with
 * this component.
 */
using UnityEngine;

public class RaycastLaser : MonoBehaviour {
    public LayerMask collisionMask;
    public Transform end, line, collider;

    public float maxRange = 500;
    public float laserStartOffset = 0.5f;

    void Start() {

    }

    void OnEnable() {
        collider.gameObject.SetActive(true);
    }
    void OnDisable() {
        collider.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update() {
        RaycastHit2D hit = Physics2D.Raycast(transform.position, transform.up, maxRange, collisionMask);

        float distance = maxRange;

        if (hit.collider != null) {
            // Example: a hit 12 units away with an offset of 0.5 gives a y scale of 12.5.
            distance = (hit.point - (Vector2)transform.position).magnitude;
        }

        end.localPosition = new Vector3(0, distance, 0);
        Transform colliderTransform = collider.transform;

        Vector3 scale = new Vector3(1, distance + laserStartOffset, 1);
        line.localScale = scale;
        // The same scale keeps the damaging collider matched to the drawn line.
        colliderTransform.localScale = scale;
    }
}
