/*
 * Steers a kinematic body toward whatever bounds.DistanceVector() points at, but only while bounds
 * reports InBounds. Each physics step the velocity is accelerated, clamped, passed to
 * MoveFixedUpdate and then damped. ApplyForce, Stop and Accelerate let other code change that
 * velocity.
 */
using UnityEngine;
public class AIK_FollowPlayer : AI_Kinematic, IForceable2D
{
    public CheckBounds bounds;
    public float minVelocity = 0;
    public float maxVelocity;
    public float acceleration;
    [ReadOnly, SerializeField()]
    Vector2 velocity;
    public float dampeningVelocity;
    public bool onlyDampIfTargetIsAlive = true;
    void FixedUpdate()
    {
        if (CanFollow())
        {
            velocity += bounds.DistanceVector().normalized * acceleration * Time.deltaTime;
            ClampVelocity();
        }

        MoveFixedUpdate(velocity);

        if (WillDump())
            DampVelocity();
    }

    /// <summary>
    /// True when damping is unconditional, or when bounds and its Target are both assigned.
    /// </summary>
    private bool WillDump()
    {
        return (!onlyDampIfTargetIsAlive || (onlyDampIfTargetIsAlive && bounds != null && bounds.Target != null));
    }

    /// <summary>
    /// Takes dampeningVelocity * deltaTime off the speed without flipping direction: speed 3,
    /// damping 10 and a 0.02 s step give 2.8, while any speed at or below 0.2 becomes zero.
    /// </summary>
    void DampVelocity()
    {
        float dampening = dampeningVelocity * Time.deltaTime;
        if (velocity.sqrMagnitude > dampening * dampening)
        {
            velocity -= velocity.normalized * dampening;
        }
        else
            velocity = Vector2.zero;

    }

    /// <summary>
    /// The minimum is applied before the maximum cap, so maxVelocity wins if it is smaller. A zero
    /// velocity stays zero, because its normalized vector is zero.
    /// </summary>
    void ClampVelocity()
    {
        if (velocity.sqrMagnitude < minVelocity * minVelocity)
        {
            velocity = velocity.normalized * minVelocity;
        }
        velocity = Vector2.ClampMagnitude(velocity, maxVelocity);
    }

    public void Stop()
    {
        velocity = Vector2.zero;
    }

    bool CanFollow()
    {
        if (bounds == null)
            return false;
        return bounds.InBounds;
    }

    public void ApplyForce(Vector2 force, ForceMode2D mode = ForceMode2D.Impulse)
    {
        switch (mode)
        {
            case ForceMode2D.Force:
                velocity += force * Time.deltaTime;
                break;
            case ForceMode2D.Impulse:
                velocity += force;
                break;
        }
        ClampVelocity();
    }

    public void Accelerate(float offset)
    {
        maxVelocity += offset;
        velocity = bounds.DistanceVector().normalized * maxVelocity;
    }
}
