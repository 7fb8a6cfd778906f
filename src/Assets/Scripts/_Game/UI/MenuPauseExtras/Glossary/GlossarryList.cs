/*
 * Builds the glossary. For each sublist it can append the player's available weapon characters and
 * every powerup character to the sublist's list, then spawns one info entry per character under
 * container.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlossarryList : MonoBehaviour
{
	[System.Serializable]
	public struct ClossarySublist
	{
		[TranslationID]
		public string sublistTitle;
		public bool addWeapons;
		public bool addPowerups;
		public List<DialogueSystem.DialogueCharacter> characters;
	}

	public List<GlossarryList.ClossarySublist> sublists;
	public CharacterInfoShow infoShowPrefab;
	public Transform container;

	void Start ()
	{
		foreach (var sublist in sublists)
		{
			if (sublist.addWeapons)
			{
				foreach (var item in PersistentSingleton<GameManager>.instance.GetPlayer().Weapons.availableWeaponSet.weapons)
				{
					// Appends to the sublist's own list, so the serialized characters come first,
					// then weapons, then powerups.
					sublist.characters.Add(item.character);
				}
			}
			if (sublist.addPowerups)
			{
				foreach (var item in PersistentSingleton<PowerupManager>.instance.GetPowerups())
				{
					sublist.characters.Add(item.character);
				}
			}
			foreach (var character in sublist.characters)
			{
				var list = Instantiate(infoShowPrefab);
				list.transform.SetParent(container);
				list.gameObject.SetActive(true);
				list.transform.localScale = new Vector3(1, 1, 1);
				list.SetCharacter(character);
			}
		}

	}
}
