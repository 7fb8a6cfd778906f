/*
 * Sets kinematic mode and gravity scale on the Rigidbody2D of any collider entering this trigger.
 */
using UnityEngine;

public class ChangeRigidbodyOnTrigger : MonoBehaviour {


    public bool kinematic;
    public float gravityMultiplier;


    public void OnTriggerEnter2D(Collider2D collision)
    {
        // Searches the collider's own object and then its parents.
        Rigidbody2D rigi = collision.GetComponentInParent<Rigidbody2D>();
        rigi.isKinematic = kinematic;
        rigi.gravityScale = gravityMultiplier;
    }
}
