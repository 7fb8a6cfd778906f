/*
 * Performs a lunge along the walker's line as a timed AI move. OnEnable saves the walker's speed
 * and movement state, swaps in lungeVelocity, picks the lunge direction and halts. Update waits
 * lungeDelay, starts the lunge with feedback once the walker has stopped, then stops it and
 * deactivates after lungeDuration. A hit reported by stopIfHit ends the move early, and OnDisable
 * restores the saved speed.
 */
using UnityEngine;

[RequireComponent(typeof(Walker))]
public class AI_Single_WTackleAttack : AI_SingleMove
{
    private Walker control;

    [Header("Gameplay values")]
    public float lungeDelay;
    public float lungeVelocity;
    public float lungeDuration;
    public Direction directionChoose;
    public HealthChanger stopIfHit;

    private Walker.Movement oldMovement;
    private Walker.Movement movement;
    private float delayCount;
    private float lungeCount;
    private bool didAttack;

    public enum Direction
    {
        Keep_same, Towards_target
    }

    [Header("Feedback")]
    public Animator animator;
    public string startBool = "Start";
    public string lungeBool = "Attack";
    private int startBoolID;
    private int lungeBoolID;

    public InstantiatePrefabsHelper vfxsOnAttack;
    public Transform whereToInstantiateVfxOnAttack;

    public SoundEffect sfxOnAttack;
    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor, which gives the
    /// effects a default spawn point on this object.
    /// </summary>
    void Reset()
    {
        if (whereToInstantiateVfxOnAttack == null)
            whereToInstantiateVfxOnAttack = this.transform;
    }
    protected override void Awake()
    {
        control = GetComponent<Walker>();

        startBoolID = Animator.StringToHash(startBool);
        lungeBoolID = Animator.StringToHash(lungeBool);

        base.Awake();
    }
    /// <summary>
    /// Starts at -1 so OnDisable only restores a speed that OnEnable actually saved; a saved speed
    /// of zero is not written back either.
    /// </summary>
    float oldVelocity = -1;
    public void OnEnable()
    {
        if (stopIfHit != null)
        {
            // Subscribed here and removed in OnDisable, so repeated enables do not stack handlers.
            stopIfHit.OnHit += this.Stop;
        }

        if (animator != null)
        {
            animator.SetBool(startBoolID, true);
        }

        oldVelocity = control.groundSpeed;
        oldMovement = control.movingState;

        control.groundSpeed = this.lungeVelocity;

        movement = ChooseDirection();

        control.SetMovement(movement);
        control.SetMovement(Walker.Movement.STOP);

        didAttack = false;



        delayCount = lungeDelay;
        lungeCount = lungeDuration;

    }
    public void OnDisable()
    {
        if (stopIfHit != null)
        {
            stopIfHit.OnHit -= this.Stop;
        }

        if (animator != null)
        {
            animator.SetBool(startBoolID, false);
        }

        if (oldVelocity > 0f)
            control.groundSpeed = oldVelocity;
    }
    Walker.Movement ChooseDirection()
    {
        switch (directionChoose)
        {
            case Direction.Keep_same:
                return oldMovement;
            case Direction.Towards_target:
                var directionFromMyTarget = target.position - transform.position;

                if (Vector3.Angle(transform.right, directionFromMyTarget) > 90f)
                    return Walker.Movement.LEFT;
                else
                    return Walker.Movement.RIGHT;
        }

        return oldMovement;
    }
    public void Update()
    {
        if (delayCount > 0f)
        {
            delayCount -= Time.deltaTime;
        }
        else
        {
            if (!control.IsMoving() && !didAttack)
            {
                didAttack = true;

                if (animator != null)
                {
                    animator.SetBool(lungeBoolID, true);
                }

                if (vfxsOnAttack != null)
                    vfxsOnAttack.Instantiate(whereToInstantiateVfxOnAttack);

                if (sfxOnAttack != null)
                    sfxOnAttack.PlaySound(whereToInstantiateVfxOnAttack);

                control.SetMovement(movement);
            }

            // lungeCount starts running as soon as the delay ends, even if the lunge waits for the
            // walker to stop. With lungeDelay 0.5 and lungeDuration 0.4, the walker holds still
            // for 0.5 s, lunges, and is stopped about 0.4 s later.
            if (lungeCount > 0f)
            {
                lungeCount -= Time.deltaTime;
            }
            else
            {
                if (animator != null)
                {
                    animator.SetBool(lungeBoolID, false);
                }
                control.SetMovement(Walker.Movement.STOP);
                Deactivate();
            }
        }
    }

    /// <summary>
    /// Matches the OnHit signature; any hit ends the lunge and the move immediately.
    /// </summary>
    void Stop(HealthChanger damager, IHealthContainer damaged)
    {
        control.SetMovement(Walker.Movement.STOP);

        Deactivate();
    }

}
