/*
 * Gives the body one impulse in a random direction at start; calling ApplyRandomImpulse again adds
 * another push.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class AIA_FloatRandom : AI_Agent {

    private Rigidbody2D body;
    public float impulseStrength;

    void Start () {
        body = GetComponent<Rigidbody2D>();
        ApplyRandomImpulse();
    }

    public void ApplyRandomImpulse()
    {
        var angle = Random.Range(0f, 360f);
        // Rotating Vector2.up by 0 to 360 degrees gives a unit vector in any direction, which
        // impulseStrength then scales.
        var impulse = Quaternion.Euler(0, 0, angle) * Vector2.up;
        impulse = impulse * impulseStrength;
        body.AddForce(impulse, ForceMode2D.Impulse);
    }
}
