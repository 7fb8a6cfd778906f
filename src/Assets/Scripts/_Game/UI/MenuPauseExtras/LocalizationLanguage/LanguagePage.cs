/*
 * Holds one language page's culture and shows its native name with the first letter upper-cased,
 * except one fixed name that gets a set label. It also applies language-specific text formatting
 * when that component exists.
 */
using UnityEngine;
using System.Linq;

using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using SmartLocalization;

public class LanguagePage : ScrollSnapPage 
{
	public SmartCultureInfo cultureInfo;
	public Text textLanguage;

	public void SetPage(SmartCultureInfo culture)
	{
		cultureInfo = culture;

		if(culture.nativeName.Equals("中文 (台湾)"))
		{
			textLanguage.text = "繁體中文";
		}
		else
		{
			textLanguage.text = culture.nativeName.First().ToString().ToUpper() + culture.nativeName.Substring(1);
		}

		var lgText = textLanguage.GetComponent<LanguageDependantTextProperties>();
		if (lgText != null)
		{
			lgText.SetForceFormatForLanguage(culture.languageCode);
		}
	}

	
}
