/*
 * Greys a UI Text by applying one of two property sets, each holding a translation key, a text
 * colour and a shadow colour. Awake caches the Text and any Shadow, then applies the ungrayed set,
 * so the text starts translated and coloured.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class GreyableText : MonoBehaviour, IGreyable {
    private Text text;
    private Shadow shadow;

    public TextProperties whenNotGrayed;
    public TextProperties whenGrayed;

    private void Awake() {
        text = GetComponent<Text>();
        // Null when no Shadow component is attached, and SetProperties then changes only the text
        // and its colour.
        shadow = GetComponent<Shadow>();
        SetGrayed(false);
    }

    [Serializable]
    public class TextProperties {
        [TranslationID]
        public string translatedText;
        public Color color = Color.white;
        public Color shadowColor = new Color(0f, 0f, 0f, 0f);

        public void SetProperties(Text text, Shadow shadow = null) {
            text.text = Translate.Get(translatedText);
            text.color = color;
            if (shadow != null) {
                shadow.effectColor = shadowColor;
            }
        }
    }

    public void SetGrayed(bool grayed) {
        if (grayed) {
            whenGrayed.SetProperties(text, shadow);
        } else {
            whenNotGrayed.SetProperties(text, shadow);
        }
    }
}
