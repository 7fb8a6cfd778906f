/*
 * Sets the sibling Text's font and scaled font size from a language format, chosen by the current
 * language or by a forced code.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Text))]
public class LanguageDependantTextProperties : MonoBehaviour
{
	[SerializeField] string _forceFormatForLanguageCode = string.Empty;
	public bool ignoreFontSize;
	/// <summary>
	/// Negative means not yet captured; keeping the authored size makes repeated updates scale from
	/// it rather than compound.
	/// </summary>
	private int _baseFontSize = -1;
	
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
		if (_baseFontSize < 0)
			_baseFontSize = txt.fontSize;

		if (format.font != null)
			txt.font = format.font;

		if (!ignoreFontSize)
			txt.fontSize = Mathf.CeilToInt(format.sizeRatio * _baseFontSize);
	}

	public void SetForceFormatForLanguage(string langCode)
	{
		_forceFormatForLanguageCode = langCode;
		UpdateTextFormat();
	}
}
