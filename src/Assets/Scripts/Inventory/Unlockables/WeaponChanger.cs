/*
 * GiveWeapon adds the weapon tied to this character's story event to the current player, and does
 * nothing when no game manager exists.
 */
namespace Dandara.Inventory {
    using UnityEngine;

    public class WeaponChanger : CharacterInfoShow {

        public void GiveWeapon() {
            if (PersistentSingleton<GameManager>.instance) {
                PlayerController player = PersistentSingleton<GameManager>.instance.GetPlayer();
                player.Weapons.AddNewWeapon(character.storyEvent);
            }
        }
    }
}
