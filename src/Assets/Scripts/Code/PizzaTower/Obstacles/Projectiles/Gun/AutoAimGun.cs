/*
 * Picks and tracks an enemy for a gun to aim at. SetAim calls TestAutoAim, which sets
 * _autoAimTarget to the visible target in view that lies closest in angle to the aim direction.
 * Each LateUpdate, AutoAimLateUpdate moves a reticule onto that target and hooks its die and
 * disable events. When aiming stops and auto-aim is on without onlyAutoAimWhileHolding,
 * _autoAimDirectOnUpdate is set. From then on each LateUpdate turns the aim toward the target, and
 * FixedUpdateGunStyle fires OnHoldAutoAiming in place of the base behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

public class AutoAimGun : Gun {
    [Header("Auto-aim Stuff")]
    public bool autoAim;
    public bool debugAutoAim;
    public bool onlyAutoAimWhileHolding;

    public bool autoAimNonAlly = true;

    /// <summary>
    /// whatToAutoAimOn and obstaclesToAutoAim are ORed into one raycast mask, so obstacle layers
    /// block the line of sight to a target.
    /// </summary>
    public LayerMask whatToAutoAimOn;
    public LayerMask obstaclesToAutoAim;

    public float autoAimMaxAngle = 45;
    public Animator autoAimReticulePrefab;
    public string autoAimReticuleDestroyTrigger = "Destroy";

    /// <summary>
    /// Holds FixedUpdateHold of each added modifier whose UpdateOnAutoAim is true; AddWeapon and
    /// RemoveWeapon keep it in step.
    /// </summary>
    private event ShotDel OnHoldAutoAiming;
    public event DelLockGunEvent OnLockTarget;

    public delegate void DelLockGunEvent(IHealthContainer target);

    public override IHealthContainer LockTarget {
        get { return _autoAimTarget; }
    }

    private int autoAimReticuleDestroyTriggerHash;

    /// <summary>
    /// Scratch buffer reused by every TestAutoAim call, so candidates are gathered without a new
    /// allocation on each aim update.
    /// </summary>
    private IHealthContainer[] autoAimPossibilites;

    private Animator _autoAimReticule;
    private IHealthContainer _autoAimTarget = null;
    /// <summary>
    /// The target whose OnDie and OnJustBeenDisabled events are subscribed; comparing it with
    /// _autoAimTarget shows when the lock has changed.
    /// </summary>
    private IHealthContainer _autoAimLockedTarget = null;
    private bool _autoAimDirectOnUpdate = false;

    public override void Awake() {
        base.Awake();
        // Awake sizes the candidate buffer to 40 slots.
        autoAimPossibilites = new IHealthContainer[40];
        autoAimReticuleDestroyTriggerHash = Animator.StringToHash(autoAimReticuleDestroyTrigger);
    }
    public override void AddWeapon(IGunModifier ammo) {
        base.AddWeapon(ammo);

        if (ammo.UpdateOnAutoAim) {
            OnHoldAutoAiming += ammo.FixedUpdateHold;
        }
    }
    public override void RemoveWeapon(IGunModifier ammo) {
        base.RemoveWeapon(ammo);

        if (ammo.UpdateOnAutoAim) {
            OnHoldAutoAiming -= ammo.FixedUpdateHold;
        }
    }

    protected override void FixedUpdateGunStyle() {
        // While the gun is steering itself at a locked target, the modifiers' hold callbacks
        // replace the base fixed-update style.
        if (_autoAimDirectOnUpdate) {
            if (OnHoldAutoAiming != null)
                OnHoldAutoAiming(this);
        } else {
            base.FixedUpdateGunStyle();
        }
    }

    public override void SetAim(Vector2 dir, float force) {
        base.SetAim(dir, force);
        // Any fresh manual aim ends self-steering until StopAiming turns it back on.
        _autoAimDirectOnUpdate = false;

        if (IsAutoAimEnabled()) {
            TestAutoAim();
        }
    }
    public override void SetAim(Vector2 worldPosition) {
        base.SetAim(worldPosition);
        _autoAimDirectOnUpdate = false;

        if (IsAutoAimEnabled()) {
            TestAutoAim();
        }
    }

    public override void StopFiring() {
        base.StopFiring();
        CleanAutoAim();
    }

    /// <summary>
    /// Auto-aim with onlyAutoAimWhileHolding drops the target when the player lets go. Without it,
    /// the gun keeps firing on its own toward the target. If no target is held by this point,
    /// firing stops either way.
    /// </summary>
    public override void StopAiming(bool shoot = false) {
        if (IsAutoAimEnabled()) {
            if (onlyAutoAimWhileHolding) {
                CleanAutoAim();
                StopFiring();
            } else {
                _autoAimDirectOnUpdate = true;
            }
        } else {
            StopFiring();
        }

        if (!IsAutoAimAiming())
            StopFiring();

        base.StopAiming(shoot);
    }

    public override RaycastHit2D Raycast(int layerMask, float distance = float.PositiveInfinity) {
        return base.Raycast(layerMask, distance);
    }
    public override RaycastHit2D Raycast(Vector2 positionOffset, float angleOffset, int layerMask, float distance = float.PositiveInfinity) {
        return base.Raycast(positionOffset, angleOffset, layerMask, distance);
    }

    private void LateUpdate() {
        if (IsAutoAimEnabled()) {
            AutoAimLateUpdate();
        }
    }

    protected virtual bool IsAutoAimEnabled() {
        return autoAim && autoAimReticulePrefab != null;
    }

    public bool IsAutoAimAiming() {
        return _autoAimTarget != null;
    }

    private void TestAutoAim() {
        // A zero direction has no angle to compare, so the previous target is left as it was.
        if (_aimDirection == Vector2.zero)
            return;

        int amountPossible = 0;

        CameraMovement cam = CameraMovement.instance;
        if (cam == null) return;

        Vector2 camPos = cam.transform.position;
        float camDiag = cam.GetDiagonalRadius();

        LinkedListNode<IHealthContainer> current = HealthContainer.allHealthContainers.First;

        // The scan stops at the end of the list or once AUTO_AIM_POSSIBILITIES_SIZE candidates are
        // collected, whichever comes first.
        for (int i = 0, size = HealthContainer.allHealthContainers.Count; i < size && amountPossible < AUTO_AIM_POSSIBILITIES_SIZE; i++) {
            IHealthContainer health = current.Value;
            current = current.Next;

            Vector2 pos = health.GetTargetPosition();

            if (!health.isActiveAndEnabled)
                continue;
            // With autoAimNonAlly true, allies are skipped; with it false, only allies remain.
            if (health.IsAlliedToPlayer() == autoAimNonAlly)
                continue;

            // Only targets within the camera's diagonal radius of the camera centre, which is
            // roughly on screen, are considered.
            if ((pos - camPos).magnitude > camDiag)
                continue;

            RaycastHit2D hit = Physics2D.Raycast(shootFrom.position, (pos - (Vector2)shootFrom.position).normalized, camDiag * 2, whatToAutoAimOn.value | obstaclesToAutoAim.value);

            if (hit.collider == null)
                continue;
            // The first collider hit must belong to this same container; a wall or another target
            // in between rules it out.
            if (hit.collider.GetComponentInParent<IHealthContainer>() != health)
                continue;

            autoAimPossibilites[amountPossible] = health;
            amountPossible++;
        }

        if (amountPossible == 0) {
            _autoAimTarget = null;
            return;
        }

        float angle = GetAngleBetween(autoAimPossibilites[0]);
        int index = 0;

        // Keeps the smallest angle; the strict < favours the earlier candidate on ties. For angles
        // 30, 10, 50 it picks index 1.
        for (int i = 1; i < amountPossible; i++) {
            float angle2 = GetAngleBetween(autoAimPossibilites[i]);

            if (angle2 < angle) {
                angle = angle2;
                index = i;
            }
        }

        // With the default 45, a best angle of 10 locks; a best of 60 clears the target.
        if (angle > autoAimMaxAngle) {
            _autoAimTarget = null;
            return;
        }

        _autoAimTarget = autoAimPossibilites[index];
    }

    private float GetAngleBetween(IHealthContainer health) {
        return Vector3.Angle(_aimDirection, health.GetTargetPosition() - (Vector2)shootFrom.position);
    }

    private void DirectToAutoAim() {
        // The target's GameObject must be active, otherwise the last aim direction is kept.
        if (_autoAimTarget != null && _autoAimTarget.gameObject.activeSelf)
            _aimDirection = (_autoAimTarget.GetTargetPosition() - (Vector2)shootFrom.position).normalized;
    }

    public void CleanAutoAim() {
        _autoAimTarget = null;
        _autoAimDirectOnUpdate = false;
    }

    public override bool IsFiring() {
        // A gun counts as firing only while its direction is non-zero and its force positive.
        return base.IsFiring() && _aimDirection.sqrMagnitude > 0 && _aimForce > 0;
    }

    public void AutoAimLateUpdate() {
        // The Equals(null) check also rejects a target that still holds a reference but compares
        // equal to null.
        if (_autoAimTarget != null && !_autoAimTarget.Equals(null)) {
            if (_autoAimReticule == null)
                _autoAimReticule = (Animator)Instantiate(autoAimReticulePrefab);

            // When the lock changes, events move from the old target to the new one, and
            // OnLockTarget fires once per change.
            if (_autoAimLockedTarget != _autoAimTarget) {
                if (_autoAimLockedTarget != null) {
                    _autoAimLockedTarget.OnDie -= OnAutoAimTargetDie;
                    _autoAimLockedTarget.OnJustBeenDisabled -= OnAutoAimTargetDisabled;
                }
                _autoAimLockedTarget = _autoAimTarget;
                if (OnLockTarget != null)
                    OnLockTarget(_autoAimTarget);

                _autoAimTarget.OnDie += OnAutoAimTargetDie;
                _autoAimTarget.OnJustBeenDisabled += OnAutoAimTargetDisabled;
            }

            Vector3 pos = _autoAimTarget.GetTargetPosition();
            // z = -1 puts the reticule at depth -1, with its rotation reset each frame.
            pos.z = -1;
            _autoAimReticule.transform.position = pos;
            _autoAimReticule.transform.rotation = Quaternion.identity;

            if (_autoAimDirectOnUpdate) {
                DirectToAutoAim();
            }
        } else if (_autoAimReticule != null) {
            // Once the target is lost, the reticule plays its destroy trigger and is let go;
            // firing stops if the gun is active but not held.
            if (_active && !_aiming)
                StopFiring();

            _autoAimReticule.SetTrigger(autoAimReticuleDestroyTriggerHash);
            _autoAimReticule = null;
            _autoAimLockedTarget = null;
        }
    }

    private void OnAutoAimTargetDie(HealthEffectType type, IHealthContainer health) {
        // Each handler first removes itself from the sender, then, only if the sender is still the
        // target, also removes the other handler and clears auto-aim.
        health.OnDie -= OnAutoAimTargetDie;

        if (_autoAimTarget == health) {
            health.OnJustBeenDisabled -= OnAutoAimTargetDisabled;
            CleanAutoAim();

            if (!_aiming)
                StopFiring();
        }
    }
    private void OnAutoAimTargetDisabled(IHealthContainer health) {
        health.OnJustBeenDisabled -= OnAutoAimTargetDisabled;

        if (_autoAimTarget == health) {
            health.OnDie -= OnAutoAimTargetDie;
            CleanAutoAim();

            if (!_aiming)
                StopFiring();
        }
    }
}
