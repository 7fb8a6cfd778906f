/*
 * Picks the startup language in rising priority: defaultLanguage, then a supported device culture
 * (or pt-BR for a Portuguese system), then the code saved in player prefs, then defaultLanguage
 * again if forced. The result is applied only when it is non-empty and supported.
 */
using UnityEngine;
using SmartLocalization;

public class LanguageSystemInit : MonoBehaviour
{
	public bool forceDefaultLanguage = false;
	public string defaultLanguage = "en";
	/// <summary>
	/// This is the same key the language menus write when the player changes language.
	/// </summary>
	public const string PLAYER_PREFS_LANGCODE = "SelectedLanguageCode";

	void Awake ()
	{
		LanguageManager.SetDontDestroyOnLoad();
		
		string languageToInit = defaultLanguage;

		Debug.Log("System Language'" + Application.systemLanguage.ToString() + "'");
	
		SmartCultureInfo deviceCulture = LanguageManager.Instance.GetDeviceCultureIfSupported();
		if (deviceCulture != null)
		{
			languageToInit = deviceCulture.languageCode;
			Debug.Log("Device culture language'" + languageToInit + "'");
		}
		else if (Application.systemLanguage == SystemLanguage.Portuguese)
		{
			languageToInit = "pt-BR";
		}

		//Cultura escolhida nas PlayerPrefs
		if (PersistentSingleton<PlayerPrefsManager>.instance.HasKey(PLAYER_PREFS_LANGCODE))
		{
			languageToInit = PersistentSingleton<PlayerPrefsManager>.instance.GetString(PLAYER_PREFS_LANGCODE, languageToInit);
			Debug.Log("Player prefs language'" + languageToInit + "'");
		}

		Debug.Log("Should initialize language with: '" + languageToInit + "'");


		if (forceDefaultLanguage)
		{
			languageToInit = defaultLanguage;
			Debug.Log("Forcing to intialize language with: '" + languageToInit + "'");
		}

		if (languageToInit != string.Empty)
		{
			// An unsupported code is skipped, with no fallback to the default.
			if (LanguageManager.Instance.IsCultureSupported(languageToInit))
			{
				LanguageManager.Instance.ChangeLanguage(languageToInit);
			}	
		}
	}

}
