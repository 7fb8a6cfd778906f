/*
 * Keeps at most one weapon instance under the player, chosen by story event from the available
 * set. AddNewWeapon looks up the entry, unlocks the related powerup, replaces any current weapon
 * without reporting the removal, instantiates the prefab as a child, and reports the new
 * character. RemoveWeapon destroys the instance and reports null. HasAvailableWeapon asks the
 * story manager whether any listed weapon's event is set.
 */
using System;
using UnityEngine;

public class PlayerWeapons : MonoBehaviour {

    public delegate void DelWeaponChange(DialogueSystem.DialogueCharacter newStyle);

    [Serializable]
    public class Weapon {
        public DialogueSystem.DialogueCharacter character;
        public Transform weapon;
    }

    public event DelWeaponChange OnWeaponChange;

    public AvailableWeaponSet availableWeaponSet;
    /// <summary>
    /// Holds the spawned instance, not the prefab entry from the set.
    /// </summary>
    private Weapon _instantiatedWeapon = null;

    public Weapon CurrentEquippedWeapon {
        get { return _instantiatedWeapon; }
    }

    public StoryEvent CurrentEquippedWeaponStoryEvent {
        get {
            // StoryEvent.None when nothing is equipped.
            return _instantiatedWeapon != null ? _instantiatedWeapon.character.storyEvent : StoryEvent.None;
        }
    }

    public bool HasAvailableWeapon() {

        foreach (Weapon w in availableWeaponSet.weapons) {
            if (PersistentSingleton<StoryManager>.instance.GetEvent(w.character.storyEvent)) {
                return true;
            }
        }

        return false;
    }

    public void AddNewWeapon(StoryEvent weaponEvent) {

        Weapon t = GetCorrectPrefab(weaponEvent);
        // Unknown events leave the current weapon untouched.
        if (t == null) return;

        PersistentSingleton<PowerupManager>.instance.TryUnlockWithoutShow(PersistentSingleton<PowerupManager>.instance.GetPowerup(StoryEvent.PU_ManaWeapon), weaponEvent.ToString());

        // Quiet removal, so listeners see a single change, to the new character.
        RemoveWeapon(false);
        Transform inst = (Transform)Instantiate(t.weapon);
        inst.SetParent(transform);
        inst.gameObject.SetActive(true);

        _instantiatedWeapon = new Weapon() {
            character = t.character,
            weapon = inst
        };

        if (OnWeaponChange != null)
            OnWeaponChange(_instantiatedWeapon.character);
    }

    public void RemoveWeapon(bool reportChange = true) {
        if (_instantiatedWeapon == null) return;

        RemoveWeaponInstance(_instantiatedWeapon.weapon);

        _instantiatedWeapon = null;

        // Removal reports null so listeners can tell that nothing is equipped.
        if (reportChange && OnWeaponChange != null)
            OnWeaponChange(null);
    }

    private void RemoveWeaponInstance(Transform weaponInstance) {

        // Destroy happens at the end of the frame; unparenting first takes the instance out of the
        // hierarchy at once.
        weaponInstance.transform.SetParent(null);
        Destroy(weaponInstance.gameObject);
    }

    private Weapon GetCorrectPrefab(StoryEvent weapon) {

        foreach (Weapon w in availableWeaponSet.weapons) {
            if (w.character.storyEvent == weapon) {
                return w;
            }
        }

        return null;
    }

    private bool IsInstantiated(StoryEvent weapon) {
        // True only when a weapon is equipped and its event matches.
        return _instantiatedWeapon != null ? _instantiatedWeapon.character.storyEvent == weapon: false;
    }
}
