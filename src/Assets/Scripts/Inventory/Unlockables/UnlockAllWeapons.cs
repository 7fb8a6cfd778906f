/*
 * Unlock marks each weapon's story event in the player's available set as unlocked and adds that
 * weapon to the player. The set is captured in Awake, so Unlock does nothing if no game manager or
 * player existed then, or if no story manager exists.
 */
namespace Dandara.Inventory {
    using UnityEngine;

    public class UnlockAllWeapons : MonoBehaviour {

        AvailableWeaponSet set = null;

        void Awake() {
            if (PersistentSingleton<GameManager>.instance) {
                PlayerController player = PersistentSingleton<GameManager>.instance.GetPlayer();
                if(player != null)
                    set = player.Weapons.availableWeaponSet;
            }
        }

        public void Unlock() {
            if (set == null || PersistentSingleton<StoryManager>.instance == null)
                return;
            foreach (PlayerWeapons.Weapon weapon in set.weapons) {
                PersistentSingleton<StoryManager>.instance.UnlockEvent(weapon.character.storyEvent);
                PersistentSingleton<GameManager>.instance.GetPlayer().Weapons.AddNewWeapon(weapon.character.storyEvent);
            }
        }
    }
}
