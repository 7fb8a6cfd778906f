/*
 * Calls Explode on an ExplodablePlatform on, or above, any collider entering this trigger.
 */
using UnityEngine;

public class ExplodePlatformOnTrigger : MonoBehaviour {
    public void OnTriggerEnter2D(Collider2D collision)
    {
        ExplodablePlatform explodable = collision.GetComponentInParent<ExplodablePlatform>();

        if (explodable != null)
            explodable.Explode();
    }
}
