/*
 * Drives the player character's animation, sound and visual effects from events raised by the
 * parent Jumper, HealthContainer, PlayerController and its gun. Awake caches components and hashes
 * animator parameter names, and OnEnable subscribes the handlers that OnDisable removes again.
 * While enabled, Update feeds the gun aim into the arm, scarf and pose parameters or relaxes them.
 * LateUpdate then syncs the jump aim and lock indicators through the nested AimJumpFeedback.
 * Jumper state updates are compared with the previous flags to fire jump, land, aim-start and
 * aim-stop effects, and the door methods step one integer animator parameter from 1 to 5.
 */
using UnityEngine;
using System;

/// <summary>
/// The required Animator on this same GameObject is the one Awake stores in anim; the aim line uses
/// a separate Animator held by AimJumpFeedback.
/// </summary>
[RequireComponent(typeof(Animator))]
public class DandaraFeedback : MonoBehaviour
{
    public FlipTool toFlip;

    public Transform jumperToRotateWhileJumping;
    public Transform shootingArm;
    public Transform flowingScarf;

    public Transform groundVFXOrigin;

    [Space]
    public Enabler whenOnAir;

    [Space]
    public float shootingAnimationTime = 0.033333335f;
    private float timeForShootingFeedback;

    public JumperFeedback jumperFeedback;
    public DandaraInteractFeedback interactableFeedback;
    public DandaraInteractPoseFeedback interactPoseFeedback;
    public AimJumpFeedback aimJumpFeedback;

    [Header("Sound Effects")]
    public SoundEffect sfx_onJump;
    public SoundEffect sfx_onLand;
    public SoundEffect sfx_onJumpAimBegin;
    public SoundEffect sfx_onJumpAimEnd;
    public SoundEffect sfx_onJumpLock;
    public SoundEffect sfx_onShootAim;
    public SoundEffect sfx_onShootLock;
    public SoundEffect sfx_onSecondaryShoot;
    public SoundEffect sfx_onNotEnoughAmmo;
    public DoorSoundEffects sfx_door;

    [Header("Visual Effects")]
    public VFXManager.VFXType vfxTypeOnViolentDeath = VFXManager.VFXType.Radius2;
    public GameObject vfxOnLand;
    /// <summary>
    /// Taken from vfxOnLand in Awake and replayed by PlayVFX on each landing; vfxOnJumpInstance
    /// works the same way for jumps.
    /// </summary>
    private IReusable vfxOnLandInstance;
    private StationaryTransform vfxOnLandTransform = new StationaryTransform();

    public GameObject vfxOnJump;
    private IReusable vfxOnJumpInstance;
    private StationaryTransform vfxOnJumpTransform = new StationaryTransform();

    public Switchable vfxOnMeditatingInstance;

    public IVFXCatcher vfxTrail;
    public IVFXCatcher stompParticles;
    public IVFXCatcher jumpParticles;

    private Animator anim;

    /// <summary>
    /// The was* flags hold the jumper state seen by the previous OnJumperStateUpdated call, so that
    /// call can react only to changes.
    /// </summary>
    private bool wasAiming = false;
    private bool wasTargetingJump = false;
    private bool wasMoving = false;
    /// <summary>
    /// Set at the end of every non-firing Update and cleared by the first SetShootingAimUpdate call
    /// that sees it set; OnGrounded reads it to decide on scarf wind.
    /// </summary>
    private bool relaxed = false;

    private Jumper myJumper;

    /// <summary>
    /// Parameter names are hashed once in Awake so the per-frame setters pass ints instead of
    /// strings.
    /// </summary>
    private int animParamGrounded;
    private int animParamAiming;
    private int animParamMoving;
    private int animParamJumpTargeted;
    private int animParamDoor;
    private int animParamShooting;

    private int animParamScarfWind;
    private int animParamMeditate;

    private int animParamPushX;
    private int animParamPushY;
    private int animParamPostPushX;
    private int animParamPostPushY;
    /// <summary>
    /// Last pose from AnimatePose, with x as an absolute value; OnShoot copies it into the
    /// post-push parameters so the shot animation starts from the pose held when the gun fired.
    /// </summary>
    private Vector2 lastPush;

    private PlayerController playerController;
    /// <summary>
    /// Awake already fills playerController, so this getter searches the parents again only while
    /// that field is still null.
    /// </summary>
    public PlayerController Player
    {
        get
        {
            if (playerController == null)
            {
                playerController = GetComponentInParent<PlayerController>();
            }
            return playerController;
        }
    }

    private HealthContainer healthContainer;

    /// <summary>
    /// Lets SetShootingAimUpdate skip pose and rotation work when the gun aim has not changed since
    /// the last frame.
    /// </summary>
    private Vector2 _lastShootingDirection = Vector2.zero;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        playerController = GetComponentInParent<PlayerController>();
        // Subscribed in Awake and not removed in OnDisable, so it still fires while this object is
        // inactive and OnGameOverTransition can reactivate it after ExplodePlayerSprite hid it.
        PersistentSingleton<GameManager>.instance.OnGameOverBlackScreen += OnGameOverTransition;

        // AimJumpFeedback is a plain serialized class, so Unity never calls its Awake; it has to
        // run here before any of its setters use the hashes.
        aimJumpFeedback.Awake();

        myJumper = GetComponentInParent<Jumper>();
        healthContainer = GetComponentInParent<HealthContainer>();
        animParamGrounded = Animator.StringToHash("Grounded");
        animParamAiming = Animator.StringToHash("Aiming");
        animParamMoving = Animator.StringToHash("Moving");
        animParamJumpTargeted = Animator.StringToHash("JumpTargeted");
        animParamDoor = Animator.StringToHash("Door");
        animParamShooting = Animator.StringToHash("Shoot");

        animParamMeditate = Animator.StringToHash("Meditate");

        animParamScarfWind = Animator.StringToHash("ScarfWind");
        animParamPushX = Animator.StringToHash("PushX");
        animParamPushY = Animator.StringToHash("PushY");
        animParamPostPushX = Animator.StringToHash("PostPushX");
        animParamPostPushY = Animator.StringToHash("PostPushY");

        // Both effect objects must carry an IReusable component; otherwise the cached reference is
        // null and PlayVFX throws on the first jump or landing.
        vfxOnJumpInstance = vfxOnJump.GetComponent<IReusable>();
        vfxOnLandInstance = vfxOnLand.GetComponent<IReusable>();
    }

    private void OnEnable()
    {
        // Relies on myJumper, healthContainer and playerController from Awake, which Unity runs
        // before OnEnable; each subscription here has a matching removal in OnDisable.
        myJumper.OnStateUpdated += OnJumperStateUpdated;
        myJumper.OnChangeJumpTarget += OnJumperChangeJumpTarget;
        myJumper.OnStartBoost += OnStartBoost;
        myJumper.OnEndBoost += OnEndBoost;

        healthContainer.OnHealthChange += OnHealthChange;
        healthContainer.OnDie += OnPlayerDeath;

        playerController.OnRestoredPlayer += OnRestoreStatus;
        playerController.OnInteractableUpdated += CheckInteractable;
        playerController.OnLock += OnLock;
        playerController.OnUnlock += OnUnlock;

        playerController.Gun.OnShoot += OnShoot;
        playerController.Gun.OnNotEnoughAmmo += OnNotEnoughAmmo;
        playerController.Gun.OnBegin += OnBeginShooting;
        playerController.Gun.OnLockTarget += OnLockTarget;
        playerController.Gun.OnSecondaryShot += OnSecondaryShoot;

        playerController.OnStartExchangingMoney += OnStartExchangingMoney;
        playerController.OnFinishExchangingMoney += OnFinishExchangingMoney;

        playerController.OnUpdateJumpInput += OnJumpUpdateAim;
        playerController.OnUpdateNoJumpInput += OnInvalidJumpUpdateAim;
        playerController.OnUpdateJumpInputStop += OnJumpStop;
    }
    private void OnDisable()
    {
        myJumper.OnStateUpdated -= OnJumperStateUpdated;
        myJumper.OnChangeJumpTarget -= OnJumperChangeJumpTarget;
        myJumper.OnStartBoost -= OnStartBoost;
        myJumper.OnEndBoost -= OnEndBoost;

        healthContainer.OnHealthChange -= OnHealthChange;
        healthContainer.OnDie -= OnPlayerDeath;

        playerController.OnRestoredPlayer -= OnRestoreStatus;
        playerController.OnInteractableUpdated -= CheckInteractable;
        playerController.OnLock -= OnLock;
        playerController.OnUnlock -= OnUnlock;

        playerController.Gun.OnShoot -= OnShoot;
        playerController.Gun.OnNotEnoughAmmo -= OnNotEnoughAmmo;
        playerController.Gun.OnBegin -= OnBeginShooting;
        playerController.Gun.OnLockTarget -= OnLockTarget;
        playerController.Gun.OnSecondaryShot -= OnSecondaryShoot;

        playerController.OnStartExchangingMoney -= OnStartExchangingMoney;
        playerController.OnFinishExchangingMoney -= OnFinishExchangingMoney;

        playerController.OnUpdateJumpInput -= OnJumpUpdateAim;
        playerController.OnUpdateNoJumpInput -= OnInvalidJumpUpdateAim;
        playerController.OnUpdateJumpInputStop -= OnJumpStop;
    }

    private void Update()
    {
        //check if player is shooting
        AutoAimGun gun = playerController.Gun;
        // While the gun fires, its aim drives the arm and pose; otherwise everything is relaxed
        // back to a neutral pose.
        if (gun.IsFiring())
        {
            SetShootingAimUpdate(gun.AimDirection, gun.AimForce);
        }
        else
        {
            RelaxShootingAimUpdate();
        }
        StopAttackAnimationAfterDelayUpdate();
    }

    public void LateUpdate()
    {
        // Runs after every Update of this frame, so the indicator directions set here override the
        // lock indicator that RelaxShootingAimUpdate may have hidden in Update.
        KeepVFXInPlace();
        JumperDirectionsUpdate();
    }

    void StopAttackAnimationAfterDelayUpdate()
    {
    }

    public void SetShootingAimUpdate(Vector2 direction, float force)
    {
        // On the first firing frame after a relax, the scarf wind starts as anticipation, but only
        // while the jumper is not mid-jump.
        if (relaxed)
        {
            relaxed = false;
            //build anticipation
            if (!myJumper.IsMoving())
            {
                anim.SetBool(animParamScarfWind, true);
            }
        }
        //only directional update visual effects if there is a valid change
        if (_lastShootingDirection != direction)
        {
            CheckFlipAim(direction);
            AnimatePose(direction, force);
            // The arm gets an absolute Z rotation equal to the aim angle, with its local +X along
            // the direction; aiming (0,1) gives 90 degrees, and the scarf copies the same
            // rotation.
            shootingArm.rotation = GetRotationTo(direction);
            flowingScarf.rotation = shootingArm.rotation;

            _lastShootingDirection = direction;
        }
    }

    void RelaxShootingAimUpdate()
    {
        // Passes a zero direction: if the last direction was not zero, the facing check and pose
        // run with it, and the arm goes to 0 degrees because Atan2(0,0) is 0; after that the last
        // direction is zero and nothing repeats.
        SetShootingAimUpdate(Vector2.zero, 0f);

        // SetShootingAimUpdate clears relaxed whenever it finds it set, so this block runs on
        // every non-firing frame: the push parameters go to zero, the scarf wind goes off and the
        // lock indicator is hidden.
        if (!relaxed)
        {
            relaxed = true;
            anim.SetFloat(animParamPushX, 0f);
            anim.SetFloat(animParamPushY, 0f);
            anim.SetBool(animParamScarfWind, false);
            aimJumpFeedback.UnsetLockDirection();
        }
    }

    public void JumperDirectionsUpdate()
    {
        if (myJumper.IsAiming())
        {
            Vector2 aimDirection = myJumper.AimDirection;
            // Atan2 gives the angle from +X, and subtracting 90 makes the indicator's up axis
            // follow the direction; aim (1,0) gives -90 degrees, which turns local up (0,1) into
            // (1,0).
            aimJumpFeedback.SetDirectionAimJumper(Quaternion.Euler(0, 0, Mathf.Atan2(aimDirection.y, aimDirection.x) * Mathf.Rad2Deg - 90));
            jumperFeedback.UpdateAimFeedback();
        }

        if (myJumper.IsJumpTargeted())
        {
            Vector2 direction = myJumper.RaycastTargetDirection;
            aimJumpFeedback.SetLockDirection(Quaternion.Euler(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90));
            jumperFeedback.UpdateLockFeedback();
        }
        else
        {
            // The lock indicator is shown only while the jumper reports a jump target and hidden
            // in every other frame.
            aimJumpFeedback.UnsetLockDirection();
        }

        // Re-applies the stored input and jumper rotations as world rotations each frame, so the
        // indicators keep their direction even when the parent transform turns.
        aimJumpFeedback.Update();
    }

    public void SetJumpingAimUpdate(Vector2 direction, float force)
    {
        //Valid changes for aim line
        bool isValid = IsValidToShowAimJumpFeedback(direction, force);

        if (isValid)
        {
            aimJumpFeedback.SetDirectionAimInput(Quaternion.Euler(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90));
            aimJumpFeedback.SetAppear(true);
            aimJumpFeedback.SetForce(force);
        }
        else
        {
            aimJumpFeedback.SetAppear(false);
            aimJumpFeedback.SetForce(0f);
        }
    }

    bool IsValidToShowAimJumpFeedback(Vector2 dir, float force)
    {
        // A zero direction or a zero force, a jump in progress, or a jumper that is not aiming
        // each hide the jump aim line.
        return dir.sqrMagnitude > 0f && force > 0f && !myJumper.IsMoving() && myJumper.IsAiming();
    }

    //call all next update int the same frame
    public void ResetAllUpdateAnimations()
    {
        // The zero input hides the jump line before the gun pose relaxes; OnRestoreStatus uses
        // this after the player is restored.
        SetJumpingAimUpdate(Vector2.zero, 0f);
        RelaxShootingAimUpdate();
    }

    void OnJumperStateUpdated()
    {
        // All four flags are read once, so the animator and the change checks below use the same
        // snapshot.
        bool moving = myJumper.IsMoving();
        bool grounded = myJumper.IsGrounded();
        bool aiming = myJumper.IsAiming();
        bool jumpTargeted = myJumper.IsJumpTargeted();

        // ANIMATIONS //
        anim.SetBool(animParamMoving, moving);
        anim.SetBool(animParamGrounded, grounded);
        anim.SetBool(animParamAiming, aiming);
        anim.SetBool(animParamJumpTargeted, jumpTargeted);

        aimJumpFeedback.SetAiming(aiming);
        aimJumpFeedback.SetGrounded(grounded);

        whenOnAir.SetActive(!grounded);

        // EVENTS //
        if (wasMoving && !moving)
        {
            OnGrounded();
        }
        else if (!wasMoving && moving)
        {
            OnJump();
        }

        if (!wasAiming && aiming)
        {
            OnAiming();
        }
        else if (wasAiming && !aiming)
        {
            OnStopAiming();
        }

        wasMoving = moving;
        wasAiming = aiming;
        wasTargetingJump = jumpTargeted;

        // Whether the interact prompt may show depends on being grounded and still, so it is
        // checked again after every state update.
        CheckInteractable();
    }

    void OnJumperChangeJumpTarget(Transform targetTransform)
    {
        // A new target first refreshes the aim line from the jumper's current aim, then the facing
        // check and lock sound run.
        SetJumpingAimUpdate(myJumper.AimDirection, myJumper.AimForce);
        OnTargetingJump(targetTransform);
    }

    void OnHealthChange(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin)
    {
        // Heals and max-health changes are ignored; any other effect with a positive amount
        // triggers Damaged if health remains, else Dead, so a hit of 1 that leaves 0 health plays
        // Dead.
        if (type != HealthEffectType.Heal && type != HealthEffectType.MaxHealthChange)
        {
            if (amount > 0)
            {
                if (health.GetCurrentHealth() > 0)
                {
                    anim.SetTrigger("Damaged");
                }
                else
                {
                    anim.SetTrigger("Dead");
                }
            }
        }
    }

    void OnShoot(Gun gun)
    {
        anim.SetFloat(animParamPostPushX, lastPush.x);
        anim.SetFloat(animParamPostPushY, lastPush.y);
        anim.SetTrigger(animParamShooting);
        timeForShootingFeedback = shootingAnimationTime;
   }

    void OnSecondaryShoot(AmmoGun gun)
    {
        anim.SetTrigger(animParamShooting);
        sfx_onSecondaryShoot.PlaySound(gun.shootFrom);
    }

    void OnJump()
    {
        if (sfx_onJump != null)
        {
            sfx_onJump.PlaySound(transform);
        }
        aimJumpFeedback.SetAppear(false);
        anim.SetBool(animParamScarfWind, false);

        // Clearing the last direction makes the next firing frame redo the facing check, pose and
        // arm rotation, even if the aim has not moved.
        _lastShootingDirection = Vector2.zero;

        Vector2 jumpDirection = myJumper.LastJumpDirection;

        // Setting transform.up points the effect, the trail and the jump particles along the jump
        // direction before each plays.
        vfxOnJump.transform.up = jumpDirection;
        PlayVFX(vfxOnJumpInstance);

        vfxTrail.transform.up = jumpDirection;
        vfxTrail.Play();

        jumpParticles.transform.up = jumpDirection;
        jumpParticles.Play();
    }

    void OnGrounded()
    {
        if (sfx_onLand != null)
        {
            sfx_onLand.PlaySound(transform);
        }
        // relaxed is false here only if the last Update saw the gun firing, so the scarf wind
        // turns on at landing only while shooting.
        if (!relaxed)
        {
            anim.SetBool(animParamScarfWind, true);
        }

        PlayVFX(vfxOnLandInstance);
        // Facing on landing follows the jumper's LastValidAimDirection instead of the gun aim.
        CheckFlipAimBasedOnLastJump();
        vfxTrail.Stop();
        stompParticles.Play();
    }

    void OnAiming()
    {
        if (sfx_onJumpAimBegin != null)
        {
            sfx_onJumpAimBegin.PlaySound(transform);
        }
    }

    void OnStopAiming()
    {
        if (sfx_onJumpAimEnd != null)
        {
            sfx_onJumpAimEnd.PlaySound(transform);
        }
    }

    void OnTargetingJump(Transform targetTransform)
    {
        // While the gun fires, the gun aim controls facing, so only a non-firing player turns
        // toward the jump aim.
        if (!playerController.Gun.IsFiring())
        {
            CheckFlipAim(myJumper.AimDirection);
        }
        if (sfx_onJumpLock != null)
        {
            // The lock sound plays at the target's transform, not at the player.
            sfx_onJumpLock.PlaySound(targetTransform);
        }
    }

    void OnBeginShooting(Gun origin)
    {

        if (sfx_onShootAim != null)
        {
            sfx_onShootAim.PlaySound(transform);
        }
    }

    void OnNotEnoughAmmo(AmmoGun gun)
    {
        if (sfx_onNotEnoughAmmo != null)
        {
            sfx_onNotEnoughAmmo.PlaySound(transform);
        }
    }

    void OnLockTarget(IHealthContainer target)
    {
        if (sfx_onShootLock != null)
        {
            // The lock sound plays at the locked target's position.
            sfx_onShootLock.PlaySound((Vector3)target.GetTargetPosition());
        }
    }

    void OnStartBoost()
    {
        aimJumpFeedback.SetExtendedJump(true);
    }
    void OnEndBoost()
    {
        aimJumpFeedback.SetExtendedJump(false);
    }

    void OnStartExchangingMoney()
    {
        // Without the meditation effect, the Meditate animator flag is not set either.
        if (vfxOnMeditatingInstance == null)
            return;

        anim.SetBool(animParamMeditate, true);
        vfxOnMeditatingInstance.TurnOn();
    }
    void OnFinishExchangingMoney()
    {
        if (vfxOnMeditatingInstance == null)
            return;

        anim.SetBool(animParamMeditate, false);
        vfxOnMeditatingInstance.TurnOff();
    }

    void OnJumpUpdateAim(Vector2 dir, float force)
    {
        SetJumpingAimUpdate(dir, force);
        interactableFeedback.SetPlayerMovement(dir);
    }
    void OnInvalidJumpUpdateAim(Vector2 dir, float force)
    {
        interactableFeedback.SetPlayerMovement(dir);
    }
    void OnJumpStop()
    {
        SetJumpingAimUpdate(Vector2.zero, 0f);
        interactableFeedback.UnsetPlayerMovement();
    }

    void OnPlayerDeath(HealthEffectType type, IHealthContainer fighter)
    {
        // Only instant deaths explode the sprite; other deaths rely on the Dead trigger set in
        // OnHealthChange.
        if (type == HealthEffectType.InstantDeath)
        {
            ExplodePlayerSprite(fighter);
        }
    }

    void OnGameOverTransition()
    {
        gameObject.SetActive(true);
    }

    void OnRestoreStatus()
    {
        ResetAllUpdateAnimations();
    }

    public void ExplodePlayerSprite(IHealthContainer fighter = null)
    {
        // The burst appears at the fighter's position when one is given, otherwise at this
        // object's position.
        Transform origin = fighter != null ? fighter.transform : transform;
        PersistentSingleton<VFXManager>.instance.Play((Vector2)origin.position, vfxTypeOnViolentDeath);
        // Deactivating also runs OnDisable, which removes every handler until OnGameOverTransition
        // or OnChangeScene reactivates the object.
        gameObject.SetActive(false);
    }

    public void CheckFlipAim(Vector2 direction)
    {
        toFlip.CheckFlipAim(transform, direction);
    }

    public void CheckFlipAimBasedOnLastJump()
    {
        CheckFlipAim(myJumper.LastValidAimDirection);
    }

    private void AnimatePose(Vector2 dir, float force)
    {
        // Maps the character's current up onto world up, so the aim becomes relative to the
        // surface it stands on; on a ceiling (up = -Y), world aim (0,-1) becomes (0,1), an upward
        // push.
        Quaternion rotation = Quaternion.FromToRotation(transform.up, Vector3.up);
        dir = rotation * dir;

        // Taking the absolute x gives left and right aims the same pose value; which way the
        // sprite faces comes from CheckFlipAim.
        lastPush.x = Mathf.Abs(dir.x);
        lastPush.y = dir.y;

        // A zero push, as used for relaxing, leaves the parameters alone; RelaxShootingAimUpdate
        // writes the zeros itself.
        if (lastPush.sqrMagnitude > 0f)
        {
            anim.SetFloat(animParamPushX, lastPush.x);
            anim.SetFloat(animParamPushY, lastPush.y);
        }
    }

    private Quaternion GetRotationTo(Vector2 direction)
    {
        Quaternion currRotation = Quaternion.identity;
        // Multiplying by identity leaves the Euler rotation unchanged, so the result depends only
        // on the direction's angle, in degrees, around Z.
        return currRotation * Quaternion.Euler(0f, 0f, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
    }

    public void WakeUp()
    {
        anim.SetTrigger("Wakeup");
    }

    #region CHECK_INTERACT
    private void OnLock(string lockID)
    {
        aimJumpFeedback.SetAppear(false);
        CheckInteractable();
    }
    private void OnUnlock()
    {
        CheckInteractable();
    }

    private void CheckInteractable()
    {
        // The prompt shows only when the controller allows interaction and the player is unlocked,
        // grounded and not mid-jump; otherwise the prompt, its icon and the aim line's interacting
        // flag are cleared.
        if(playerController.CanInteract() && CanShowInteractable())
        {
            IInteractable interactable = playerController.GetInteractable();
            interactableFeedback.gameObject.SetActive(true);
            interactableFeedback.SetSecondaryIcon(interactable);
            aimJumpFeedback.SetInteracting(true);
        }
        else
        {
            interactableFeedback.gameObject.SetActive(false);
            interactableFeedback.SetSecondaryIcon(null);
            aimJumpFeedback.SetInteracting(false);
        }
    }

    bool CanShowInteractable()
    {
        return !playerController.IsLocked() && myJumper.IsGrounded() && !myJumper.IsMoving();
    }

    private void InteractAnimationCallback()
    {
        Debug.LogErrorFormat("{0} interactAnimationCallback!", this);
        playerController.InteractAnimationCallback();
    }
    #endregion

    public void SetPose(IInteractFeedbackStyle style, bool immediate)
    {
        if(interactPoseFeedback == null)
        {
            return;
        }

        // immediate selects FeedbackImmediate; otherwise Feedback is used. A missing
        // interactPoseFeedback makes the whole call do nothing.
        if (immediate)
        {
            interactPoseFeedback.FeedbackImmediate(style);
        }
        else
        {
            interactPoseFeedback.Feedback(style);
        }
    }

    #region FX
    private void PlayVFX(IReusable vfx)
    {
        vfx.Play();
    }

    void InstanceVFX(VFX vfxToInstantiate, StationaryTransform stationaryTransform)
    {
        if (vfxToInstantiate == null)
            return;

        // After spawning the copy, the given StationaryTransform records the pose of
        // groundVFXOrigin, not the pose of the new instance.
        Instantiate(vfxToInstantiate);
        SetStationaryTransform(stationaryTransform);
    }

    void ActivateVFX(VFX vfxToUse, StationaryTransform stationaryTransform)
    {
        if (vfxToUse == null)
            return;

        // Turning an active effect off first makes the SetActive(true) below enable it again, so
        // the effect restarts even while it is still playing.
        if (vfxToUse.gameObject.activeSelf)
        {
            vfxToUse.gameObject.SetActive(false);
        }
        vfxToUse.gameObject.SetActive(true);
        SetStationaryTransform(stationaryTransform);
    }

    void SetStationaryTransform(StationaryTransform stationaryTransform)
    {
        stationaryTransform.Set(groundVFXOrigin.position, groundVFXOrigin.rotation);
    }

    void KeepVFXInPlace()
    {
    }

    /// <summary>
    /// Holds a world position and rotation snapshot; KeepInPlace writes it back onto a transform so
    /// it stays at that pose.
    /// </summary>
    private class StationaryTransform
    {
        public Vector3 position;
        public Quaternion rotation;

        public void Set(Vector3 pos, Quaternion rot)
        {
            position = pos;
            rotation = rot;
        }

        public void KeepInPlace(Transform what)
        {
            what.position = position;
            what.rotation = rotation;
        }
    }

    #endregion

    // AnimationEvent
    public void AddLocalRotationAnimator()
    {
        // Each call during a jump turns the child by another 180 degrees around Z, so two calls
        // bring it back to its first rotation; outside a jump the call does nothing.
        if (myJumper.IsMoving())
        {
            jumperToRotateWhileJumping.localRotation = Quaternion.Euler(0, 0, 180) * jumperToRotateWhileJumping.localRotation;
        }
    }

    #region Door
    /// <summary>
    /// The Door parameter goes 1 before entering, 2 on entering, 3 before leaving, 4 on leaving and
    /// 5 on the leaving step.
    /// </summary>
    public void DoorEnterPrepare()
    {
        sfx_door.sfx_onBeforeEnter.PlaySound(transform);
        anim.SetInteger(animParamDoor, 1);
    }
    public void DoorEnter()
    {
        sfx_door.sfx_onEnter.PlaySound(transform);
        anim.SetInteger(animParamDoor, 2);
    }

    public void DoorLeavePrepare()
    {
        sfx_door.sfx_onLeavePrepare.PlaySound(transform);
        anim.SetInteger(animParamDoor, 3);
    }
    public void DoorLeave()
    {
        sfx_door.sfx_onLeave.PlaySound(transform);
        anim.SetInteger(animParamDoor, 4);
    }
    public void DoorLeaveStep()
    {
        sfx_door.sfx_onLeaveStep.PlaySound(transform);
        anim.SetInteger(animParamDoor, 5);
    }

    // AnimationsEvent
    public void OnDoorEnterAnimationEnd()
    {
        playerController.EnteredDoor();
    }
    public void OnDoorLeaveAnimationEnd()
    {
        playerController.LeftDoor();
        // Re-running the state update brings the animator flags up to date after leaving a door,
        // and it fires jump or landing effects if moving changed since the last update.
        OnJumperStateUpdated();
    }
    #endregion

    public void OnChangeScene()
    {
        // Brings the character back on scene change, even if an explosion had deactivated it.
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Serialized helper for the jump aim line: it owns its Animator and the input, aim and lock
    /// indicator transforms, and its Awake has to be called by the owning component.
    /// </summary>
    [Serializable]
    public class AimJumpFeedback
    {
        public Animator theObject;

        private int appearHash;
        private int forceHash;
        private int aimingHash;
        private int interactingHash;
        private int groundedHash;
        private int superHash;

        public Transform inputTransform;
        public Transform aimTransform;
        public Transform lockAimTransform;
        public SpriteRenderer[] allAimLine;
        public Color lineColorNormal;
        public Color lineColorExtended;

        /// <summary>
        /// These names can be edited in the inspector, but they are hashed only once in Awake, so
        /// changing them afterwards has no effect.
        /// </summary>
        public string appearBool = "Appear";
        public string forceFloat = "Force";
        public string aimingBool = "Aiming";
        public string interactingBool = "Interacting";
        public string groundedBool = "Grounded";
        public string superBool = "Super";

        /// <summary>
        /// Remembered so that Update can apply the last rotations again every frame.
        /// </summary>
        private Quaternion lastDirectionInput = Quaternion.identity;
        private Quaternion lastDirectionJumperAim = Quaternion.identity;

        public void Awake()
        {
            appearHash = Animator.StringToHash(appearBool);
            forceHash = Animator.StringToHash(forceFloat);
            aimingHash = Animator.StringToHash(aimingBool);
            interactingHash = Animator.StringToHash(interactingBool);
            groundedHash = Animator.StringToHash(groundedBool);
            superHash = Animator.StringToHash(superBool);
        }

        public void Update()
        {
            SetDirectionAimInput(lastDirectionInput);
            SetDirectionAimJumper(lastDirectionJumperAim);
        }

        public void SetAppear(bool what)
        {
            // While the aim-line Animator is not initialized, for example while its object is
            // inactive, the parameter change is dropped without error.
            if (theObject.isInitialized)
            {
                theObject.SetBool(appearHash, what);
            }
        }
        public void SetForce(float amount)
        {
            if (theObject.isInitialized)
            {
                theObject.SetFloat(forceHash, amount);
            }
        }

        public void SetInteracting(bool value)
        {
            if (theObject.isInitialized)
            {
                theObject.SetBool(interactingHash, value);
            }
        }
        public void SetAiming(bool value)
        {
            if (theObject.isInitialized)
            {
                theObject.SetBool(aimingHash, value);
            }
        }
        public void SetGrounded(bool value)
        {
            if (theObject.isInitialized)
            {
                theObject.SetBool(groundedHash, value);
            }
        }
        public void SetExtendedJump(bool value)
        {
            if (theObject.isInitialized)
            {
                theObject.SetBool(superHash, value);
            }

            // The line colour changes even when the Animator is not initialized, so the colour and
            // the Super flag can differ for a while.
            Color newColor = value ? lineColorExtended : lineColorNormal;
            for (int i = 0; i < allAimLine.Length; i++)
            {
                allAimLine[i].color = newColor;
            }
        }
        public void SetBoolAnim(int hash, bool value)
        {
            if (theObject.isInitialized)
            {
                theObject.SetBool(hash, value);
            }
        }

        public void SetDirectionAimInput(Quaternion rotation)
        {
            inputTransform.rotation = rotation;
            lastDirectionInput = rotation;
        }
        public void SetDirectionAimJumper(Quaternion rotation)
        {
            aimTransform.rotation = rotation;
            lastDirectionJumperAim = rotation;
        }
        public void SetLockDirection(Quaternion rotation)
        {
            lockAimTransform.rotation = rotation;
            // SetActive is called only when the active state actually has to change.
            if (!lockAimTransform.gameObject.activeSelf)
            {
                lockAimTransform.gameObject.SetActive(true);
            }
        }
        public void UnsetLockDirection()
        {
            if (lockAimTransform.gameObject.activeSelf)
            {
                lockAimTransform.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The door methods call these sounds without null checks, so each entry they use must be
    /// assigned.
    /// </summary>
    [Serializable]
    public class DoorSoundEffects
    {
        public SoundEffect sfx_onBeforeEnter;
        public SoundEffect sfx_onEnter;

        public SoundEffect sfx_onLeave;
        public SoundEffect sfx_onLeavePrepare;
        public SoundEffect sfx_onLeaveStep;
    }
}
