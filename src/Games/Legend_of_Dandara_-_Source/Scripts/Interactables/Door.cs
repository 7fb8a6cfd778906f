/*
 * A SpawnPoint that is also an interactable door, used both for entering another scene and for
 * arriving from one. When entering, Interact starts the player's door entry and opens the skin;
 * when the "Opening" state exits, the entering player is told, and PlayerEntered changes room
 * through GameManager. When arriving, Spawn hands the player to the door and opens it once the
 * scene is visible; PlayerLeft closes it, and the exit of the "Closing" state releases the leaving
 * player. Locked doors play an optional dialogue instead.
 */
using UnityEngine;

public class Door : SpawnPoint, IInteractable
{
    // Events ---------------------------------------------------------
    public event DelSpawnPointEvent OnInteractWithDoor;
    public event DelSpawnPointEvent OnPlayerEnteredDoor;

    // Door Stuff --------------------------------------------
    [Header("Door Stuff")]
    public StoryEvent unlockedIfEvent;
    public Animator skin;

    public SoundEffect doorOpeningSFX;
    public SoundEffect doorClosingSFX;
    public SoundEffect doorClosedSFX;

    public Sprite interactIcon;

    /// <summary>
    /// When set to something other than None, this ID is passed to ChangeRoom instead of the door's
    /// own spawnID.
    /// </summary>
    public SpawnID fakeSpawnID; // used when you want to fake a door spawn id

    // Internal fazes
    private CheckStateBehaviour _stateBehaviour;
    private PlayerController _enteringPlayer;
    private PlayerController _leavingPlayer;
    private DialogueSystem.DialogueController _lockedDoorDialogue;

    // Public settings --------------------------------------
    public bool save = true;
    [SerializeField, SceneInfo]
    public string _fakeCurrentScene = string.Empty;

    [Header("- Other Side Setup -")]
    [SerializeField, SceneInfo]
    public string _otherSideScene = string.Empty;

    // Events ---------------------------------------------------------
    public event DelInteractableEvent OnDisabled;

    public override bool CheckForRightToSpawn()
    {
        // Spawning here requires arriving from _otherSideScene, plus either the base check or the
        // absence of any current spawn point.
        return (base.CheckForRightToSpawn() || PersistentSingleton<GameManager>.instance.GetCurrentSpawnPoint() == SpawnID.None) &&
            PersistentSingleton<GameManager>.instance.GetLastScene() == _otherSideScene;
    }

    public bool IsUnlocked()
    {
        return PersistentSingleton<StoryManager>.instance.GetEvent(unlockedIfEvent);
    }

    protected virtual void OnDisable()
    {
        if (OnDisabled != null)
            OnDisabled(this);
    }

    public void Start()
    {
        // Before the game has started, Start returns early, so the lock animation, the locked-door
        // dialogue and the animator state listeners are all left unset.
        if (!GameManager.gameHasStarted) return;

        if (IsUnlocked())
            AnimationUnlock();
        else
            AnimationLock();

        _lockedDoorDialogue = GetComponent<DialogueSystem.DialogueController>();

        if (skin != null)
        {
            _stateBehaviour = skin.GetBehaviour<CheckStateBehaviour>();
            if (_stateBehaviour != null)
            {
                // Listeners fire on the animator's state events; both handlers act only on OnExit,
                // when the open or close animation has finished.
                _stateBehaviour.AddEventListener("Opening", StateOpenChanged);
                _stateBehaviour.AddEventListener("Closing", StateClosedChanged);
            }
        }
    }

    public void Interact(PlayerController player)
    {
        // While a player is entering or leaving through this door, further interactions are
        // ignored.
        if (_leavingPlayer != null || _enteringPlayer != null) // prevent double interactions.
            return;

        if (IsUnlocked())
        {
            // An empty destination is logged and the interaction stops before any player state is
            // touched.
            if (_otherSideScene == string.Empty)
            {
                Debug.LogError("No Scene to GO set!!");
                return;
            }

            _enteringPlayer = player;
            _enteringPlayer.StartDoorEnter(this);

            if (OnInteractWithDoor != null)
                OnInteractWithDoor(this);

            AnimationOpen();
        }
        else if (_lockedDoorDialogue != null)
        {
            _lockedDoorDialogue.Play();
        }
    }

    public void InteractAnimationCallback()
    { }

    private void StateOpenChanged(AnimatorStateEvent e)
    {
        if (e == AnimatorStateEvent.OnExit)
        {
            // The same "open" event serves both directions: whichever player reference is set gets
            // its callback.
            if (_enteringPlayer != null)
            {
                _enteringPlayer.EnterDoorIsOpen();
            }

            if (_leavingPlayer != null)
            {
                _leavingPlayer.LeaveDoorIsOpen();
            }
        }
    }

    public void PlayerEntered()
    {
        // Clearing _enteringPlayer here lets the door accept interactions again.
        _enteringPlayer = null;

        if (OnPlayerEnteredDoor != null)
            OnPlayerEnteredDoor(this);

        if (_fakeCurrentScene == string.Empty)
        {
            PersistentSingleton<GameManager>.instance.ChangeRoom(_otherSideScene, fakeSpawnID == SpawnID.None ? spawnID : fakeSpawnID, ScreenTransitionManager.TransitionStyle.Door, save);
        }
        else
        {
            PersistentSingleton<GameManager>.instance.ChangeRoom(_fakeCurrentScene, _otherSideScene, fakeSpawnID == SpawnID.None ? spawnID : fakeSpawnID, ScreenTransitionManager.TransitionStyle.Door, save);
        }
    }

    public override void Spawn(Platformer platformer)
    {
        base.Spawn(platformer);

        _leavingPlayer = platformer.GetComponent<PlayerController>();
        if (_leavingPlayer != null)
        {
            _leavingPlayer.StartLeaveDoor(this);
        }

        // The door opens only once GameManager reports the scene visible, not at spawn time.
        PersistentSingleton<GameManager>.instance.OnSceneVisible += AnimationOpen;
    }

    public void PlayerLeft()
    {
        AnimationClose();

    }

    private void StateClosedChanged(AnimatorStateEvent e)
    {
        if (e == AnimatorStateEvent.OnExit)
        {
            // doorClosedSFX plays on every exit of the "Closing" state, even with no leaving
            // player.
            doorClosedSFX.PlaySound(transform);

            if (_leavingPlayer != null)
            {
                _leavingPlayer.LeaveDoorIsClosed();
                _leavingPlayer = null;
            }
        }
    }

    public void TouchedFeedback()
    {
    }

    public void UntouchedFeedback()
    {
        if (_lockedDoorDialogue != null)
            _lockedDoorDialogue.Finish();
    }

    public void PreInteractFeedback(float amountOfFeedback)
    {
    }

    public Sprite GetInteractIcon()
    {
        if (interactIcon != null)
            return interactIcon;
        var hud = PersistentSingleton<HUDManager>.instance;
        if (hud != null)
            return hud.GetInteractIcon(HUDManager.InteractIconID.Door);

        return null;
    }

    public void AnimationOpen()
    {
        // The handler is removed before the skin check, so it runs at most once per Spawn even on
        // a door without a skin; removing a handler that was never added does nothing.
        PersistentSingleton<GameManager>.instance.OnSceneVisible -= AnimationOpen;

        if (!skin) return;

        doorOpeningSFX.PlaySound(transform);

        skin.SetBool("Open", true);
    }

    public void AnimationClose()
    {
        if (!skin) return;

        doorClosingSFX.PlaySound(transform);

        skin.SetBool("Open", false);
    }

    public void AnimationLock()
    {
        if (!skin) return;

        skin.SetTrigger("Lock");
    }

    public void AnimationUnlock()
    {
        if (!skin) return;

        skin.SetTrigger("Unlock");
    }

    public bool CanInteract()
    {
        // A locked door stays interactable only when it has a dialogue to play.
        return IsUnlocked() || _lockedDoorDialogue != null;
    }

    Transform IInteractable.transform
    {
        get
        {
            return transform;
        }
    }
}
