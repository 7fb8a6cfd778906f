/*
 * Serializable holder exposing a stored language code read-only through Value.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SupportedLanguage 
{
	[SerializeField]
	private string languageCode;

	public string Value{ get{ return languageCode; } }
}
