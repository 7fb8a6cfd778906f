/*
 * Spawns the prefab at the launcher's position and rotation, pushes it with an impulse toward aim,
 * then raises OnLaunch.
 */
using UnityEngine;

public class RigidbodyLauncher : MonoBehaviour {
    public Rigidbody2D prefabToLaunch;
    public Transform aim;
    public float impulse = 1f;

    public void Launch() {
        Rigidbody2D body = Instantiate( prefabToLaunch, transform.position, transform.rotation );

        Vector2 dir = aim.position - transform.position;
        // After normalizing, impulse alone sets the strength. If aim sits at the launcher, the
        // direction is zero and no force is added.
        dir.Normalize();

        body.AddForce( dir * impulse, ForceMode2D.Impulse );

        if( OnLaunch != null ) {
            OnLaunch();
        }
    }

    public event DelLaunchEvent OnLaunch;
    public delegate void DelLaunchEvent();
}
