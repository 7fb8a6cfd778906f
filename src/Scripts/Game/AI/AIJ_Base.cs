/*
 * Base for jumper-enemy AIs that aim and jump on each pre-update. While the jumper is neither
 * moving nor jump-targeted, a subclass supplies a direction for the grounded or floating angle
 * range, and aiming starts or is updated. Once a jump target exists, the jump is attempted. Aiming
 * stops whenever a state update finds the jumper moving.
 */
using UnityEngine;
public abstract class AIJ_Base : AI_Agent
{
    protected JumperEnemy jumper;
    public float groundedMinAngle;
    public float groundedMaxAngle = 360;
    public float floatingMinAngle;
    public float floatingMaxAngle = 360;
    public bool debug;
    protected override void Awake()
    {
        base.Awake();
        jumper = GetComponent<JumperEnemy>();
        jumper.OnStateUpdated += OnJumperStateUpdated;
        jumper.OnJumperPreUpdate += OnJumperPreUpdate;
    }

    public virtual void StartAI()
    {
        if (!enabled)
            enabled = true;
    }

    public virtual void StopAI()
    {
        if (enabled)
            enabled = false;
    }

    void OnJumperPreUpdate()
    {
        if (!enabled)
            return;

        if (!jumper.IsMoving() && !jumper.IsJumpTargeted())
        {
            Vector2 aimDir = GetNextAimDir();
            if (debug)
                Debug.DrawRay(transform.position, aimDir, Color.red, 3);

            if (!jumper.IsAiming())
                jumper.StartAim(aimDir);
            else
                jumper.UpdateAim(aimDir);
        }
        else if (jumper.IsJumpTargeted()) jumper.JumpAttempt();
    }

    protected abstract Vector2 GetNextAimDir(float minAngle, float maxAngle);
    protected virtual void OnJumperStateUpdated()
    {
        if (jumper.IsMoving())
        {
            jumper.StopAim();
        }
    }

    Vector2 GetNextAimDir()
    {
        if (jumper.IsGrounded())
            return GetNextAimDir(groundedMinAngle, groundedMaxAngle);

        return GetNextAimDir(floatingMinAngle, floatingMaxAngle);
    }

    /// <summary>
    /// Rotates transform.up counterclockwise about z by angle degrees: for an unrotated object, 90
    /// gives (-1, 0), pointing left.
    /// </summary>
    public Vector2 AngleToDir(float angle)
    {
        return Quaternion.Euler(0, 0, angle) * transform.up;
    }
}
