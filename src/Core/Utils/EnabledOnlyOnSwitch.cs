/*
 * Holds a reference to an Enabler set in the inspector.
 */
using UnityEngine;

public class EnabledOnlyOnSwitch : MonoBehaviour
{
    public Enabler enabledOnSwitch;

    private void Awake()
    {
        
    }
}
