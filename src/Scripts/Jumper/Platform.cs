/*
 * Turns a 2D raycast hit on one of this platform's direct child colliders into a transform that a
 * jumper can aim at, and passes step-on, step-off and destruction notices to subscribers. Awake
 * caches the child JumpTarget components, and GetRaycastTarget either matches the hit against them
 * or returns the platform itself, depending on raycastMode. A platform without targets lazily
 * creates one child object and moves it to each new hit, so callers receive the same reused
 * transform.
 */
using UnityEngine;

public class Platform : MonoBehaviour
{
	public enum RaycastMode
	{
        JumpTarget,
        Self
    }

    public RaycastMode raycastMode = RaycastMode.JumpTarget;

    JumpTarget[] _targets;
    Transform _freeTarget;

    public delegate void DelOnDestroyed();
    public event DelOnDestroyed OnPlatformBeingDestroyed;

    public delegate void DelPlatformEvent(Platformer plat);
    public event DelPlatformEvent OnJustSteppedIn, OnJustSteppedOut;

    void Awake()
    {
        // Cached once, so JumpTarget children added after Awake are never matched.
        _targets = GetComponentsInChildren<JumpTarget>();
    }

    public Transform GetRaycastTarget(RaycastHit2D hit)
    {
        // Confirm hit was on this platform
        if (hit.collider && hit.collider.transform.parent == transform)
        {
            switch (raycastMode)
            {
                case RaycastMode.JumpTarget:
                    return GetJumpTarget(hit);
                case RaycastMode.Self:
                    return transform;
            }

        }

        return null;

    }

    public Transform GetJumpTarget(RaycastHit2D hit)
    {
        // Confirm hit was on this platform
        if (hit.collider && hit.collider.transform.parent == transform)
        {
            if (_targets.Length > 0)
            {
                // Match to jump target
                foreach (JumpTarget target in _targets)
                {
                    if (target.CheckMatch(hit.point, hit.normal))
                    {
                        return target.transform;
                    }
                }
            }
            else
            {
                // Generate temp jump target
                if (_freeTarget == null)
                {
                    GameObject gj = new GameObject("Generated Free Target");
                    _freeTarget = gj.transform;
                    _freeTarget.parent = transform;
                }

                _freeTarget.position = hit.point;
                _freeTarget.up = hit.normal;

                //remove dependency with parent's rotations
                var eulerAngles = _freeTarget.rotation.eulerAngles;
                // Zeroing x and y keeps only the z rotation, so a hit normal of (1,0) leaves the
                // target rotated 270 degrees about z.
                eulerAngles.y = 0;
                eulerAngles.x = 0;
                _freeTarget.rotation = Quaternion.Euler(eulerAngles);
                return _freeTarget;
            }
        }

        return null;
    }

    public virtual void JustSteppedOn(Platformer platformer) {
        if (OnJustSteppedIn != null) {
            OnJustSteppedIn(platformer);
        }
    }

    public virtual void JustSteppedOff(Platformer platformer) {
        if (OnJustSteppedOut != null) {
            OnJustSteppedOut(platformer);
        }
    }

    /// <summary>
    /// Platformer subscribes here so that it can relay the platform's destruction as its own event.
    /// </summary>
    public void OnDestroy() {
        if (OnPlatformBeingDestroyed != null) {
            OnPlatformBeingDestroyed();
        }
    }
}
