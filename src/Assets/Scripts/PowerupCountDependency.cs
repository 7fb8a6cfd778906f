/*
 * Turns a set of Switchables, GameObjects and Behaviours on or off depending on whether a
 * powerup's current count has reached minPowerupCount. Awake fetches the powerup from
 * PowerupManager and subscribes to its onPowerupUnlock event, and OnDestroy unsubscribes. The
 * state is applied again on every enable and on every unlock event, whichever powerup raised that
 * event. When onWhenEvent is false the logic is inverted, so the targets stay on while the count
 * is below the minimum.
 */
using UnityEngine;

// Same as Dependency, but for the count of a powerup
public class PowerupCountDependency : MonoBehaviour
{
    public StoryEvent powerupEvent;
    public Switchable[] switchables;
    public GameObject[] objs;
    public Behaviour[] behaviours;
    public bool onWhenEvent = true;
    public int minPowerupCount = 1;
    /// <summary>
    /// This stays null when no PowerupManager exists at Awake, and IsUnlocked then always returns
    /// false.
    /// </summary>
    Powerup _powerup;

    void UpdateStatus(bool on)
    {
        foreach (Switchable switchable in switchables)
        {
            if (on)
            {
                switchable.TurnOn();
            }
            else
            {
                switchable.TurnOff();
            }
        }
        foreach (GameObject go in objs)
        {
            go.SetActive(on);
        }
        foreach (Behaviour behaviour in behaviours)
        {
            behaviour.enabled = on;
        }
    }

    public void Awake()
    {
        if (PersistentSingleton<PowerupManager>.instance != null)
        {
            _powerup = PersistentSingleton<PowerupManager>.instance.GetPowerup(powerupEvent);
            PersistentSingleton<PowerupManager>.instance.onPowerupUnlock += OnPowerupUnlocked;
        }
    }

    public void OnDestroy()
    {
        if (PersistentSingleton<PowerupManager>.instance != null)
        {
            PersistentSingleton<PowerupManager>.instance.onPowerupUnlock -= OnPowerupUnlocked;
        }
    }

    public void OnEnable()
    {
        // For example, with onWhenEvent true, minPowerupCount 2 and a count of 1, every target is
        // turned off. With onWhenEvent false, the same count turns them on.
        UpdateStatus(IsUnlocked() ? onWhenEvent : !onWhenEvent);
    }

    void OnPowerupUnlocked(StoryEvent e, int count)
    {
        UpdateStatus(IsUnlocked() ? onWhenEvent : !onWhenEvent);
    }

    public bool IsUnlocked()
    {
        if (_powerup != null && _powerup.CurrentCount() >= minPowerupCount) return true;
        return false;
    }
}
