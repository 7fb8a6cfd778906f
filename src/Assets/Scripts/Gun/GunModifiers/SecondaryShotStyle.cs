/*
 * A secondary shot that fires a clone of projectileToClone and, when the prefab has a shoot-again
 * effect, keeps that effect from the spawned projectile. While the effect can still act, the next
 * secondary shot triggers it. With WaitUntilCantDoEffect it stops there and costs nothing; with
 * AlwaysShoot it also fires a new projectile at full cost. Optional VFX is aligned with the aim at
 * the muzzle.
 */
using UnityEngine;

public class SecondaryShotStyle : ActivateableGunModifier, IGunSecondaryModifier {

	[System.Serializable]
    public class SecondaryEffectParameters
    {
        public enum SecondaryEffectBehaviour {
            AlwaysShoot,
            WaitUntilCantDoEffect
        }

        public SecondaryEffectBehaviour behaviour = SecondaryEffectBehaviour.WaitUntilCantDoEffect;
    }

    public Shootable projectileToClone;

    private IShootAgainEffect projectileSecondaryEffect;
    /// <summary>
    /// Set in Awake from the prefab, and decides whether spawned projectiles are searched for the
    /// effect.
    /// </summary>
    private bool hasSecondaryEffect = false;

    public bool needAutoAim = false;
    public SecondaryEffectParameters ifHasShootAgainEffect;

	public float ammoCost = 1;
	public float delayToWeapon = .5f;

	public VFXSystem vfx;
	[Header("Feedback")]
	public bool hasFeedback = true;
	public float vfxPositionOffset = .5f;

	protected override void Awake() {
		base.Awake();
        hasSecondaryEffect = projectileToClone.GetComponent<IShootAgainEffect>() != null;
    }

	public void SecondaryShot(Gun origin) {

        if (HasAndCanDoSecondShootEffect())
        {
            projectileSecondaryEffect.OnShootAgain();
            if (ifHasShootAgainEffect.behaviour == SecondaryEffectParameters.SecondaryEffectBehaviour.WaitUntilCantDoEffect)
                return;
        }

        Shootable spawnedShootable = origin.Shoot(projectileToClone, 0, 0);
		if (vfx != null) {
			vfx.transform.rotation = Quaternion.FromToRotation(Vector3.up, (Vector3)origin.AimDirection);
			vfx.transform.position = origin.shootFrom.position + (Vector3)origin.AimDirection.normalized * vfxPositionOffset;
			vfx.Play(vfx.transform);
		}

        // When no projectile comes back, the previous effect handle is kept.
        if (spawnedShootable != null && hasSecondaryEffect)
            projectileSecondaryEffect = spawnedShootable.GetComponent<IShootAgainEffect>();
    }
	public float SecondaryShotCost(Gun origin) {

        // Matches SecondaryShot: the shot is free only when it would just trigger the effect and
        // return.
        if (HasAndCanDoSecondShootEffect() && ifHasShootAgainEffect.behaviour == SecondaryEffectParameters.SecondaryEffectBehaviour.WaitUntilCantDoEffect)
            return 0;

		return ammoCost;
	}

    private bool HasAndCanDoSecondShootEffect()
    {
        // Equals(null) catches a destroyed Unity object that the interface reference still points
        // to.
        return projectileSecondaryEffect != null && !projectileSecondaryEffect.Equals(null)
            && projectileSecondaryEffect.CanDoEffect();
    }

	public float SecondaryShotDelay (Gun origin) {
		return delayToWeapon;
	}

    public bool NeedAutoAim()
    {
        return needAutoAim;
    }

	public bool HasDefaultFeedback() {
		return hasFeedback;
	}
}
