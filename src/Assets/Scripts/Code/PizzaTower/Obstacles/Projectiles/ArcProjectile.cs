/*
 * Flies the projectile along a ballistic arc: it launches along the gun's aim, accelerates toward
 * the character's down direction each physics step, and turns to face its velocity. Gravity
 * direction is fixed when it is shot, and speed is capped at maxSpeed.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class ArcProjectile : Shootable {

    private Rigidbody2D body;

    public float initialSpeed = 5;
    public float gravitySpeed = 1;
    public float maxSpeed = float.PositiveInfinity;

    private Vector2 gravity;
    private Vector2 speed;

    private void Awake() {
        body = GetComponent<Rigidbody2D>();
    }

    public override void Shoot(Gun gun, float directionOffset = 0, float addSpeed = 0) {
        body.position = gun.shootFrom.position;
        gravity = -gun.CharacterOriginTransform.up * gravitySpeed;
        speed = gun.AimDirection * initialSpeed;

        // Offsets are passed as zero, so the caller's directionOffset and addSpeed have no effect
        // here.
        base.Shoot(gun, 0, 0);
    }

    private void FixedUpdate() {
        speed += gravity * Time.fixedDeltaTime;
        transform.up = speed;

        // Caps the magnitude and keeps the direction: with maxSpeed 10, (8,8) of length about 11.3
        // becomes about (7.07,7.07).
        if (speed.sqrMagnitude > maxSpeed * maxSpeed)
            speed = speed.normalized * maxSpeed;

        body.MovePosition(body.position + speed * Time.fixedDeltaTime);
    }
}
