/*
 * Implementers are handed a DialogueCharacter through SetCharacter.
 */
using UnityEngine;
using DialogueSystem;

public interface ICharacterSetHandler
{
	void SetCharacter (DialogueCharacter c);
}
