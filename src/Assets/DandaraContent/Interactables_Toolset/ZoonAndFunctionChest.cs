/*
 * Chest whose opening goes through the PowerupManager along with its zoom controller, unique ID
 * and OnUseChest as the callback. The powerup tied to savingStoryEvent also decides whether the
 * chest counts as used.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(DramaticZoomController))]
public class ZoomAndFunctionChest : ChestInteractable
{

    private DramaticZoomController zoomInto;


    [Header("The function")]
    public UnityEvent toDo;
    public SoundEffect sfx_onOpenChest;
    public StoryEvent savingStoryEvent;
    private Powerup _powerup;


    protected virtual void Awake()
    {
        zoomInto = GetComponentInChildren<DramaticZoomController>();
        // Needs the PowerupManager instance to exist when Awake runs.
        _powerup = PersistentSingleton<PowerupManager>.instance.GetPowerup(savingStoryEvent);
    }

    protected override void OnInteractWithChest()
    {
        PersistentSingleton<PowerupManager>.instance.TryUnlockCustomShow(_powerup, GetUniqueID(), zoomInto, OnUseChest);
    }
    protected virtual void UseInteractable()
    {
        this.InteractAnimationCallback();
    }
    /// <summary>
    /// Used once the powerup can no longer be unlocked for this chest's ID; with no matching
    /// powerup it never counts as used.
    /// </summary>
    protected override bool IsUsed()
    {
        if (_powerup != null)
        {
            return !_powerup.CanUnlock(GetUniqueID());
        }
        return false;
    }

    protected override void OnUseChest()
    {
        toDo.Invoke();
        sfx_onOpenChest.PlaySound(transform);
    }
}
