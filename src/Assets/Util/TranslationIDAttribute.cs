using UnityEngine;

// Marks a string field that holds a key of the language files.
public class TranslationIDAttribute : PropertyAttribute {
}
