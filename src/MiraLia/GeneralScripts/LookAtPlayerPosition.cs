/*
 * Moves toRotate's local position onto a circle of the given radius, in the player's direction,
 * instead of only turning it. The movement is smoothed with SmoothDamp, a random shake is added
 * each frame, and rotation can be applied as well. OnEnable randomizes the shake strength and
 * smooth time, then starts smoothing from the current local position.
 */
using UnityEngine;

public class LookAtPlayerPosition : LookAtPlayer
{
    public float smoothTime = 0.1f;
    public float maxSpeed = 4;

    [Header("Position")]
    private Vector3 currentVelocity;
    public float smoothTimeRandomAmplitude;

    public float shakeStrength = 0.01f;
    public float shakeStrengthRandomAmplitude = 0.005f;

    public float radius;
    public float zPositionOffset;
    public bool localRotation;
    public bool rotateAsWell;

    private Vector3 positionWithoutShake;

    protected override void OnEnable()
    {
        base.OnEnable();
        shakeStrength += Random.Range(-shakeStrengthRandomAmplitude, shakeStrengthRandomAmplitude);
        smoothTime += Random.Range(-smoothTimeRandomAmplitude, smoothTimeRandomAmplitude);
        positionWithoutShake = toRotate.localPosition;
    }

    protected override void SetDirection(Vector3 direction, float offsetZ)
    {
        Vector3 toLook = direction.normalized;
        if (offsetZ != 0)
        {
            toLook = Quaternion.Euler(0, 0, offsetZ) * toLook;
        }

        if (!localRotation)
        {
            // Converts the world direction into this object's local space so it can serve as a
            // local position.
            toLook = Quaternion.Inverse(transform.rotation) * toLook;
        }

        // Example: radius 0.5, direction straight up and zPositionOffset -1 give the target (0,
        // 0.5, -1).
        Vector3 toPosition = toLook * radius + Vector3.forward * zPositionOffset;

        // The unshaken position is kept apart so that the shake never feeds into the next frame's
        // damping.
        positionWithoutShake = Vector3.SmoothDamp(positionWithoutShake, toPosition, ref currentVelocity, smoothTime, maxSpeed, Time.deltaTime);

        Vector3 shake = Vector3.zero;

        if (shakeStrength != 0)
        {
            // Normalizing places each shake exactly shakeStrength away from the smoothed position,
            // in a random XY direction.
            shake = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized * shakeStrength;
        }

        toRotate.localPosition = positionWithoutShake + shake;

        if (rotateAsWell)
        {
            // The base rotation uses the raw direction and applies offsetZ by itself.
            base.SetDirection(direction, offsetZ);
        }
    }
}
