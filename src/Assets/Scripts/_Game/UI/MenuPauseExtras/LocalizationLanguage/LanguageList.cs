/*
 * Shows each supported language as a page in a vertical scroll snap and changes to the language of
 * the page in view. ChangeLanguage hides the current menu and waits 0.2 seconds before
 * ConfirmAfterHideScreen applies the choice, saves its code to player prefs and reloads. The
 * changingLanguage flag rejects repeat requests during that wait.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;
using Dandara.Audio;
using System.Collections.Generic;

using SmartLocalization;

public class LanguageList : MonoBehaviour 
{
	public UISoundID sfxLanguageNotAccepted = UISoundID.ButtonDisabled;
	public UISoundID sfxChangeLanguage;
	public VerticalScrollSnap verticalScrollSnap;
	public LanguagePage languagePagePrefab;
	public Transform container;
	public Color languageInUsedColor;

	private bool alreadyStarted;
	private bool changingLanguage;

	void Start()
	{
		SetLanguageContent();
		alreadyStarted = true;
	}

	public void SetLanguageContent()
	{
		List<SmartCultureInfo> supportedLanguages = LanguageManager.Instance.GetSupportedLanguages();
		// Pages are created in reverse order, so a language's child index is Count - 1 - i. With
		// five languages and the loaded one at i = 1, the starting screen is 3.
		for (int i = supportedLanguages.Count - 1; i >= 0; i--)
		{
			var page = Instantiate(languagePagePrefab);
			page.transform.SetParent(verticalScrollSnap._screensContainer.transform);
			page.gameObject.SetActive(true);
			page.transform.localScale = new Vector3(1, 1, 1);
			page.SetPage(supportedLanguages[i]);
			if (supportedLanguages[i] == LanguageManager.Instance.CurrentlyLoadedCulture)
			{
				page.textLanguage.color = languageInUsedColor;
				verticalScrollSnap.StartingScreen = supportedLanguages.Count - 1 - i;
			}
		}
		// Enabled only once all pages exist and StartingScreen is set.
		verticalScrollSnap.enabled = true;
	}

	public void ChangeLanguage()
	{
		var langPage = verticalScrollSnap.ChildObjects[verticalScrollSnap.CurrentPage].GetComponent<LanguagePage>();

		// Picking the language already loaded, or asking while a change is pending, plays the
		// not-accepted sound instead.
		if (!changingLanguage && langPage.cultureInfo != LanguageManager.Instance.CurrentlyLoadedCulture)
		{
			if (PersistentSingleton<SoundFXManager>.instance)
			{
				PersistentSingleton<SoundFXManager>.instance.PlaySound(sfxChangeLanguage);
			}

			Singleton<MainMenuManager>.instance.TurnOffCurrentMenu();
			changingLanguage = true;
			Debug.Log("CHANGING LANGUAGE");
			Invoke ("ConfirmAfterHideScreen", 0.2f);
		}
		else
		{
			PersistentSingleton<SoundFXManager>.instance.PlaySound(sfxLanguageNotAccepted);
		}
	}

	void ConfirmAfterHideScreen()
	{
		// Re-reads the page in view after the delay rather than keeping the one found earlier.
		var langPage = verticalScrollSnap.ChildObjects[verticalScrollSnap.CurrentPage].GetComponent<LanguagePage>();

		Debug.Log("CHANGING LANGUAGE TO: " + langPage.cultureInfo.languageCode);
		LanguageManager.Instance.ChangeLanguage(langPage.cultureInfo);
		PersistentSingleton<PlayerPrefsManager>.instance.SetString("SelectedLanguageCode", langPage.cultureInfo.languageCode);
		if (PersistentSingleton<GameManager>.instance != null)
		{
			PersistentSingleton<GameManager>.instance.LeaveToMenu(true);
		}
		else
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		}
		changingLanguage = false;

	}
}
