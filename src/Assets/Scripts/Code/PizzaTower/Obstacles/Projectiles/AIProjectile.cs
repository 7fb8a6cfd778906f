/*
 * Turns a flying projectile into a stationary AI-driven object once it has been in flight for
 * timeToActivate seconds. OnEnable resets the countdown and switches the AI off, which restores
 * the stored speed. FixedUpdate does nothing until the projectile has been shot, then counts down
 * and activates once. Activation zeroes speed, enables the AI behaviour and whenActivated, and
 * fires whenActivate. Die switches everything off again before base death runs.
 */
using UnityEngine;

public class AIProjectile : Projectile {
    
    [Header("AI")]
    public MonoBehaviour AIToActivate;

    public float timeToActivate;

    public Enabler whenActivated;
    public FastTrigger whenActivate;

    private float _countToActivate;
    /// <summary>
    /// Taken in Awake, before any activation zeroes speed, so deactivation can restore the launch
    /// speed.
    /// </summary>
    private float _oldSpeed;

    protected override void Awake() {
        base.Awake();

        _oldSpeed = speed;
    }

    protected override void OnEnable() {
        base.OnEnable();

        _countToActivate = timeToActivate;
        SetActive(false);
    }

    void SetActive(bool active) {
        AIToActivate.enabled = active;

        whenActivated.SetEnabled(active);

        if (active) {
            speed = 0;
            whenActivate.Trigger();
        } else {
            speed = _oldSpeed;
        }
    }

    bool IsActive() {
        // whenActivated doubles as the activation flag, so the countdown check cannot re-trigger
        // once it is on.
        return whenActivated.Enabled;
    }

    public override void Die() {

        SetActive(false);

        base.Die();
    }

    public override void FixedUpdate() {
        if (!WasShot) return;

        _countToActivate -= Time.fixedDeltaTime;

        if (!IsActive() && _countToActivate <= 0) {
            SetActive(true);
        }

        // Still runs after activation, only with speed set to 0.
        MoveAndDieFixedUpdate();
    }
}
