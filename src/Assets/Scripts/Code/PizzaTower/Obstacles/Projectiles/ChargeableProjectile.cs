/*
 * A projectile that must be charged before it can fly; its graphic grows while it charges and it
 * is destroyed if fired too early.
 */
using UnityEngine;


public class ChargeableProjectile : Projectile {

    public SpriteRenderer graphic;

    public float secondsToCharge;
    public float chargedScale;

    private float _chargeAmount = 0;

    private void ChargeFeedback() {
        // Mathf.Lerp clamps its factor to 0..1, so with chargedScale 3 and secondsToCharge 2, a
        // charge of 1 gives scale 2, and any overshoot stays at 3.
        graphic.transform.localScale = Vector3.one * Mathf.Lerp(1, chargedScale, _chargeAmount / secondsToCharge);
    }

    public void Charge(float amount) {
        // One addition can push the amount past secondsToCharge; it is only snapped back on a
        // later call.
        if (_chargeAmount < secondsToCharge) {
            _chargeAmount += amount;
        } else {
            _chargeAmount = secondsToCharge;
        }

        ChargeFeedback();
    }

    public bool IsCharged() {
        return _chargeAmount >= secondsToCharge;
    }

    public override void Shoot(Gun gun, float directionOffset = 0, float addSpeed = 0) {
        if (IsCharged()) {
            base.Shoot(gun, directionOffset, addSpeed);
        } else {
            // An uncharged shot removes the object instead of launching it.
            Destroy(gameObject);
        }
    }
}
