/*
 * Copies another Transform's world rotation onto this object each time it is enabled, if one is
 * assigned.
 */
using UnityEngine;

public class SameRotationOnEnable : MonoBehaviour {
    public Transform sameRotation;
    void OnEnable() {
        if (sameRotation != null) {
            transform.rotation = sameRotation.rotation;
        }
    }
}
