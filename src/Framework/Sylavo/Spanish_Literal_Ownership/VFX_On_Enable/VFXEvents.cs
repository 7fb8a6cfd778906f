/*
 * Forwards the OnFinish event of an IReusable found on a chosen transform to an inspector
 * UnityEvent. Awake looks the component up once, OnEnable subscribes and OnDisable unsubscribes,
 * so the event only relays while enabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class VFXEvents : MonoBehaviour
{
    public Transform whereToGetFrom;
    public UnityEvent onFinishVFX;
    IReusable vfx;

    private void Reset() 
    {
        if(whereToGetFrom==null)
        {
            whereToGetFrom = transform;    
        }
    }

    private void Awake() 
    {
        if(whereToGetFrom!=null)
        {
            vfx = whereToGetFrom.GetComponent<IReusable>();
        }
    }

    private void OnEnable() 
    {
        // The Equals(null) test also catches a destroyed Unity object still held through the
        // interface.
        if(vfx == null || vfx.Equals(null))
        {
            return;
        }
        vfx.OnFinish+=OnJointVFXFinish;
    }
    
    private void OnDisable() 
    {
        if(vfx == null || vfx.Equals(null))
        {
            return;
        }
        vfx.OnFinish-=OnJointVFXFinish;
    }
    private void OnJointVFXFinish()
    {
        onFinishVFX.Invoke();
    }
}
