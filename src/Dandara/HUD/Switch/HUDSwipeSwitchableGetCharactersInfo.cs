/*
 * Replaces the sibling HUDSwipeSwitchable's story gate in Awake with one entry for each active
 * CharacterInfoShow on or below this object, pairing its GameObject with its character's
 * storyEvent.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(HUDSwipeSwitchable))]
public class HUDSwipeSwitchableGetCharactersInfo : MonoBehaviour {
	private void Awake() {
		var menu = GetComponent<HUDSwipeSwitchable>();
		List<HUDSwipeSwitchable.ObjectAndStoryEventTuple> list;
		var characters = GetComponentsInChildren<CharacterInfoShow>();
		list = new List<HUDSwipeSwitchable.ObjectAndStoryEventTuple>(characters.Length);

		foreach (var character in characters) {
			list.Add(new HUDSwipeSwitchable.ObjectAndStoryEventTuple(){
				gameObject = character.gameObject,
				storyEventToOpen = character.character.storyEvent
			});
		}

		menu.onlyActivateableIfStory = list.ToArray();
	}
}
