/*
 * Turns a target transform each LateUpdate so that a chosen axis (up, right or forward) points at
 * the player in the XY plane. The direction can be flipped, and an extra Z-axis turn can be added
 * on top. OnEnable looks up the player through the GameManager singleton and disables the
 * component if there is none. LateUpdate does nothing while the game is paused, and it reuses the
 * last direction when the player has not moved. The direction then goes to the virtual
 * SetDirection, which subclasses can override.
 */
using UnityEngine;

public class LookAtPlayer : MonoBehaviour
{
    public enum SetType
    {
        Up,
        Right,
        Forward
    }

    public Transform toRotate;
    public bool invertRotation;
    public SetType whatToSet;
    public float offsetRotationZ;

    public bool instantlyLookOnEnable;

    private Vector3 oldPosition;
    private Vector3 oldDirection;
    private Transform playerTransform;

    void Reset()
    {
        toRotate = transform;
    }

    void Awake()
    {
        if (toRotate == null)
        {
            toRotate = transform;
        }
    }

    protected virtual void OnEnable()
    {
        if (playerTransform == null)
        {
            GetPlayerTransform(ref playerTransform);
            if (playerTransform == null)
            {
                enabled = false;
                return;
            }
        }
        // Zeroing the cached position makes the next LateUpdate compute a new direction, unless
        // the player stands exactly at the origin.
        oldPosition = Vector3.zero;
        if (instantlyLookOnEnable)
        {
            // Calling LateUpdate here aims the transform in the same frame it is enabled.
            LateUpdate();
        }
    }

    void LateUpdate()
    {

        if (PersistentSingleton<GameManager>.instance && PersistentSingleton<GameManager>.instance.IsPaused())
        {
            return;
        }

        Vector3 direction;

        Vector3 playerPosition = playerTransform.position;

        // Only the player's movement is checked, so if just toRotate moves, the earlier direction
        // is kept.
        if (playerPosition == oldPosition)
        {
            direction = oldDirection;
        }
        else
        {
            // Example: player at (3,4,0) and toRotate at (1,1,5) give (2,3,-5), or (-2,-3,5) when
            // inverted. Zeroing z then keeps the rotation in the 2D plane.
            direction = (playerPosition - toRotate.position) * (invertRotation ? -1 : 1);
            direction.z = 0;
            oldDirection = direction;
        }

        SetDirection(direction, offsetRotationZ);

        oldPosition = playerPosition;
    }

    protected virtual void SetDirection(Vector3 direction, float offsetZ)
    {
        switch (whatToSet)
        {
            case SetType.Up:
                toRotate.up = direction.normalized;
                break;
            case SetType.Right:
                toRotate.right = direction.normalized;
                break;
            case SetType.Forward:
                toRotate.forward = direction.normalized;
                
                break;
            default:
                break;
        }
        if(offsetRotationZ != 0)
        {
            // The Z rotation is multiplied on the left, so it turns the already-aimed orientation
            // about the world Z axis.
            toRotate.rotation = Quaternion.Euler(0, 0, offsetRotationZ) * toRotate.rotation;
        }
    }

    /// <summary>
    /// The found transform is written through the ref parameter. The return value is null when the
    /// manager or the player is missing.
    /// </summary>
    private Transform GetPlayerTransform(ref Transform playerTransform)
    {
        if (PersistentSingleton<GameManager>.instance != null && PersistentSingleton<GameManager>.instance.GetPlayer() != null)
        {
            playerTransform = PersistentSingleton<GameManager>.instance.GetPlayer().transform;
            return playerTransform;
        }

        return null;
    }
}
