/*
 * Fires one projectile from a Gun as a timed AI move. OnEnable halts an optional walker after
 * choosing its facing, resets the timers, and aims the gun at the target's HealthContainer point
 * or, if it has none, at its position. Update waits beforeDelay, shoots once, then waits
 * afterDelay and deactivates. OnDisable clears the animator start bool.
 */
using UnityEngine;

public class AI_Single_ShootOnce : AI_SingleMove
{
    [Header("Gameplay values")]
    public float beforeDelay;
    public float afterDelay;
    public Projectile projectilePrefab;
    public Gun gun;
    private HealthContainer targetContainer;

    [Header("For direction")]
    public Walker walkerControl;
    public Direction directWalkerMode;
    private Walker.Movement oldDirection;
    private float beforeCount;
    private float afterCount;
    private bool didAttack;

    public enum Direction
    {
        Keep_same, Towards_target
    }

    [Header("Feedback")]
    public Animator animator;
    public string startBool = "Start";
    public string attackTrigger = "Attack";
    private int startBoolID;
    private int attackTriggerID;
    public SoundEffect sfxOnAttack;

    protected override void Awake()
    {
        startBoolID = Animator.StringToHash(startBool);
        attackTriggerID = Animator.StringToHash(attackTrigger);

        base.Awake();
    }
    public void OnEnable()
    {
        didAttack = false;

        if (animator != null)
        {
            animator.SetBool(startBoolID, true);
        }

        if (walkerControl != null)
        {
            oldDirection = walkerControl.movingState;
            // The chosen direction is set before STOP, so the walker ends up halted after taking
            // that direction.
            var newDirection = ChooseDirection();
            walkerControl.SetMovement(newDirection);
            walkerControl.SetMovement(Walker.Movement.STOP);
        }

        beforeCount = beforeDelay;
        afterCount = afterDelay;

        HealthContainer health = target.GetComponent<HealthContainer>();
        if (health != null)
        {
            gun.SetAim(health.GetTargetPosition());
        }
        else
        {
            gun.SetAim(target.position);
        }


    }
    public void OnDisable()
    {
        if (animator != null)
        {
            animator.SetBool(startBoolID, false);
        }
    }
    Walker.Movement ChooseDirection()
    {
        switch (directWalkerMode)
        {
            case Direction.Keep_same:
                return oldDirection;
            case Direction.Towards_target:
                var directionFromMyTarget = target.position - transform.position;

                // A target more than 90 degrees from this object's right axis counts as on the
                // left; exactly 90 counts as right. Example: right (1,0,0) and offset (-3,1,0)
                // give an angle above 90, so LEFT.
                if (Vector3.Angle(transform.right, directionFromMyTarget) > 90f)
                    return Walker.Movement.LEFT;
                else
                    return Walker.Movement.RIGHT;
        }

        return oldDirection;
    }
    public void Update()
    {
        if (beforeCount > 0)
        {
            beforeCount -= Time.deltaTime;
        }
        else
        {
            // Shoot returns without setting didAttack while target is null, so it is retried each
            // frame until the after delay runs out and Deactivate ends the move without a shot.
            if (!didAttack)
                Shoot();

            // The check is >= 0, so even with afterDelay 0 the count must go negative first, and
            // Deactivate comes one frame after the shot.
            if (afterCount >= 0)
                afterCount -= Time.deltaTime;
            else
                Deactivate();
        }
    }
    public void Shoot()
    {
        if (target == null)
            return;

        didAttack = true;

        gun.Shoot(projectilePrefab);

        if (sfxOnAttack != null)
            sfxOnAttack.PlaySound(transform);
        if (animator != null)
        {
            animator.SetTrigger(attackTriggerID);
            animator.SetBool(startBoolID, false);
        }
    }
}
