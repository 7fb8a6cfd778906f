/*
 * Passes forces to a Rigidbody2D through AddForceAtPosition and raises UnityEvents when it applies
 * or stops them. The application point comes from the configured WhereToApplyForce mode. When
 * stopOnStepOut is set, the component subscribes to the parent Platform's OnJustSteppedOut event
 * and halts the body whenever that event fires.
 */
using UnityEngine;

public class RigidbodyReactivePlatform : MonoBehaviour, IReactivePlatform {

    Platform platform;

    public Rigidbody2D platformRigidbody;
    public WhereToApplyForce whereToApplyForce;

    [Space]
    public bool stopOnStepOut = true;
    public Events events;

    /// <summary>
    /// Unity calls this when the component is reset in the editor; it prefers a Rigidbody2D on a
    /// parent and falls back to one on a child.
    /// </summary>
    public void Reset()
    {
        platformRigidbody = GetComponentInParent<Rigidbody2D>();
        if (platformRigidbody == null) platformRigidbody = GetComponentInChildren<Rigidbody2D>();
    }

    void Awake()
    {
        platform = GetComponentInParent<Platform>();
    }

    void OnEnable()
    {
        // Awake has already cached platform by now; unsubscribing in OnDisable checks the same
        // flag, so the flag must not change while the component is enabled.
        if (stopOnStepOut)
        {
            platform.OnJustSteppedOut += StopFromSteppingOut;
        }
    }

    void OnDisable()
    {
        if (stopOnStepOut)
        {
            platform.OnJustSteppedOut -= StopFromSteppingOut;
        }
    }

    #region Logic
    public void ApplyForce(Vector2 force, Vector2 forceOrigin)
    {
        platformRigidbody.AddForceAtPosition(force, GetPositionCenter(forceOrigin));
        OnApplyForceFeedback();
    }

    void StopFromSteppingOut(Platformer plat)
    {
        StopRigidbody();
    }

    /// <summary>
    /// Velocity and spin are zeroed and the body is put to sleep, so it stays still until a new
    /// force wakes it.
    /// </summary>
    public void StopRigidbody() {
        Debug.LogFormat("Stopping rigibody " + this.ToString());
        platformRigidbody.velocity = Vector2.zero;
        platformRigidbody.angularVelocity = 0f;
        platformRigidbody.Sleep();
        OnStopFeedback();
    }

    /// <summary>
    /// Rigidbody_Center pushes through the center of mass, which gives no torque; ByParameter uses
    /// the caller's point and can spin the body.
    /// </summary>
    public Vector2 GetPositionCenter(Vector2 forceOriginParameter)
    {
        switch (whereToApplyForce)
        {
            case WhereToApplyForce.Transform_Position:
                return this.transform.position;
            case WhereToApplyForce.Rigidbody_Center:
                return platformRigidbody.worldCenterOfMass;
            default:
                return forceOriginParameter;
        }
    }
    #endregion

    #region Feedback
    void OnApplyForceFeedback()
    {
        if (events != null && events.onApplyForce != null) events.onApplyForce.Invoke();
    }

    void OnStopFeedback()
    {
        if (events != null && events.onStop != null) events.onStop.Invoke();
    }
    #endregion
  
    #region Platform interface
    bool IReactivePlatform.enabled
    {
        get
        {
            return this.enabled;
        }
        set
        {
            this.enabled = value;
        }
    }
    #endregion
    #region Structures
    public enum WhereToApplyForce {
        ByParameter,
        Transform_Position,
        Rigidbody_Center
    }

    [System.Serializable]
    public class Events
    {
        public UnityEngine.Events.UnityEvent onApplyForce;
        public UnityEngine.Events.UnityEvent onStop;
    }
    #endregion
}
