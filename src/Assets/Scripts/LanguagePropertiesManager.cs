/*
 * Chooses a font and size ratio for the current language. OnEnable subscribes to the language
 * manager's change event and computes the format for the loaded culture. Each change recomputes
 * it, and GetTextFormatNeeded hands it to callers.
 */
using System;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;

public class LanguagePropertiesManager : PersistentSingleton<LanguagePropertiesManager>
{
	[Serializable]
	public class TextFormat
	{
		public Font font;
		public float sizeRatio = 1;
	}

	[Serializable]
	public class LanguageTextFormat
	{
		public SupportedLanguage languageToApply;
		public TextFormat textFormat;
	}

	public List<LanguageTextFormat> languageTextFormats;
	public TextFormat defaultTextFormat;
	
	TextFormat textFormatNeeded;

	private void OnEnable()
	{
		LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;
		UpdateCurrentLanguageProperties(LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
	}

	private void OnDisable()
	{
		// Guarded because the language manager may already be gone when this is disabled.
		if (LanguageManager.Instance != null)
			LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
	}
	
	private void OnChangeLanguage(LanguageManager manager)
	{
		UpdateCurrentLanguageProperties(manager.CurrentlyLoadedCulture.languageCode);
	}
	
	private void UpdateCurrentLanguageProperties(string langCode)
	{
		textFormatNeeded = GetTextFormatForLanguage(langCode);
	}

	public TextFormat GetTextFormatNeeded()
	{
		if (textFormatNeeded != null)
			return textFormatNeeded;

		return defaultTextFormat;
	}

	/// <summary>
	/// Returns the first entry whose language value equals the code, or defaultTextFormat when none
	/// matches. For a code listed twice, the earlier list entry wins.
	/// </summary>
	public TextFormat GetTextFormatForLanguage(string langCode)
	{
		TextFormat textFormatToUse = defaultTextFormat;

		foreach (LanguageTextFormat langTextFormat in languageTextFormats)
		{
			if (langCode == langTextFormat.languageToApply.Value)
			{
				textFormatToUse = langTextFormat.textFormat;
				break;
			}
		}

		return textFormatToUse;
	}

}
