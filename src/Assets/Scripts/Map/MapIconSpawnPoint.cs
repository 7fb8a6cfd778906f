/*
 * Shows a map icon only once a teleport point in one of its room's scenes is known, and switches
 * it on while its room holds the base camp scene. Awake hides the object, listens for newly
 * discovered teleport points and checks those already available; the listener stays attached while
 * the object is inactive, which lets a later discovery reactivate it. Each activation runs
 * OnEnable, which sets the Switchable from the GameManager's base camp scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Switchable))]
public class MapIconSpawnPoint : MonoBehaviour
{
    public MapRoom room;

    private Switchable _switchable;

    private void Awake()
    {
        if (_switchable == null) {
            _switchable = GetComponent<Switchable>();
        }


        if (PersistentSingleton<TeleportPointManager>.instance != null) {
            PersistentSingleton<TeleportPointManager>.instance.onTeleportPointDiscovered.AddListener(CheckIfTeleportPointDiscoversThisIcon);
        }
        // Deactivating before the check means the icon is only shown when a known teleport point
        // belongs to this room.
        gameObject.SetActive(false);
        CheckForAllTeleportPoints();
    }

    private void OnDestroy()
    {
        if (PersistentSingleton<TeleportPointManager>.instance != null) {
            PersistentSingleton<TeleportPointManager>.instance.onTeleportPointDiscovered.RemoveListener(CheckIfTeleportPointDiscoversThisIcon);
        }
    }

    private void CheckForAllTeleportPoints()
    {
        IList<string> avaliableTeleportPoints = PersistentSingleton<TeleportPointManager>.instance.GetAvailablePoints();

        foreach (string name in avaliableTeleportPoints) {
            CheckIfTeleportPointDiscoversThisIcon(name);
        }
    }

    private void CheckIfTeleportPointDiscoversThisIcon(string sceneName)
    {
        if (room.HasScene(sceneName)) {
            gameObject.SetActive(true);
        }
    }

    #region Base Camp Spawn Point
    private void OnEnable()
    {
        BaseCampChanged();
    }


    private void BaseCampChanged()
    {
        // The switch is turned off when no GameManager exists.
        if (PersistentSingleton<GameManager>.instance != null && room.HasScene(PersistentSingleton<GameManager>.instance.GetBaseCampScene())) {
            _switchable.TurnOn();
        } else {
            _switchable.TurnOff();
        }
    }
    #endregion


}
