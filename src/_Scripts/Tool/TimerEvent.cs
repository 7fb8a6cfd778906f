/*
 * Raises the inherited event after a delay, from a coroutine, and can restart itself to repeat.
 * The first run adds fixed and random extra waits. After that, delayed stays true, so later runs
 * wait only secondsToInvoke. Disabling stops every pending timer, and each Initiate starts its own
 * independent timer.
 */
using System.Collections;
using UnityEngine;

public class TimerEvent : GeneralUnityEvent
{
    public bool initiateOnStart;
    public bool initiateOnEnable;
    public bool reinitiateAutomatically;
    [SerializeField]
    private float secondsToInvoke;
    [SerializeField]
    private float extraSecondsOnFirstTime;
    [SerializeField]
    private float randomExtraSecondsOnFirstTime;

    private bool delayed;
    
    private void Start()
    {
        if (initiateOnStart)
        {
            Initiate();
        }
    }
    
    public void OnEnable()
    {
        if (initiateOnEnable)
        {
            Initiate();
        }
    }
    
    public void OnDisable()
    {
        StopAllCoroutines();
    }
    
    public void Initiate()
    {
        StartCoroutine(Timer());
    }

    private IEnumerator Timer()
    {
        yield return new WaitForSeconds(secondsToInvoke);


        // Example: 2 seconds, 1 extra and 0.5 random make the first event fire after 3 to 3.5
        // seconds, then every 2 seconds.
        if (extraSecondsOnFirstTime > 0 && delayed == false)
        {
            yield return new WaitForSeconds(extraSecondsOnFirstTime);
        }
        
        if (randomExtraSecondsOnFirstTime != 0 && delayed == false)
        {
            yield return new WaitForSeconds(Random.Range(0, randomExtraSecondsOnFirstTime));
        }
        
        delayed = true;
        
        InvokeEvent();

        if (reinitiateAutomatically)
        {
            // Restarting from inside the coroutine chains the timers one after another instead of
            // running them in parallel.
            Initiate();
        }
    }

    
}
