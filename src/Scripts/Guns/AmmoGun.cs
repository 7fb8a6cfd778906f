using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gun that has ammo and can perform alternative shots (taps). Also, shots other than the normal ones (“secondary” shots)
/// can require auto-aim, that will use an Autoaim component if available.
/// </summary>
public class AmmoGun : AutoAimGun
{
    public delegate void DelAmmoGunEvent(AmmoGun gun);

    /// <summary>
    /// This event is raised after an alternative (secondary) shot is made, if the shot told it should raise
    /// the default feedback event (default is true).
    /// </summary>
    public event DelAmmoGunEvent OnSecondaryShot;

    /// <summary>
    /// This event is raised after an ammo change. It can happen by various reasons, mostly by an alternate shot being
    /// performed successfully.
    /// </summary>
    public event DelAmmoGunEvent OnAmmoChange;

    /// <summary>
    /// This event is raised after an alternative (secondary) shot is call but it can't be perfomed due to lack of
    /// ammo amount, and the shot told it should raise the default feedback event (default is true).
    /// </summary>
    public event DelAmmoGunEvent OnNotEnoughAmmo;

    /// <summary>
    /// This event is raised after a secondary shot happens.
    /// </summary>
    public event ShotDel OnSecondaryAmmoSuccess;
    
    [ReadOnly]
    public float ammo;

    [Header("Ammo Stuff")]
    public float maxAmmo = 12;
    public float ammoPerIncrease = 4;

    public bool infiniteAmmo = false;

    // These are the base alternative shots. It is a "list" (well, if empty, it will have a large performance
    // save over using a list, using a direct class would be better, but we need the shots to be dynamic in nature).
    List<IGunSecondaryModifier> secondaryShots = new List<IGunSecondaryModifier>(1);

    // These are the recoil on fire for alternative shots.
    List<IGunRecoilModifier> recoilModifiersSecondary = new List<IGunRecoilModifier>(1);

    /// <summary>
    /// Adds an item with either IGunModifier or IGunSecondaryModifier to this gun.
    /// </summary>
    /// <param name="component"></param>
    public override void AddWeapon(Component component)
    {
        base.AddWeapon(component);
        
        IGunSecondaryModifier gImg = component as IGunSecondaryModifier;
        if (gImg != null)
            AddWeapon(gImg);
    }

    /// <summary>
    /// Removes an item with either IGunModifier or IGunSecondaryModifier from this gun.
    /// </summary>
    /// <param name="component"></param>
    public override void RemoveWeapon(Component component)
    {
        base.RemoveWeapon(component);

        IGunSecondaryModifier gImg = component as IGunSecondaryModifier;
        if (gImg != null)
            RemoveWeapon(gImg);
    }

    /// <summary>
    /// Adds an alternative shot.
    /// </summary>
    /// <param name="tap"></param>
    public virtual void AddWeapon(IGunSecondaryModifier tap)
    {
        secondaryShots.Add(tap);

        IGunRecoilModifier recoilMod = tap as IGunRecoilModifier;
        if (recoilMod != null)
            recoilModifiersSecondary.Add(recoilMod);
    }

    /// <summary>
    /// Removes an alternative shot.
    /// </summary>
    /// <param name="tap"></param>
    public virtual void RemoveWeapon(IGunSecondaryModifier tap)
    {
        secondaryShots.Remove(tap);

        IGunRecoilModifier recoilMod = tap as IGunRecoilModifier;
        if (recoilMod != null)
            recoilModifiersSecondary.Remove(recoilMod);
    }

    public override void AddWeapon(IGunModifier ammo)
    {
        base.AddWeapon(ammo);

        OnSecondaryAmmoSuccess += ammo.OnSecondaryShotSuccess;
    }

    public override void RemoveWeapon(IGunModifier ammo)
    {
        base.RemoveWeapon(ammo);

        OnSecondaryAmmoSuccess -= ammo.OnSecondaryShotSuccess;
    }

    bool IsAutoAimRequired()
    {
        foreach (IGunSecondaryModifier tap in secondaryShots)
        {
            if (tap.NeedAutoAim())
                return true;
        }

        return false;
    }

    protected override bool IsAutoAimEnabled()
    {
        return base.IsAutoAimEnabled() && IsAutoAimRequired();
    }

    /// <summary>
    /// Makes one alternative shot. Will require auto-aim automatically if it is required by the alternative shot.
    /// </summary>
    /// <returns>Returns true if a shot was fired.</returns>
    public virtual bool ShootSecondaryShot()
    {
        // Custom item delay.
        if (GetDelay())
            return false;

        int amount = secondaryShots.Count;

        if (amount <= 0)
            return false;
        
        float cost = 0;
        float delay = 0;
        bool raiseSuccessEvent = false;
        for (int i = 0; i < amount; ++i)
        {
            cost += secondaryShots[i].SecondaryShotCost(this);
            delay += secondaryShots[i].SecondaryShotDelay(this);
            raiseSuccessEvent = raiseSuccessEvent || secondaryShots[i].HasDefaultFeedback();
        }

        if(HasAmmo(cost))
        {
            for (int i = 0; i < amount; ++i)
            {
                secondaryShots[i].SecondaryShot(this);
                if (delay > 0)
                    SetDelay(delay);
            }
            TakeAmmo(cost);

            if (raiseSuccessEvent && OnSecondaryAmmoSuccess != null)
            {
                OnSecondaryAmmoSuccess(this);
            }

            if (raiseSuccessEvent && OnSecondaryShot != null)
            {
                OnSecondaryShot(this);
            }

            RecoilShootSecondary();

            return true;
        }
        else if (raiseSuccessEvent && OnNotEnoughAmmo != null)
        {
            OnNotEnoughAmmo(this);
        }

        return false;
    }

    /// <summary>
    /// Check if there is at least one alternative shot.
    /// </summary>
    /// <returns></returns>
    public virtual bool HasAnySpecialShot()
    {
        return secondaryShots.Count > 0;
    }

    protected virtual void RecoilShootSecondary()
    {
        if (baseRecoilOnShoot != 0)
        {
            float total = baseRecoilOnShoot;
            foreach (IGunRecoilModifier recoilModifier in recoilModifiersSecondary)
            {
                total *= recoilModifier.GetRecoilMultiplierShoot();
            }

            ApplyRecoil(_aimDirection * -1 * total, false);
        }
    }

    public void SetInfiniteAmmo( bool isIt )
    {
        infiniteAmmo = isIt;
    }

    /// <summary>
    /// Checks if there is at least a certain amount of ammo.
    /// </summary>
    /// <param name="cost"></param>
    /// <returns></returns>
    public virtual bool HasAmmo(float cost)
    {
        if (infiniteAmmo)
            return true;

        return cost <= ammo;
    }

    /// <summary>
    /// Checks if there is at least any ammo.
    /// </summary>
    /// <returns></returns>
    public virtual bool HasAmmo()
    {
        if (infiniteAmmo)
            return true;

        return ammo > 0;
    }

    /// <summary>
    /// Checks if the ammo is max.
    /// </summary>
    /// <returns></returns>
    public virtual bool HasFullAmmo()
    {
        if (infiniteAmmo)
            return true;

        return ammo >= maxAmmo;
    }

    /// <summary>
    /// Takes a certain amount of ammo, the cost of an ammo operation.
    /// The class won't verify if you can take the ammo (as in, go to the negative values), because it is pre-calculated when deciding when to shoot.
    /// </summary>
    /// <param name="amount"></param>
    public virtual void TakeAmmo(float amount)
    {
        ammo -= amount;

        if (ammo < 0)
            ammo = 0;

        if (OnAmmoChange != null)
            OnAmmoChange(this);
    }

    /// <summary>
    /// Refills an amount of ammo. If you put a negative number, it will take the ammo from the gun.
    /// </summary>
    /// <param name="amountOfAmmo"></param>
    public virtual void RefillAmmo(float amountOfAmmo)
    {
        ammo += amountOfAmmo;
        
        if (ammo > maxAmmo)
            ammo = maxAmmo;
        if (ammo < 0)
            ammo = 0;

        if (OnAmmoChange != null)
            OnAmmoChange(this);
    }


    /// <summary>
    /// Resets the ammo to the max.
    /// </summary>
    public virtual void ResetState()
    {
        ammo = maxAmmo;
        if (OnAmmoChange != null)
            OnAmmoChange(this);
    }

    /// <summary>
    /// Changes the state of the gun but in a way that overrides ammo settings settings.
    /// </summary>
    /// <param name="ammo"></param>
    public void SetState(float ammo, float maxAmmo)
    {
        this.ammo = ammo;
        this.maxAmmo = maxAmmo;
        if (OnAmmoChange != null)
            OnAmmoChange(this);
    }

    /// <summary>
    /// Used for when you have powerups for the gun ammo to increase its max.
    /// </summary>
    /// <param name="amountLevels"></param>
    public void IncreaseMaxAmmo(int amountLevels)
    {
        SetState(maxAmmo + (ammoPerIncrease * amountLevels), maxAmmo + (ammoPerIncrease * amountLevels));
    }

    /// <summary>
    /// Gets the cost of an ammo operation using all the registered alternative shots.
    /// </summary>
    /// <returns></returns>
    public float GetAmmoCostForSecondaryShots()
    {
        int amount = secondaryShots.Count;

        if (amount <= 0)
            return 0;

        float cost = 0;
        for (int i = 0; i < amount; ++i)
        {
            cost += secondaryShots[i].SecondaryShotCost(this);
        }

        return cost;
    }

    public void SetInitialState(float ammo, int ammoLevel)
    {
        this.ammo = ammo;
        this.maxAmmo = ammoLevel * ammoPerIncrease;
    }
}
