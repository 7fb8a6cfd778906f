/*
 * Plays the effect at any collider entering this trigger whose layer is in whatToPlayWith.
 */
using UnityEngine;

public class VFXSystemOnTrigger : VFXSystem {

    public LayerMask whatToPlayWith;

    public void OnTriggerEnter2D(Collider2D collision) {
        if (whatToPlayWith.Contains(collision.gameObject.layer)) {
            Play(collision.transform);
        }
    }

}
