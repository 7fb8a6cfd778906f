/*
 * Fills a dropdown with the supported languages, shown as native name plus code, and selects the
 * loaded one. On change it switches language, stores the code in player prefs, and reloads through
 * the game manager or by reloading the active scene.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;
using UnityEngine.SceneManagement;

using SmartLocalization;

[RequireComponent(typeof(Dropdown))]
public class LanguageDropdown : MonoBehaviour
{
	Dropdown dropdown;
	void Awake ()
	{
		dropdown = GetComponent<Dropdown>();
		List<SmartCultureInfo> supportedLanguages = LanguageManager.Instance.GetSupportedLanguages();
		for (int i = 0; i < supportedLanguages.Count; i++)
		{
			dropdown.options.Add(new Dropdown.OptionData(supportedLanguages[i].nativeName + " (" + supportedLanguages[i].languageCode + ")" ));
			if (LanguageManager.Instance.CurrentlyLoadedCulture.languageCode == supportedLanguages[i].languageCode)
			{
				// Set before the listener is added, so the initial selection does not trigger a
				// language change.
				dropdown.value = i;
			}
		}
		dropdown.onValueChanged.AddListener(OnLanguageChange);
	}

	void OnLanguageChange(int i)
	{
		List<SmartCultureInfo> supportedLanguages = LanguageManager.Instance.GetSupportedLanguages();
		// Indexes supportedLanguages by option index, so the dropdown must hold only the options
		// added in Awake.
		LanguageManager.Instance.ChangeLanguage(supportedLanguages[i]);
		PersistentSingleton<PlayerPrefsManager>.instance.SetString("SelectedLanguageCode", supportedLanguages[i].languageCode);
		if (PersistentSingleton<GameManager>.instance != null)
		{
			PersistentSingleton<GameManager>.instance.LeaveToMenu(true);
		}
		else
		{
			SceneManager.LoadScene(SceneManager.GetActiveScene().name);
		}
	}

}
