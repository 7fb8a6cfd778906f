/*
 * Activates or deactivates its own GameObject on each enable, depending on whether the prefs
 * manager holds the parallax-disabled key that marks low graphics.
 */
using UnityEngine;

public class LowGraphicsDependant : MonoBehaviour
{
    public enum WhatToDo
    {
        DeactivateOnLowGraphics,
        ActivateOnLowGraphics,
    }

    public WhatToDo whatToDo;
    
    private void OnEnable()
    {
        Behave(whatToDo, IsLowGraphicsEnabled());
    }

    bool IsLowGraphicsEnabled()
    {
        // With no prefs manager graphics count as normal: DeactivateOnLowGraphics keeps the object
        // active and ActivateOnLowGraphics hides it.
        if(PersistentSingleton<PlayerPrefsManager>.instance == null)
        {
            return false;
        }
        
        return PersistentSingleton<PlayerPrefsManager>.instance.HasKey("ParallaxDisabled");
    }

    void Behave(WhatToDo what, bool lowGraphics)
    {
        switch (what)
        {
            case WhatToDo.DeactivateOnLowGraphics:
                // Called from OnEnable, so a hidden object stays hidden until something else
                // activates it again.
                gameObject.SetActive(lowGraphics == false);
                break;
            case WhatToDo.ActivateOnLowGraphics:
                gameObject.SetActive(lowGraphics);
                break;
            default:
                break;
        }
    }
}
