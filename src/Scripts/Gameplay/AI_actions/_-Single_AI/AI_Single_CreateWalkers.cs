/*
 * Spawns up to two Walker instances at marker transforms on either side of this object as a timed
 * AI move. Activate starts the animator feedback. When both delays are zero it spawns at once;
 * otherwise Update waits beforeDelay, spawns, waits afterDelay and then deactivates. Each spawned
 * walker moves away from this object along its right axis, unless invertWalkerDirection flips it.
 */
using UnityEngine;

public class AI_Single_CreateWalkers : AI_SingleMove
{
    public Walker prefab;
    public float beforeDelay;
    public float afterDelay;
    private float count;
    private bool created;

    public Transform leftWalkerPosition;
    public Transform rightWalkerPosition;
    public bool useLossyScale;
    public bool invertWalkerDirection;

    [Header("Feedback")]
    public Animator animator;
    public string startBool = "Start";
    public string attackTrigger = "Attack";
    private int startBoolID;
    private int attackTriggerID;
    public SoundEffect[] sfxOnAttack;


    protected override void Awake()
    {
        startBoolID = Animator.StringToHash(startBool);
        attackTriggerID = Animator.StringToHash(attackTrigger);

        base.Awake();
    }
    public override void Activate(MonoBehaviour origin, Transform target)
    {
        StartFeedback();
        created = false;
        count = beforeDelay;

        if (beforeDelay <= 0f && afterDelay <= 0f)
        {
            InstantiateWalkers();
            Deactivate();
        }
        else
        {
            base.Activate(origin, target);
        }
    }
    /// <summary>
    /// count first holds beforeDelay and, after spawning, afterDelay. With beforeDelay 0.5 and
    /// afterDelay 0, spawning happens on the frame count drops to or below zero, and Deactivate
    /// runs on the next frame because count is then 0.
    /// </summary>
    void Update()
    {
        if (count > 0)
        {
            count -= Time.deltaTime;
            if (count > 0) return;
        }

        if (!created)
        {
            created = true;
            count = afterDelay;
            InstantiateWalkers();
        }
        else
        {
            Deactivate();
        }
    }

    public void InstantiateWalkers()
    {
        AttackFeedback();
        if (leftWalkerPosition)
            Instantiate(prefab, leftWalkerPosition, GetCorrectMovement(leftWalkerPosition));

        if (rightWalkerPosition)
            Instantiate(prefab, rightWalkerPosition, GetCorrectMovement(rightWalkerPosition));
    }
    /// <summary>
    /// Projects the spawn point's offset onto this object's right axis; a positive dot means the
    /// point lies to the right. Example: right (1,0,0) and offset (-2,1,0) give projection (-2,0,0)
    /// and a dot of -2, so LEFT. The dot is taken as Vector2, so only x and y count.
    /// </summary>
    public Walker.Movement GetCorrectMovement(Transform initialPosition)
    {
        var forward = transform.right;
        var relativePosition = initialPosition.position - transform.position;
        var vectorProjectedOnForward = Vector3.Project(relativePosition, forward);

        if (Vector2.Dot(forward, vectorProjectedOnForward) > 0)
            return InvertIfNeeded(Walker.Movement.RIGHT);
        else
            return InvertIfNeeded(Walker.Movement.LEFT);
    }
    public Walker.Movement InvertIfNeeded(Walker.Movement movement)
    {
        if (!invertWalkerDirection)
            return movement;

        if (movement == Walker.Movement.RIGHT)
            return Walker.Movement.LEFT;
        else if (movement == Walker.Movement.LEFT)
            return Walker.Movement.RIGHT;

        return movement;
    }
    public Walker Instantiate(Walker prefab, Transform where, Walker.Movement direction) 
    {
        // This resolves to the two-argument overload below rather than Unity's parenting
        // Instantiate, so the walker is not parented to where.
        Walker instance = Instantiate(prefab, where);
        instance.SetMovement(direction);
        return instance;
    }
    public Walker Instantiate(Walker prefab, Transform where) 
    {
        Walker instance = Walker.Instantiate(prefab);
        Transform instanceTransform = instance.transform;

        instanceTransform.position = where.position;
        instanceTransform.rotation = where.rotation;

        if (useLossyScale)
            instanceTransform.localScale = where.lossyScale;

        return instance;
    }

    private void StartFeedback()
    {
        if (animator != null)
        {
            animator.SetBool(startBoolID, true);
        }
    }


    private void AttackFeedback()
    {
        foreach (var sfx in sfxOnAttack)
        {
            sfx.PlaySound(transform);
        }

        if (animator != null)
        {
            animator.SetTrigger(attackTriggerID);
            animator.SetBool(startBoolID, false);
        }
    }

}
