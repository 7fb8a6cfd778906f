/*
 * Gives the body a random starting spin at start and, when randomizeRotation is set, a random
 * angle from 0 to 360 degrees.
 */
using UnityEngine;

[RequireComponent( typeof( Rigidbody2D ) )]
public class RandomRotatedRigidbody : MonoBehaviour {
    Rigidbody2D body;

    public bool randomizeRotation;
    public float initialRandomTorqueMin, initialRandomTorqueMax;

    void Awake() {
        body = GetComponent<Rigidbody2D>();
    }

    void Start() {
        if( randomizeRotation ) {
            body.rotation = Random.Range( 0, 360f );
        }

        // Torque is always applied; a min and max of 0 add none.
        body.AddTorque( Random.Range( initialRandomTorqueMin, initialRandomTorqueMax ) );
    }
}
