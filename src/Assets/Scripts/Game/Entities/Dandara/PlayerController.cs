/*
 * Turns the Rewired player's input into actions each Update, and skips it all while any lock is
 * held. Jump aim drives the Jumper, and a release that makes no jump while pointing up interacts
 * instead. Shoot aim and the shoot button drive the AmmoGun, and the other buttons fire secondary
 * shots, work the shield, interact and use flasks. Locks are string IDs in a set, added by doors,
 * flasks and death; OnUnlock fires only when the set empties. Money and lives sit in a PlayerState
 * loaded from SaveManager and saved on each change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using Dandara.Inventory;
using PlatformerAction = RewiredConsts.Action;

/// <summary>
/// Dandara herself: turns the player's Rewired input into the parts beside it (aim and jump through the Jumper,
/// shots through the AmmoGun, interactions with the IInteractable in reach, flasks through the inventory) and holds
/// the money, the lives, the locks and the player's events. Lives on the "Player"-tagged object and stays across rooms.
/// </summary>
[RequireComponent(typeof(Jumper))]
public class PlayerController : MonoBehaviour
{
    #region Events
    public delegate void DelPlayerEvent();
    public delegate void DelPlayerLockEvent(string lockID);
    public delegate void DelPlayerMoneyEvent(int money);
    public delegate void DelPlayerInteractEvent(IInteractable interactable);
    public delegate void DelPlayerAimEvent(Vector2 direction, float force);

    public event DelPlayerLockEvent OnLock;
    public event DelPlayerEvent OnUnlock;
    public event DelPlayerEvent OnAnyMovementOrAttack;
    public event DelPlayerMoneyEvent OnMoneyChange;
    public event DelPlayerInteractEvent OnInteract;
    public event DelPlayerEvent OnInteractableUpdated;
    public event DelPlayerEvent OnRestoredPlayer;
    public event DelPlayerEvent OnStartExchangingMoney;
    public event DelPlayerEvent OnFinishExchangingMoney;
    public event DelPlayerAimEvent OnUpdateJumpInput;
    public event DelPlayerAimEvent OnUpdateNoJumpInput;
    public event DelPlayerEvent OnUpdateJumpInputStop;
    #endregion

    #region State
    [Serializable]
    public struct PlayerState
    {
        public int money;
        public int lives;
    }

    /// <summary>
    /// Key the PlayerState is stored under in SaveManager.
    /// </summary>
    public const string SAVE_ID_PLAYER_STATE = "PlayerController.PlayerState";
    /// <summary>
    /// Lock IDs go into a HashSet, so locking the same ID twice still needs only one Unlock to free
    /// it.
    /// </summary>
    private const string LOCK_DOOR = "Door";
    private const string LOCK_FLASK = "Flask";
    private const string LOCK_DEATH = "Death";
    private const string LOCK_GAME_START = "GameStart";
    #endregion

    #region Variables
    [Header("Input")]
    [SerializeField]
    private int _rewiredPlayerId = RewiredConsts.Player.Player0;
    [Tooltip("Aim inputs shorter than this are no aim at all.")]
    [SerializeField]
    private float _inputDeadZone = 0.2f;

    [Header("Interaction")]
    [Tooltip("Half-angle (degrees) around the player's up where releasing the jump aim interacts instead of jumping.")]
    [SerializeField]
    private float _interactAngle = 30f;
    [Tooltip("Extra half-angle where the interact icon already shows the interaction is being aimed.")]
    [SerializeField]
    private float _interactFeedbackAngleMargin = 15f;

    [Header("Flasks")]
    [SerializeField]
    private int _healthFlaskHeal = 2;
    [SerializeField]
    private float _manaFlaskAmmo = 12f;

    [Header("Money and lives")]
    [SerializeField]
    private int _startingLives = 0;
    [SerializeField]
    private int _richMoney = 99999;

    [Header("Parts")]
    public SpriteVanish spriteVanish;
    public InventoryManager inventoryManager;

    private Jumper _jumper;
    private HealthContainer _health;
    private AmmoGun _gun;
    private PlayerWeapons _weapons;
    private DandaraFeedback _feedback;
    private FlaskController _flask;
    private ShieldController _shield;
    private ParryController _parry;
    private Player _rewiredPlayer;

    /// <summary>
    /// Money and lives; each change goes through SaveState so the save mirrors it.
    /// </summary>
    private PlayerState _state;
    private readonly HashSet<string> _locks = new HashSet<string>();

    private IInteractable _interactable;
    /// <summary>
    /// Door being entered or left: set by StartDoorEnter or StartLeaveDoor, cleared by EnteredDoor
    /// or LeaveDoorIsClosed.
    /// </summary>
    private Door _door;
    /// <summary>
    /// Set on the first death and cleared on the next black screen, so repeated OnDie calls in
    /// between are ignored.
    /// </summary>
    private bool _dead;

    /// <summary>
    /// Last aim above the dead zone; a release reads these because by then the stick is back inside
    /// the dead zone.
    /// </summary>
    private bool _jumpInputActive;
    private Vector2 _jumpInputDirection;
    private float _jumpInputForce;
    private bool _shootInputActive;
    /// <summary>
    /// Starts at Vector2.up, so holding Shoot before ever aiming aims the gun along it.
    /// </summary>
    private Vector2 _lastShootDirection = Vector2.up;
    #endregion

    #region Parts
    public Player RewiredPlayer
    {
        get
        {
            if (_rewiredPlayer == null)
                _rewiredPlayer = ReInput.players.GetPlayer(_rewiredPlayerId);
            return _rewiredPlayer;
        }
    }

    /// <summary>
    /// Looked up on first use; it may stay null without a HealthContainer, which is why OnEnable
    /// and OnDisable check it.
    /// </summary>
    public HealthContainer Health
    {
        get
        {
            if (_health == null)
                _health = GetComponent<HealthContainer>();
            return _health;
        }
    }

    public AmmoGun Gun
    {
        get
        {
            if (_gun == null)
                _gun = GetComponentInChildren<AmmoGun>();
            return _gun;
        }
    }

    public PlayerWeapons Weapons
    {
        get
        {
            if (_weapons == null)
                _weapons = GetComponentInChildren<PlayerWeapons>();
            return _weapons;
        }
    }
    #endregion

    #region Unity
    private void Awake()
    {
        // Parts are cached before LoadState; shield, parry, feedback and flask may be missing and
        // are null-checked where used.
        _jumper = GetComponent<Jumper>();
        _feedback = GetComponentInChildren<DandaraFeedback>();
        _flask = GetComponentInChildren<FlaskController>();
        _shield = GetComponent<ShieldController>();
        _parry = GetComponent<ParryController>();
        if (inventoryManager == null)
            inventoryManager = GetComponentInChildren<InventoryManager>();
        if (spriteVanish == null)
            spriteVanish = GetComponentInChildren<SpriteVanish>();

        LoadState();
        DontDestroyOnLoad(gameObject);
    }

    // Placed on a surface in the scene (not through a spawn point): stand on it.
    private void Start()
    {
        if (!_jumper.IsGrounded())
            _jumper.Teleport(transform.position, transform.rotation);
    }

    private void OnEnable()
    {
        if (Health != null)
            Health.OnDie += OnPlayerDie;
        // A static event: OnDisable removes this handler so the event stops calling a disabled
        // player.
        ScreenTransitionManager.OnTransitionBlackScreen += OnTransitionBlackScreen;
    }

    private void OnDisable()
    {
        if (Health != null)
            Health.OnDie -= OnPlayerDie;
        ScreenTransitionManager.OnTransitionBlackScreen -= OnTransitionBlackScreen;
    }

    private void Update()
    {
        // Under a lock no input is read at all; Lock with stopMoving or stopShooting is what
        // clears half-finished aims.
        if (IsLocked())
            return;

        UpdateJumpInput();
        UpdateShootInput();
        UpdateActionButtons();
    }
    #endregion

    #region Input
    private bool ReadAim(int horizontalAction, int verticalAction, out Vector2 direction, out float force)
    {
        // Example: axes (0.3, 0.4) give force 0.5 and direction (0.6, 0.8), above the 0.2 dead
        // zone; (1, 1) is clamped to force 1; (0.1, 0.1) gives about 0.14 and returns false,
        // though direction is still set.
        Vector2 input = new Vector2(RewiredPlayer.GetAxis(horizontalAction), RewiredPlayer.GetAxis(verticalAction));
        force = Mathf.Clamp01(input.magnitude);
        direction = force > 0f ? input.normalized : Vector2.zero;
        return force > _inputDeadZone;
    }

    private void UpdateJumpInput()
    {
        Vector2 direction;
        float force;
        bool aiming = ReadAim(PlatformerAction.JumpAimHorizontal, PlatformerAction.JumpAimVertical, out direction, out force);

        if (aiming)
        {
            _jumpInputActive = true;
            _jumpInputDirection = direction;
            _jumpInputForce = force;

            // While the Jumper is mid-jump the aim is only reported through OnUpdateNoJumpInput,
            // never handed to the Jumper.
            if (!_jumper.IsMoving())
            {
                if (_jumper.IsAiming())
                    _jumper.UpdateAim(direction, force);
                else
                    _jumper.StartAim(direction, force);

                if (OnUpdateJumpInput != null)
                    OnUpdateJumpInput(direction, force);
            }
            else if (OnUpdateNoJumpInput != null)
            {
                OnUpdateNoJumpInput(direction, force);
            }

            // Pressing Jump releases at once while the stick is still held, instead of waiting for
            // the stick to return.
            if (RewiredPlayer.GetButtonDown(PlatformerAction.Jump))
                ReleaseJumpInput();
        }
        else if (_jumpInputActive)
        {
            // The stick dropped below the dead zone after aiming: release using the stored aim.
            ReleaseJumpInput();
        }
    }

    // Releasing the aim jumps to the target it shows; with no target, aiming at the interactable in reach interacts.
    private void ReleaseJumpInput()
    {
        Vector2 direction = _jumpInputDirection;
        float force = _jumpInputForce;
        // Cleared before the jump, so one aim is never released twice on later frames.
        _jumpInputActive = false;

        // Only a failed jump may interact. With the default 30°, an aim 25° from the player's up
        // interacts when CanInteract holds, and one at 35° does nothing.
        bool jumped = _jumper.JumpAttempt(direction, force);
        if (OnUpdateJumpInputStop != null)
            OnUpdateJumpInputStop();

        if (jumped)
        {
            AnyMovementOrAttack();
        }
        else if (CanInteract() && IsOnInteractAngle(direction, true))
        {
            Interact();
        }
    }

    private void UpdateShootInput()
    {
        Vector2 direction;
        float force;
        bool aiming = ReadAim(PlatformerAction.ShootAimHorizontal, PlatformerAction.ShootAimVertical, out direction, out force);
        bool held = RewiredPlayer.GetButton(PlatformerAction.Shoot);

        // Holding Shoot with no aim fires at full force along the last aim direction.
        if (aiming || held)
        {
            if (aiming)
                _lastShootDirection = direction;
            else
                force = 1f;

            Gun.SetAim(_lastShootDirection, force);
            // Only the first frame of a shooting input starts aiming and firing and counts as
            // movement; later frames just update the aim.
            if (!_shootInputActive)
            {
                _shootInputActive = true;
                Gun.StartAiming();
                Gun.StartFiring();
                AnyMovementOrAttack();
            }
        }
        else if (_shootInputActive)
        {
            // Letting go passes true to StopAiming; a lock passes false instead.
            StopShooting(true);
        }
    }

    private void StopShooting(bool shoot)
    {
        _shootInputActive = false;
        Gun.StopAiming(shoot);
    }

    private void UpdateActionButtons()
    {
        if (RewiredPlayer.GetButtonDown(PlatformerAction.ShootSecondary))
        {
            Vector2 direction;
            float force;
            // The secondary shot takes the current aim only beyond the dead zone and otherwise the
            // last direction, always at force 1. It counts as movement only if the gun reports a
            // shot.
            if (ReadAim(PlatformerAction.ShootAimHorizontal, PlatformerAction.ShootAimVertical, out direction, out force))
                _lastShootDirection = direction;
            Gun.SetAim(_lastShootDirection, 1f);
            if (Gun.ShootSecondaryShot())
                AnyMovementOrAttack();
        }

        if (RewiredPlayer.GetButtonDown(PlatformerAction.Shield))
        {
            if (_parry != null && !_parry.IsParryLocked())
                _parry.ReleaseParry();
            if (_shield != null)
                _shield.HoldParry();
        }
        else if (RewiredPlayer.GetButtonUp(PlatformerAction.Shield) && _shield != null)
        {
            _shield.ReleaseParry();
        }

        if (RewiredPlayer.GetButtonDown(PlatformerAction.Interact) && CanInteract())
            Interact();

        // With both flask buttons pressed in one frame, only the health flask is used.
        if (RewiredPlayer.GetButtonDown(PlatformerAction.HealthFlask))
            UseFlaskItem(FlaskController.FlaskType.HealthFlask);
        else if (RewiredPlayer.GetButtonDown(PlatformerAction.ManaFlask))
            UseFlaskItem(FlaskController.FlaskType.ManaFlask);
    }

    private void AnyMovementOrAttack()
    {
        if (OnAnyMovementOrAttack != null)
            OnAnyMovementOrAttack();
    }
    #endregion

    #region Lock
    public void Lock(string lockID, bool stopMoving, bool stopShooting = true)
    {
        _locks.Add(lockID);

        // Stopping movement drops the stored jump aim and the Jumper's aim, so the old aim is not
        // released when the lock lifts.
        if (stopMoving)
        {
            _jumpInputActive = false;
            _jumper.StopAim();
            if (OnUpdateJumpInputStop != null)
                OnUpdateJumpInputStop();
        }
        // Shooting is cut without the letting-go flag, and an active shield is released.
        if (stopShooting && _shootInputActive)
        {
            StopShooting(false);
        }
        if (stopShooting && _shield != null && _shield.IsDefending)
        {
            _shield.ReleaseParry();
        }

        // Fires on every call, even for an ID already held.
        if (OnLock != null)
            OnLock(lockID);
    }

    public void Unlock(string lockID)
    {
        // Unknown IDs are ignored. Example: with Door and Flask held, Unlock(Door) leaves one lock
        // and fires nothing; Unlock(Flask) empties the set and fires OnUnlock.
        if (!_locks.Remove(lockID))
            return;

        if (_locks.Count == 0 && OnUnlock != null)
            OnUnlock();
    }

    public bool IsLocked()
    {
        return _locks.Count > 0;
    }

    // The camp menu opens and closes her money exchange (DandaraFeedback has her meditate meanwhile).
    public void SetExchangingMoney(bool exchanging)
    {
        DelPlayerEvent exchangeEvent = exchanging ? OnStartExchangingMoney : OnFinishExchangingMoney;
        if (exchangeEvent != null)
            exchangeEvent();
    }
    #endregion

    #region Interaction
    private void OnTriggerEnter2D(Collider2D other)
    {
        // A newly touched interactable replaces the current one even if the old one is still in
        // reach; touching the current one again does nothing.
        IInteractable interactable = other.GetComponent<IInteractable>();
        if (interactable == null || interactable == _interactable)
            return;

        SetInteractable(interactable);
        interactable.TouchedFeedback();
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        IInteractable interactable = other.GetComponent<IInteractable>();
        // Leaving an interactable other than the current one changes nothing, so an older
        // trigger's exit cannot clear a newer one.
        if (interactable == null || interactable != _interactable)
            return;

        interactable.UntouchedFeedback();
        SetInteractable(null);
    }

    private void OnInteractableDisabled(IInteractable interactable)
    {
        if (interactable == _interactable)
            SetInteractable(null);
    }

    private void SetInteractable(IInteractable interactable)
    {
        // Unsubscribes from the old interactable before switching, so only the current one's
        // OnDisabled can clear it.
        if (_interactable != null)
            _interactable.OnDisabled -= OnInteractableDisabled;

        _interactable = interactable;

        if (_interactable != null)
            _interactable.OnDisabled += OnInteractableDisabled;

        if (OnInteractableUpdated != null)
            OnInteractableUpdated();
    }

    public IInteractable GetInteractable()
    {
        return _interactable;
    }

    public bool CanInteract()
    {
        // Equals(null) catches a destroyed Unity object behind the interface, which the reference
        // check alone misses.
        return _interactable != null && !_interactable.Equals(null) && _interactable.CanInteract();
    }

    /// <summary>
    /// Whether an aim in this direction points at the interaction (the player's up).
    /// Releasing needs the exact angle; the feedback already shows within a margin around it.
    /// </summary>
    public bool IsOnInteractAngle(Vector2 direction, bool releasing)
    {
        if (direction.sqrMagnitude <= 0f)
            return false;
        // Defaults: releasing needs 30° or less from transform.up, and the feedback shows up to
        // 45°, so an aim at 40° shows the icon but does not interact.
        float angle = releasing ? _interactAngle : _interactAngle + _interactFeedbackAngleMargin;
        return Vector2.Angle(transform.up, direction) <= angle;
    }

    private void Interact()
    {
        // Ignored while airborne or moving, even when CanInteract is true.
        if (!_jumper.IsGrounded() || _jumper.IsMoving())
            return;

        IInteractable interactable = _interactable;
        // Order: the feedback first, then the OnInteract listeners, then the interactable acts
        // with this player.
        interactable.PreInteractFeedback(1f);
        if (OnInteract != null)
            OnInteract(interactable);

        interactable.Interact(this);
    }

    public void InteractAnimationCallback()
    {
        if (_interactable != null && !_interactable.Equals(null))
            _interactable.InteractAnimationCallback();
    }
    #endregion

    #region Doors
    /// <summary>
    /// Entering goes StartDoorEnter, EnterDoorIsOpen, EnteredDoor; leaving goes StartLeaveDoor,
    /// LeaveDoorIsOpen, LeftDoor, LeaveDoorIsClosed. Both hold the door lock, and in this class
    /// only LeaveDoorIsClosed removes it.
    /// </summary>
    public void StartDoorEnter(Door door)
    {
        _door = door;
        Lock(LOCK_DOOR, true, true);
        if (_feedback != null)
            _feedback.DoorEnterPrepare();
    }

    public void EnterDoorIsOpen()
    {
        if (_feedback != null)
            _feedback.DoorEnter();
    }

    // Animation end of going through the door: the door changes the room.
    public void EnteredDoor()
    {
        Door door = _door;
        // Read and cleared first, so PlayerEntered runs with _door already null.
        _door = null;
        KeepThroughRoomChange();
        if (door != null)
            door.PlayerEntered();
    }

    public void StartLeaveDoor(Door door)
    {
        _door = door;
        Lock(LOCK_DOOR, true, true);
        if (_feedback != null)
            _feedback.DoorLeavePrepare();
    }

    public void LeaveDoorIsOpen()
    {
        if (_feedback != null)
            _feedback.DoorLeave();
    }

    // Animation end of stepping out of the door: the door closes behind.
    public void LeftDoor()
    {
        if (_feedback != null)
            _feedback.DoorLeaveStep();
        if (_door != null)
            _door.PlayerLeft();
    }

    public void LeaveDoorIsClosed()
    {
        _door = null;
        Unlock(LOCK_DOOR);
    }

    // The room is about to be replaced: leave its platforms so the player is not unloaded with them.
    public void KeepThroughRoomChange()
    {
        _jumper.StopMoving();
        _jumper.RemoveFromGround();
        DontDestroyOnLoad(gameObject);
    }

    // The new room is loaded behind the black screen: appear at its spawn point.
    private void OnTransitionBlackScreen(string newSceneName)
    {
        KeepThroughRoomChange();
        if (_feedback != null)
            _feedback.OnChangeScene();

        // The first spawn point found that claims the right to spawn places the Jumper; with none,
        // she stays where she is.
        foreach (SpawnPoint spawnPoint in FindObjectsOfType<SpawnPoint>())
        {
            if (spawnPoint.CheckForRightToSpawn())
            {
                spawnPoint.Spawn(_jumper);
                break;
            }
        }

        // A death is undone only here: her status is restored and the death lock lifted behind the
        // black screen. The game-start lock is released every time, and Unlock ignores it when it
        // is not held.
        if (_dead)
        {
            _dead = false;
            RestoreStatus();
            Unlock(LOCK_DEATH);
        }
        Unlock(LOCK_GAME_START);
    }
    #endregion

    #region Movement
    public void Fluctuate()
    {
        _jumper.Fluctuate();
    }

    public void ExpellFromGround(float speed)
    {
        _jumper.Fluctuate(true, speed);
    }

    public void StopRigidbody()
    {
        _jumper.StopRigidbody();
    }

    public void WakeUp()
    {
        if (_feedback != null)
            _feedback.WakeUp();
    }
    #endregion

    #region Ammo and weapons
    public bool HasAmmo()
    {
        return Gun.HasAmmo();
    }

    public void TakeAmmo(float amount)
    {
        Gun.TakeAmmo(amount);
    }

    public void RefillAmmo(float amount)
    {
        Gun.RefillAmmo(amount);
    }

    public void LevelUpWeapon()
    {
        // Each level changes the gun's maximum ammo by one.
        Gun.IncreaseMaxAmmo(1);
    }

    public void LevelDownWeapon()
    {
        Gun.IncreaseMaxAmmo(-1);
    }
    #endregion

    #region Flask
    private void UseFlaskItem(FlaskController.FlaskType type)
    {
        if (inventoryManager == null)
            return;
        // Uses the first flask item of that type on the inventory object; with none, nothing
        // happens.
        foreach (InventoryItemFlask item in inventoryManager.GetComponents<InventoryItemFlask>())
        {
            if (item.flaskType == type)
            {
                item.UseItem();
                return;
            }
        }
    }

    public bool CanUseFlask()
    {
        // Being locked refuses a flask, so a second flask is refused while the flask lock is held.
        return _flask != null && !IsLocked() && _jumper.IsGrounded() && !_jumper.IsMoving();
    }

    public bool UseFlask(FlaskController.FlaskType type)
    {
        if (!CanUseFlask())
            return false;

        // The flask lock holds from here until EndedFlaskAnimation.
        Lock(LOCK_FLASK, true, true);
        _flask.StartFlaskAnimation(type);
        return true;
    }

    public void FlaskEffect(FlaskController.FlaskType type)
    {
        // Defaults: a health flask heals 2, and a mana flask refills 12 ammo.
        if (type == FlaskController.FlaskType.HealthFlask)
            Health.Change(_healthFlaskHeal, HealthEffectType.Heal);
        else
            Gun.RefillAmmo(_manaFlaskAmmo);
    }

    public void EndedFlaskAnimation()
    {
        Unlock(LOCK_FLASK);
    }
    #endregion

    #region Money
    public int GetCurrentMoney()
    {
        return _state.money;
    }

    public int AddMoney(int amount)
    {
        // Negative amounts lower money; SetMoney clamps at zero, so 50 plus -80 gives 0.
        SetMoney(_state.money + amount);
        return _state.money;
    }

    public bool SpendMoney(int amount)
    {
        // Spending more than is held fails and changes nothing: with 50 held, spending 80 returns
        // false.
        if (amount > _state.money)
            return false;
        SetMoney(_state.money - amount);
        return true;
    }

    public void LoseAllMoney()
    {
        SetMoney(0);
    }

    public void MakeDandaraRich()
    {
        AddMoney(_richMoney);
    }

    private void SetMoney(int money)
    {
        // Each change is saved at once and announced with the clamped value.
        _state.money = Mathf.Max(0, money);
        SaveState();
        if (OnMoneyChange != null)
            OnMoneyChange(_state.money);
    }
    #endregion

    #region Health, death and lives
    public void MakeDandaraInvincible()
    {
        Health.SetInvincibleForever(true);
    }

    private void OnPlayerDie(HealthEffectType type, IHealthContainer health)
    {
        if (_dead)
            return;
        _dead = true;
        // Locks input and keeps her through the coming room change; lives are not spent here.
        Lock(LOCK_DEATH, true, true);
        KeepThroughRoomChange();

        GameManager gameManager = PersistentSingleton<GameManager>.instance;
        if (gameManager != null)
            gameManager.PlayerDied(_state.lives > 0);
    }

    public void ConsumeLife()
    {
        // Stops at zero but saves either way.
        if (_state.lives > 0)
            _state.lives--;
        SaveState();
    }

    /// <summary>Health, ammo and flasks back to full (rest at a camp, cheats, after dying).</summary>
    public void RestoreStatus()
    {
        // Health, gun and flasks are refilled and the Jumper's aim is dropped, all before
        // OnRestoredPlayer fires.
        Health.ResetState();
        Gun.ResetState();
        if (inventoryManager != null)
            inventoryManager.RefillAllToMax();
        _jumper.StopAim();

        if (OnRestoredPlayer != null)
            OnRestoredPlayer();
    }

    /// <summary>Forgets the saved money and lives, as a death in the story does.</summary>
    public void DeleteCurrentStateForDeath()
    {
        // Money goes to 0 and lives back to _startingLives; OnMoneyChange fires directly since
        // SetMoney is bypassed.
        _state = NewState();
        SaveState();
        if (OnMoneyChange != null)
            OnMoneyChange(_state.money);
    }
    #endregion

    #region Save
    private PlayerState NewState()
    {
        return new PlayerState { money = 0, lives = _startingLives };
    }

    private void LoadState()
    {
        SaveManager save = PersistentSingleton<SaveManager>.instance;
        // Without a SaveManager or a saved entry the state starts new; without a SaveManager,
        // SaveState then does nothing and changes stay only in memory.
        if (save != null && save.Has(SAVE_ID_PLAYER_STATE))
            _state = (PlayerState)save.Get(SAVE_ID_PLAYER_STATE);
        else
            _state = NewState();
    }

    private void SaveState()
    {
        SaveManager save = PersistentSingleton<SaveManager>.instance;
        if (save != null)
            save.Set(SAVE_ID_PLAYER_STATE, _state);
    }
    #endregion
}
