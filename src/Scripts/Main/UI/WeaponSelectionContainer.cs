/*
 * Each time it is enabled, it creates one button, as a child, for every weapon whose story event
 * is unlocked. addedWeapons ensures a weapon never gets a second button across repeated enables.
 */
using UnityEngine;
using System.Collections.Generic;
public class WeaponSelectionContainer : MonoBehaviour 
{
	public WeaponSelectButton buttonPrefab;
	private HashSet<StoryEvent> addedWeapons = new HashSet<StoryEvent>();

	void OnEnable()
	{
		foreach(var weapon in PersistentSingleton<GameManager>.instance.GetPlayer().Weapons.availableWeaponSet.weapons)
		{
			if(PersistentSingleton<StoryManager>.instance.GetEvent(weapon.character.storyEvent)
				&& !addedWeapons.Contains(weapon.character.storyEvent))
			{
				var w = Instantiate(buttonPrefab);
				w.transform.SetParent(transform);
				w.SetChar(weapon.character);
				// SetParent keeps world scale by default, which can leave an odd local scale under
				// a scaled UI parent, so the scale is reset to 1 here.
				w.transform.localScale = new Vector3(1, 1, 1);
				addedWeapons.Add(weapon.character.storyEvent);
			}
		}
	}
}
