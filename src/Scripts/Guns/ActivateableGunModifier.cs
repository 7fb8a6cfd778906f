using UnityEngine;

/// <summary>
/// Turns a gun modifier in a component that needs to be turned on and off to start working, on the case, turning itself on and off.
/// </summary>
public abstract class ActivateableGunModifier : MonoBehaviour
{
    public bool attachToWeaponOnAwake = true;

    private Gun myGun;
    private bool attached;

    protected virtual void Awake()
    {
        myGun = GetComponentInParent<Gun>();

        if (attachToWeaponOnAwake)
        {
            AttachToWeapon();
        }
    }

    protected virtual void AttachToWeapon()
    {
        if (attached)
        {
            return;
        }
        myGun.AddWeapon(this);

        attached = true;
    }

    protected virtual void RemoveFromWeapon()
    {
        if (!attached)
        {
            return;
        }
        myGun.RemoveWeapon(this);

        attached = false;
    }

    protected virtual void OnEnable()
    {
        AttachToWeapon();
    }

    protected virtual void OnDisable()
    {
        RemoveFromWeapon();
    }
}
