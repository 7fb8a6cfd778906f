/*
 * Exposes parameterless methods that forward show, hide and text calls to the HUDManager
 * singleton, translating the serialized IDs before passing the text on.
 */
using UnityEngine;

public class HUDManagerProxy : MonoBehaviour
{
    [TranslationID]
    public string smallTextID;
    [TranslationID]
    public string bigTextID;

    public void Show()
    {
        PersistentSingleton<HUDManager>.instance.Show();
    }
    
    public void Hide()
    {
        PersistentSingleton<HUDManager>.instance.Hide();
    }

    public void ShowSmallText()
    {
        PersistentSingleton<HUDManager>.instance.ShowSmallText(Translate.Get(smallTextID, "Hud Proxy Small Text"));
    }

    public void ShowBigText()
    {
        PersistentSingleton<HUDManager>.instance.ShowBigText(Translate.Get(bigTextID, "Hud Proxy Small Text"));
    }
}
