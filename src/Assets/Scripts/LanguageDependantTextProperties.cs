using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Text))]
public class LanguageDependantTextProperties : MonoBehaviour
{
	[SerializeField] string _forceFormatForLanguageCode = string.Empty;
	public bool ignoreFontSize;
	
	private void Start()
	{
		UpdateTextFormat();
	}

	private void UpdateTextFormat()
	{
		LanguagePropertiesManager.TextFormat format;
		if (_forceFormatForLanguageCode == string.Empty)
			format = LanguagePropertiesManager.instance.GetTextFormatNeeded();
		else
			format = LanguagePropertiesManager.instance.GetTextFormatForLanguage(_forceFormatForLanguageCode);

		Text txt = GetComponent<Text>();

		if (format.font != null)
			txt.font = format.font;

		if (!ignoreFontSize)
			txt.fontSize = Mathf.CeilToInt(format.sizeRatio * txt.fontSize);
	}

	public void SetForceFormatForLanguage(string langCode)
	{
		_forceFormatForLanguageCode = langCode;
		UpdateTextFormat();
	}
}
