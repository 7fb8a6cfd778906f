/*
 * Relays the required Platform's C# events to inspector-assignable UnityEvents. Step-in and
 * step-out are forwarded only while the component is enabled. The destruction event is subscribed
 * once in Awake, so it is forwarded even while the component is disabled.
 */
using UnityEngine;

using UnityEngine.Events;

[RequireComponent(typeof(Platform))]
public class PlatformEvents : MonoBehaviour {

    private Platform plat;

    public UnityEvent OnStepIn;
    public UnityEvent OnStepOut;
    public UnityEvent OnDestroyed;


    void Awake() {
        plat = GetComponent<Platform>();
        plat.OnPlatformBeingDestroyed += OnPlatformBeingDestroyed;
    }

    void OnEnable() {
        plat.OnJustSteppedIn += OnJustSteppedIn;
        plat.OnJustSteppedOut += OnJustSteppedOut;
    }

    void OnDisable() {
        plat.OnJustSteppedIn -= OnJustSteppedIn;
        plat.OnJustSteppedOut -= OnJustSteppedOut;
    }

    void OnPlatformBeingDestroyed() {
        OnDestroyed.Invoke();
    }

    void OnJustSteppedOut(Platformer plat) {
        OnStepOut.Invoke();
    }

    void OnJustSteppedIn(Platformer plat) {
        OnStepIn.Invoke();
    }
}
