/*
 * Walks an enemy back and forth. It moves for switchDirTime seconds, stops for timeStopped
 * seconds, then reverses. Optionally it also reverses at once when a state update finds it
 * grounded but not moving. Start sets the first direction, and Update runs the move, wait and
 * switch sequence from two timers.
 */
using UnityEngine;

public class AIW_BackNForth : AI_Walker
{
    public Walker.Movement firstMovement = Walker.Movement.RIGHT;
    public bool switchDirOnStateChange = true;
    public float switchDirTime = 1;
    public float timeStopped;
    private Walker.Movement _lastMovementSet;
    private float _switchTimer;
    private float _waitTimer;
    public void OnDrawGizmosSelected()
    {
        Walker walker = GetComponent<Walker>();
        // Marks where the first leg ends: groundSpeed times switchDirTime ahead, or behind when
        // firstMovement is LEFT.
        float d = walker.groundSpeed * switchDirTime;
        if (firstMovement == Walker.Movement.LEFT)
            d *= -1;
        Gizmos.color = Color.magenta;
        Gizmos.DrawSphere(this.transform.position + transform.right * d, 0.5f);
    }

    protected virtual void Start()
    {
        _switchTimer = switchDirTime;
        _waitTimer = this.timeStopped;
        _lastMovementSet = this.firstMovement;
        this.walker.SetMovement(_lastMovementSet);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (!switchDirOnStateChange)
            return;
        walker.OnStateUpdated += Walker_OnStateUpdated;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (!switchDirOnStateChange)
            return;
        walker.OnStateUpdated -= Walker_OnStateUpdated;
    }

    void Walker_OnStateUpdated()
    {
        if (this.walker.IsGrounded() && !this.walker.IsMoving())
        {
            SwitchDir(true);
        }
    }
    protected virtual void Update()
    {
        if (_switchTimer > 0)
            _switchTimer -= Time.deltaTime;
        else if (_waitTimer > 0)
        {
            if (this.walker.movingState != Walker.Movement.STOP)
                this.walker.SetMovement(Walker.Movement.STOP);
            // With a negative timeStopped, SwitchDir sets the wait to 1 and it never counts down,
            // so after the first switch the walker stays stopped.
            if (this.timeStopped >= 0)
                _waitTimer -= Time.deltaTime;
        }
        else if (switchDirTime > 0)
        {
            SwitchDir(false);
        }
        else
        {
            this.walker.SetMovement(_lastMovementSet);
        }
    }

    void SwitchDir(bool restartTimer = true)
    {
        if (restartTimer)
            _switchTimer = switchDirTime;
        else
            _switchTimer += switchDirTime;

        switch (_lastMovementSet)
        {
            case Walker.Movement.LEFT:
                _lastMovementSet = Walker.Movement.RIGHT;
                break;
            case Walker.Movement.RIGHT:
                _lastMovementSet = Walker.Movement.LEFT;
                break;
            // From STOP or any other state, it resumes firstMovement.
            default:
                _lastMovementSet = firstMovement;
                break;
        }
        _waitTimer = this.timeStopped >= 0 ? this.timeStopped : 1;
        this.walker.SetMovement(_lastMovementSet);
    }
}
