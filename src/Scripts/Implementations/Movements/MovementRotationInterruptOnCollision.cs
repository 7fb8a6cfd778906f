/*
 * Reverses a playing move when a 2D trigger or collision starts: a killed forward move returns to
 * the original, a killed return moves forward again; hits while idle do nothing.
 */
using UnityEngine;
using DG.Tweening;

public class MovementRotationInterruptOnCollision : MovementRotation {

    public void OnTriggerEnter2D(Collider2D collision) {
        if (movement != null && movement.IsPlaying())
        {
            movement.Kill(false);
            if (HasDoneMovement())
                ReturnToOriginalPosition();
            else
                DoTheMovement();
        }
            
    }
    public void OnCollisionEnter2D(Collision2D collision) {
        OnTriggerEnter2D(collision.collider);//just retransmit
    }
}
