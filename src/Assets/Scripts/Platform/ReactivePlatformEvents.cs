/*
 * Raises UnityEvents for forces at least minimumForceToFeelAnything strong. If a parent
 * Rigidbody2D exists, it also classifies the force by its angle to the direction from the origin
 * toward the body's center of mass.
 */
using UnityEngine;
using UnityEngine.Events;

public class ReactivePlatformEvents : MonoBehaviour, IReactivePlatform {

    public float angleInside = 45;
    public float angleOutside = 90;

    public UnityEvent onAnyForce;
    public UnityEvent onForceToInside;
    public UnityEvent onForceToSide;
    public float minimumForceToFeelAnything;

    Rigidbody2D body;

    void Awake ()
    {
        body = GetComponentInParent<Rigidbody2D>();
    }

	public void ApplyForce (Vector2 force, Vector2 forceOrigin)
	{
        if (force.magnitude < minimumForceToFeelAnything)
        {
            return;
        }

        if (onAnyForce != null) onAnyForce.Invoke();

        if (body != null)
        {
            // The angle runs from 0 to 180 degrees: a force aimed straight at the center gives 0
            // and counts as inside, a perpendicular one gives 90 and counts as side, and anything
            // beyond angleOutside raises only onAnyForce.
            float angle = Vector2.Angle(GetOriginToCenterVector(body, forceOrigin), force);
            if (angle <= angleInside) {
                if (onForceToInside != null) onForceToInside.Invoke();
            } else if (angle <= angleOutside) {
                if (onForceToSide != null) onForceToSide.Invoke();
            }   
        }
        
	}

    Vector2 GetOriginToCenterVector(Rigidbody2D bae, Vector2 origin)
    {
        return bae.worldCenterOfMass - origin;
    }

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
}
