/*
 * Asset listing weapons; GetCharacter returns the first weapon whose story event matches, or null.
 */
using UnityEngine;

public class AvailableWeaponSet : ScriptableObject {
    public PlayerWeapons.Weapon[] weapons;

    public PlayerWeapons.Weapon GetCharacter(StoryEvent e) {
        foreach (PlayerWeapons.Weapon w in weapons) {
            if (w.character.storyEvent == e) return w;
        }
        return null;
    }
}
