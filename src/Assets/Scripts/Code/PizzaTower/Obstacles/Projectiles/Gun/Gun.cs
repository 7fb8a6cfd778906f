/*
 * Holds aim state, spawns projectiles and passes trigger phases to attached weapon modifiers.
 * Modifiers subscribe through AddWeapon: StartFiring raises OnBegin, FixedUpdate raises the
 * private OnHold each step while firing and no delay is pending, and StopAiming raises OnRelease
 * or OnInterrupt. Recoil is sent out through OnRecoil on each shot and each hold step, scaled by
 * every registered recoil modifier. Shoot takes a projectile from the pool, launches it with this
 * gun, and gives it the list of objects to ignore. Aim must be set with SetAim before shots or
 * raycasts, since they read the stored direction.
 */
using UnityEngine;

public class Gun : MonoBehaviour {

    public const int AUTO_AIM_POSSIBILITIES_SIZE = 40;

    public delegate float DelCalculateAmmoForGun(Gun gun);

    public delegate void DelGunEvent(Gun gun);

    public delegate void DelRecoilGunEvent(Vector2 recoilForce);

    public event DelGunEvent OnShoot;

    public event DelRecoilGunEvent OnRecoil;

    public event ShotDel OnBegin;

    public event ShotDel OnRelease;

    public event ShotDel OnInterrupt;

    /// <summary>
    /// Private, so only FixedUpdateGunStyle raises it; subscribers are added only through
    /// AddWeapon.
    /// </summary>
    private event ShotDel OnHold;

    public Transform shootFrom;
    public bool getAimDirectionFromTransformUp;

    /// <summary>
    /// Passed to each spawned projectile's HealthChanger; GunIgnoreAdder fills it.
    /// </summary>
    public GameObject[] objsForProjectilesToIgnore;

    [SerializeField]
    protected Transform characterOriginTransform;

    /// <summary>
    /// Created in Awake, so recoil modifiers can only be added after Awake has run.
    /// </summary>
    private System.Collections.Generic.List<IGunRecoilModifier> recoilModifiers;

    public float baseRecoilOnHold;
    public float baseRecoilOnShoot = 1f;

    /// <summary>
    /// Counts down in FixedUpdate; while positive, hold events and hold recoil are skipped.
    /// </summary>
    protected float _delay;
    protected float _timeSinceStartedShooting;

    protected Vector2 _aimWorldPosition;
    protected Vector2 _aimDirection;
    protected float _aimForce;

    protected bool releasedOnce;
    protected bool _aiming;
    protected bool _active;

    public Vector2 AimWorldPosition {
        get { return _aimWorldPosition; }
    }
    /// <summary>
    /// Only this property honours getAimDirectionFromTransformUp; recoil and the Raycast methods
    /// read the stored direction directly.
    /// </summary>
    public Vector2 AimDirection {
        get {
            if (getAimDirectionFromTransformUp)
                return transform.up;
            return _aimDirection;
        }
    }

    public Vector2 RotatedDirection(float offset) {
        return AimDirection.Rotate(offset);
    }

    public float AimForce {
        get { return _aimForce; }
    }

    public virtual IHealthContainer LockTarget {
        get { return null; }
    }

    public bool IsShooting {
        get {
            return _active;
        }
    }

    /// <summary>
    /// Falls back from the assigned transform to the parent, then to this transform, so a value
    /// always comes back.
    /// </summary>
    public Transform CharacterOriginTransform {
        get {
            if (characterOriginTransform != null) {
                return characterOriginTransform;
            } else if (transform.parent != null) {
                return transform.parent;
            } else {
                return transform;
            }
        }
    }

    protected virtual void Reset() {
        shootFrom = transform;
    }

    protected virtual void OnDrawGizmos() {
        if (AimDirection.sqrMagnitude > 0) {
            Vector3 dir = transform.position + (Vector3)AimDirection;

            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position, dir);

            // Arrowhead strokes: the aim vector turned by 145 degrees either way at half length.
            Gizmos.DrawLine(dir, dir + Quaternion.Euler(0, 0, 145) * (Vector3)AimDirection * 0.5f);
            Gizmos.DrawLine(dir, dir + Quaternion.Euler(0, 0, -145) * (Vector3)AimDirection * 0.5f);

            Gizmos.DrawWireSphere(transform.position, 0.25f);
        }
    }

    public virtual void Awake() {
        if (shootFrom == null)
            shootFrom = transform;

        recoilModifiers = new System.Collections.Generic.List<IGunRecoilModifier>(3);
        // Makes the gun start inactive.
        StopFiring();
    }

    /// <summary>
    /// By ref, so the event field itself loses every subscriber and ends as null.
    /// </summary>
    private void CleanDelegate(ref ShotDel del) {
        if (del != null) {
            foreach (ShotDel d in del.GetInvocationList()) {
                del -= d;
            }
        }
    }

    /// <summary>
    /// Only the four phase events are cleared; OnShoot, OnRecoil and recoil modifiers stay.
    /// </summary>
    public void CleanAllWeapons() {
        CleanDelegate(ref OnBegin);
        CleanDelegate(ref OnHold);
        CleanDelegate(ref OnRelease);
        CleanDelegate(ref OnInterrupt);
    }

    /// <summary>
    /// A component may implement one interface, both, or neither. Equals(null) goes through Unity's
    /// object equality, which also treats destroyed components as null.
    /// </summary>
    public virtual void AddWeapon(Component component) {
        IGunModifier ammo = component as IGunModifier;
        IGunRecoilModifier recoil = component as IGunRecoilModifier;

        if (ammo != null && !ammo.Equals(null))
            AddWeapon(ammo);
        if (recoil != null && !recoil.Equals(null))
            AddWeaponRecoilModifier(recoil);
    }

    /// <summary>
    /// Adding the same modifier twice subscribes it twice, so each phase calls it twice until it is
    /// removed twice.
    /// </summary>
    public virtual void AddWeapon(IGunModifier ammo) {
        OnBegin += ammo.Begin;
        OnHold += ammo.FixedUpdateHold;
        OnRelease += ammo.Release;
        OnInterrupt += ammo.Interrupt;
    }
    public virtual void AddWeaponRecoilModifier(IGunRecoilModifier recoil) {
        recoilModifiers.Add(recoil);
    }

    public virtual void RemoveWeapon(Component component) {
        IGunModifier ammo = component as IGunModifier;
        IGunRecoilModifier recoil = component as IGunRecoilModifier;

        if (ammo != null && !ammo.Equals(null))
            RemoveWeapon(ammo);
        if (recoil != null && !recoil.Equals(null))
            RemoveWeaponRecoilModifier(recoil);
    }
    public virtual void RemoveWeapon(IGunModifier ammo) {
        OnBegin -= ammo.Begin;
        OnHold -= ammo.FixedUpdateHold;
        OnRelease -= ammo.Release;
        OnInterrupt -= ammo.Interrupt;
    }
    public virtual void RemoveWeaponRecoilModifier(IGunRecoilModifier recoil) {
        recoilModifiers.Remove(recoil);
    }

    void FixedUpdate() {
        if (_delay > 0) { _delay -= Time.fixedDeltaTime; }

        // The delay is checked after it is decremented, so a delay that reaches zero lets holding
        // resume in the same step.
        if (_active && _delay <= 0) {
            _timeSinceStartedShooting += Time.fixedDeltaTime;
            FixedUpdateGunStyle();
            FixedUpdateRecoil();
        }
    }

    protected virtual void FixedUpdateGunStyle() {
        if (OnHold != null)
            OnHold(this);
    }

    /// <summary>
    /// Modifiers multiply: a base of 2 with modifiers of 0.5 and 3 gives 3, pushed opposite the aim
    /// direction.
    /// </summary>
    protected virtual void FixedUpdateRecoil() {
        if (OnRecoil != null && baseRecoilOnHold != 0) {
            float recoilForce = baseRecoilOnHold;

            foreach (IGunRecoilModifier m in recoilModifiers)
                recoilForce *= m.GetRecoilMultiplierOnHold();

            ApplyRecoil(-1 * _aimDirection * recoilForce, true);
        }
    }

    protected void SetDelay(float seconds) {
        _delay = seconds;
    }

    public bool GetDelay() {
        return _delay > 0;
    }

    /// <summary>
    /// Casts from this transform's position, not from shootFrom.
    /// </summary>
    public virtual RaycastHit2D Raycast(int layerMask, float distance = float.PositiveInfinity) {
        return Physics2D.Raycast(transform.position, _aimDirection, distance, layerMask);
    }
    /// <summary>
    /// angleOffset is in degrees around the z axis.
    /// </summary>
    public virtual RaycastHit2D Raycast(Vector2 positionOffset, float angleOffset, int layerMask, float distance = float.PositiveInfinity) {
        return Physics2D.Raycast((Vector2)transform.position + positionOffset, Quaternion.Euler(0, 0, angleOffset) * _aimDirection, distance, layerMask);
    }

    /// <summary>
    /// Fills the caller's array without allocating; the hit count is not passed back, and slots
    /// past the new hits keep whatever they held before.
    /// </summary>
    public void RaycastAll(ref RaycastHit2D[] results, int layerMask, float distance = float.PositiveInfinity) {
        Physics2D.RaycastNonAlloc(transform.position, _aimDirection, results, distance, layerMask);
    }

    public virtual Shootable Shoot(Shootable projectilePrefab, float directionOffset = 0, float addSpeed = 0) {
        // OnShoot and recoil run even when no prefab is given, so a gun can fire effects without a
        // projectile.
        if (OnShoot != null)
            OnShoot(this);

        RecoilShoot();

        if (projectilePrefab == null)
            return null;

        Shootable projectile = PersistentSingleton<ObjectPoolingManager>.instance.GetFromPool(projectilePrefab.gameObject, transform, false) as Shootable;
        projectile.Shoot(this, directionOffset, addSpeed);

        HealthChanger h = projectile.GetComponent<HealthChanger>();
        if (h != null) {
            h.AddObjectsToIgnore(objsForProjectilesToIgnore);
        }

        return projectile;
    }

    protected virtual void RecoilShoot() {
        if (OnRecoil != null && baseRecoilOnShoot != 0) {
            float recoilForce = baseRecoilOnShoot;

            foreach (IGunRecoilModifier m in recoilModifiers)
                recoilForce *= m.GetRecoilMultiplierShoot();

            ApplyRecoil(-1 * _aimDirection * recoilForce, true);
        }
    }

    protected virtual void ApplyRecoil(Vector2 force, bool checkedEvent = false) {
        if (checkedEvent || OnRecoil != null) {
            OnRecoil.Invoke(force);
        }
    }

    // -- AIMING FUNCTIONS --
    public virtual void SetAim(Vector2 dir, float force) {
        _aimDirection = dir.normalized;
        _aimWorldPosition = (Vector2)shootFrom.transform.position + _aimDirection * force;
        _aimForce = force;
    }

    /// <summary>
    /// Force is the distance, so the stored aim point ends up exactly at worldPosition.
    /// </summary>
    public virtual void SetAim(Vector2 worldPosition) {
        Vector2 direction = worldPosition - (Vector2)shootFrom.transform.position;
        SetAim(direction, direction.magnitude);
    }

    public virtual void StartFiring() {
        releasedOnce = false;

        _active = true;
        _timeSinceStartedShooting = 0;

        // Clearing the delay lets holding start on the next physics step.
        SetDelay(0);

        if (OnBegin != null)
            OnBegin(this);
    }

    public virtual void StopFiring() {
        _active = false;
        _timeSinceStartedShooting = 0;
    }

    /// <summary>
    /// Firing stops first; then shoot chooses between release and interrupt for the subscribers.
    /// </summary>
    public virtual void StopFiringAndAiming(bool shoot) {
        StopFiring();
        StopAiming(shoot);
    }

    public virtual void StartAiming() {
        _aiming = true;
    }

    /// <summary>
    /// Every stop of aiming raises exactly one of OnRelease or OnInterrupt, and marks releasedOnce.
    /// </summary>
    public virtual void StopAiming(bool shoot = false) {
        _aiming = false;
        releasedOnce = true;

        if (shoot)
            ReleaseTrigger();
        else
            InterruptTrigger();
    }

    public virtual void ReleaseTrigger() {
        if (OnRelease != null)
            OnRelease(this);
    }
    public virtual void InterruptTrigger() {
        if (OnInterrupt != null)
            OnInterrupt(this);
    }

    public virtual bool IsFiring() {
        return _active;
    }

    public bool IsActive() {
        return _active;
    }
}
