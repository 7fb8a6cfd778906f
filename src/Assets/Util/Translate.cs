using SmartLocalization;

// The text of a language-file key (a [TranslationID] field) in the language loaded by SmartLocalization.
// When the loaded language has no text for the key, the fallback is shown, or the key itself when there is none.
public static class Translate {

    public static string Get(string id, string fallback = null) {
        LanguageManager languageManager = LanguageManager.Instance;
        string text = null;
        if(languageManager != null && !string.IsNullOrEmpty(id)) {
            text = languageManager.GetTextValue(id);
        }
        if(text != null) {
            return text;
        }
        return fallback ?? id;
    }
}
