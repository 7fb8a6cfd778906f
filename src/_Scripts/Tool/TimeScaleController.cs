/*
 * Asks the persistent GameManager to set the time scale to timeScaleOn or timeScaleOff, passing
 * timeToOn or timeToOff as the second argument. These calls run from Start, OnEnable or OnDisable
 * when their flags are set, or when TurnOn or TurnOff is called.
 */
using UnityEngine;

public class TimeScaleController : MonoBehaviour
{
    public bool onOnEnable;
    public bool onOnStart;
    public bool offOnDisable;

    public float timeToOn;
    public float timeToOff;
    
    public float timeScaleOn = 1f;
    public float timeScaleOff = 1f;

    private void Awake()
    {
    }

    private void Start()
    {
        if (onOnStart)
        {
            TurnOn();
        }
    }

    /// <summary>
    /// OnEnable runs before Start, so with both flags set TurnOn runs twice on first activation.
    /// </summary>
    public void OnEnable()
    {
        if (onOnEnable)
        {
            TurnOn();
        }
    }
    
    public void OnDisable()
    {
        if (offOnDisable)
        {
            TurnOff();
        }
    }

    public void TurnOn()
    {
        PersistentSingleton<GameManager>.instance.SetTimeScale(timeScaleOn, timeToOn);
    }

    public void TurnOff()
    {
        PersistentSingleton<GameManager>.instance.SetTimeScale(timeScaleOff, timeToOff);
    }
}
