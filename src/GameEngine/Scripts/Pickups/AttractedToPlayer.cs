/*
 * Pulls the body toward the player's health target every physics step. The force falls linearly
 * from maxForce at minDistance or closer to minForce at maxDistance or beyond; for example, 8.25
 * units away gives t = 0.5 and force 1.125. The target is looked up once in Awake, and only when a
 * GameManager exists.
 */
using UnityEngine;

[RequireComponent( typeof( Rigidbody2D ) )]
public class AttractedToPlayer : MonoBehaviour {
    public float extraForceInsideMinDistance = 0;
    public bool neverDecreaseForce = false;
    /// <summary>
    /// The highest force reached so far, used only when neverDecreaseForce is set.
    /// </summary>
    float lastForce = 0;

    public float minDistance = 4;
    public float maxDistance = 12.5f;

    public float minForce = 0.25f;
    public float maxForce = 2f;

    public void OnDrawGizmosSelected() {
        Gizmos.color = new Color( 1f, 1, 0, 0.5f );

        Gizmos.DrawWireSphere( transform.position, minDistance );
        Gizmos.DrawWireSphere( transform.position, maxDistance );
    }

    Rigidbody2D body;

    public IHealthContainer target;

    void Awake() {
        body = GetComponent<Rigidbody2D>();
        if( !GameManager.instance ) {
            return;
        }
        PlayerController player = GameManager.instance.GetPlayer();
        if( player != null ) {
            target = player.Health;
        }
    }

    void FixedUpdate() {
        // Equals(null) catches a destroyed Unity object behind the interface reference, which ==
        // null on an interface wouldn't detect.
        if( target != null && !target.Equals( null ) ) {
            Vector2 dis = target.GetTargetPosition() - (Vector2)transform.position;

            float mag = dis.magnitude;
            float force = Mathf.Lerp( maxForce, minForce, Mathf.Clamp01( Mathf.InverseLerp( minDistance, maxDistance, mag ) ) );

            // Acts as a ratchet: force can rise but never falls back below the peak.
            if( neverDecreaseForce ) {
                if( force > lastForce ) {
                    lastForce = force;
                } else {
                    force = lastForce;
                }
            }
            // Added after the ratchet, so the extra force is never stored in lastForce.
            if( mag < minDistance ) {
                force += extraForceInsideMinDistance;
            }
            body.AddForce( dis.normalized * force, ForceMode2D.Force );
        }
    }
}
