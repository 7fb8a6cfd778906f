/*
 * Each physics step runs the subclass behaviour first and the shared brake after it, so a Brake
 * started inside BehaviourFixedUpdate already scales velocity in that same step. The player is
 * found through GetFollowee, either from the CheckBounds when detection is assigned or by a tag
 * lookup cached in followee. GetDistance, IsDetecting and the rotation helpers all go through it.
 * Rotation is set on the Rigidbody2D, and an angle of zero toward the player means the body's up
 * axis points at it.
 */
using UnityEngine;

/// <summary>
/// Base of the floating enemies that follow the player with a Rigidbody2D: detection, turning its up toward the
/// player and braking. The children say what to do each physics step in BehaviourFixedUpdate.
/// </summary>
public abstract class AIA_FollowPlayer : AI_Agent
{
    //
    // Variáveis Editor
    //

    #region Editor Variables
    [Header("Detection")]
    public string followeeTag = "Player";
    [Tooltip("If set, the player is detected while inside these bounds; if not, while closer than detectionDistance")]
    public CheckBounds detection;
    public float detectionDistance = 10;

    [Header("Rotation")]
    public bool doesItRotate = true;
    public bool needToRotateBeforeMoving;
    /// <summary>
    /// Degrees per second. RotateTowardsFollowee turns at most rotationSpeed * fixedDeltaTime per
    /// step, so 180 at a 0.02 s step gives 3.6 degrees.
    /// </summary>
    public float rotationSpeed = 180;
    /// <summary>
    /// Largest angle gap in degrees, either way, at which IsRotatedTowardsPlayer counts the body as
    /// facing the player.
    /// </summary>
    public float rotatedTolerance = 10;
    #endregion


    //
    // Variáveis
    //

    #region Variables
    protected Rigidbody2D body;
    /// <summary>
    /// Cached result of the tag lookup, only filled and read when detection is not assigned.
    /// </summary>
    protected Transform followee;

    /// <summary>
    /// _brakeTime is the whole brake length, _brakeCount the time left and _brakeVelocity the
    /// velocity when braking began.
    /// </summary>
    private float _brakeTime;
    private float _brakeCount;
    private Vector2 _brakeVelocity;

    /// <summary>
    /// True from a Brake with positive time until the countdown ends or CompletelyStop runs.
    /// </summary>
    public bool Braking { get; private set; }
    #endregion


    //
    // Métodos Unity
    //

    #region Unity Methods
    protected override void Awake()
    {
        base.Awake();
        // Searches this object and then its parents, so the brain may sit on a child of the moving
        // body.
        body = GetComponentInParent<Rigidbody2D>();
        if (body == null) Debug.LogError("AIA_FollowPlayer in " + name + " needs a RigidBody2D in it or its parents!");
    }

    protected virtual void FixedUpdate()
    {
        BehaviourFixedUpdate();
        BrakeFixedUpdate();
    }
    #endregion


    //
    // Métodos
    //

    #region Methods
    protected abstract void BehaviourFixedUpdate();

    public Transform GetFollowee()
    {
        // When detection is assigned its Target is returned even if it is null, and the tag search
        // is skipped.
        if (detection != null)
            return detection.Target;

        if (followee == null)
        {
            // Runs only while nothing is cached. A destroyed followee compares equal to null in
            // Unity, so it is searched for again.
            GameObject found = GameObject.FindWithTag(followeeTag);
            if (found != null)
                followee = found.transform;
        }
        return followee;
    }

    public bool IsDetecting()
    {
        if (detection != null)
            return detection.InBounds && detection.Target != null;

        Transform target = GetFollowee();
        // Squared lengths avoid a square root: with detectionDistance 10, a player 6 right and 8
        // up gives 100 <= 100, so it is detected.
        return target != null && GetDistance().sqrMagnitude <= detectionDistance * detectionDistance;
    }

    /// <summary>The vector from this enemy to the player.</summary>
    public Vector3 GetDistance()
    {
        Transform target = GetFollowee();
        // Zero when there is no target.
        if (target == null)
            return Vector3.zero;
        return target.position - transform.position;
    }

    protected float GetAngleTowards(Vector3 distance)
    {
        // Atan2 gives the angle from the +x axis, and subtracting 90 makes the body's up point
        // along the vector. A player straight above, (0,1), gives 90 - 90 = 0.
        return Mathf.Atan2(distance.y, distance.x) * Mathf.Rad2Deg - 90f;
    }

    public void RotateTowardsFollowee(Vector3 distance)
    {
        if (!doesItRotate)
            return;

        // Clears spin so physics adds no rotation of its own on top of the scripted turn.
        body.angularVelocity = 0;
        // MoveTowardsAngle takes the shorter way round and never overshoots the target angle.
        body.MoveRotation(Mathf.MoveTowardsAngle(body.rotation, GetAngleTowards(distance), rotationSpeed * Time.fixedDeltaTime));
    }

    public void DirectlyRotateToPlayer()
    {
        // Snaps at once without the rotationSpeed limit and regardless of doesItRotate. Both the
        // body and the transform are set, so the new angle shows before the next physics step.
        float angle = GetAngleTowards(GetDistance());
        body.angularVelocity = 0;
        body.rotation = angle;
        body.transform.rotation = Quaternion.Euler(0, 0, angle);
    }

    public bool IsRotatedTowardsPlayer()
    {
        return IsRotatedTowardsPlayer(GetDistance());
    }

    public bool IsRotatedTowardsPlayer(Vector3 distance)
    {
        // DeltaAngle wraps to -180..180, so 350 and 5 differ by 15, not 345.
        return !doesItRotate || Mathf.Abs(Mathf.DeltaAngle(body.rotation, GetAngleTowards(distance))) <= rotatedTolerance;
    }

    public void CompletelyStop()
    {
        Braking = false;
        body.velocity = Vector2.zero;
        body.angularVelocity = 0;
    }

    /// <summary>Slows the body down to a stop in the given time.</summary>
    public void Brake(float time)
    {
        // A zero or negative time stops at once, so the later division never sees it.
        if (time <= 0)
        {
            CompletelyStop();
            return;
        }
        Braking = true;
        _brakeTime = time;
        _brakeCount = time;
        _brakeVelocity = body.velocity;
    }

    private void BrakeFixedUpdate()
    {
        if (!Braking)
            return;

        _brakeCount -= Time.fixedDeltaTime;
        if (_brakeCount <= 0)
            CompletelyStop();
        else
            body.velocity = _brakeVelocity * (_brakeCount / _brakeTime);
    }
    #endregion
}
