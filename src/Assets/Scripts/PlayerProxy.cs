/*
 * Exposes public methods that each fetch the player from GameManager at call time and pass one
 * request on to the player, its health or its gun, so an object in the scene can act on the player
 * without holding a reference to it. The serialized fields supply the arguments: the weapon to
 * grant, the lock key, the expel speed, and the vanish and reappear timings. Only the lock, unlock
 * and expel methods return early when GameManager.instance is null.
 */
using UnityEngine;
using DG.Tweening;

public class PlayerProxy : MonoBehaviour
{
    [Space(10)]
    public StoryEvent weaponToGiveToPlayer;
    [Space(10)]
    public string lockID;
    [Space(10)]
    public float expellFromGroundSpeed;
    [Space(10)]
    public float vanishDuration = 1.5f;
    public float reappearDuration = 0.5f;
    public Ease vanishEase = Ease.OutCubic;
    public Ease reappearEase = Ease.OutCubic;

    public void GiveWeaponToPlayer()
    {
        PlayerController player = GameManager.instance.GetPlayer();
        // The weapon is added before the gun is reset, so the reset runs with the new weapon
        // already in the player's list.
        player.Weapons.AddNewWeapon(weaponToGiveToPlayer);
        player.Gun.ResetState();
    }

    public void DeleteCurrentStateForDeath()
    {
        GameManager.instance.GetPlayer().DeleteCurrentStateForDeath();
    }

    public void IncreasePlayerMaxHealth()
    {
        GameManager.instance.GetPlayer().Health.IncreaseMaxHealth(force: true);
    }

    public void IncreasePlayerMaxAmmo()
    {
        GameManager.instance.GetPlayer().Gun.IncreaseMaxAmmo(1);
    }

    public void RestoreStatus()
    {
        GameManager.instance.GetPlayer().RestoreStatus();
    }

    public void RechargeLife()
    {
        GameManager.instance.GetPlayer().Health.ResetState();
    }

    public void RechargeAmmo()
    {
        GameManager.instance.GetPlayer().Gun.ResetState();
    }

    public void LockPlayer()
    {
        // This guard lets the call be made while no GameManager exists, for example when the scene
        // is torn down, without a null dereference.
        if (GameManager.instance == null) return;
        GameManager.instance.GetPlayer().Lock(lockID, true, true);
    }

    public void UnlockPlayer()
    {
        if (GameManager.instance == null) return;
        GameManager.instance.GetPlayer().Unlock(lockID);
    }

    public void ExpellPlayerFromGround()
    {
        if (GameManager.instance == null) return;
        GameManager.instance.GetPlayer().ExpellFromGround(expellFromGroundSpeed);
    }

    [Button]
    public void VanishPlayer()
    {
        GameManager.instance.GetPlayer().spriteVanish.Vanish(vanishDuration, vanishEase);
    }

    [Button]
    public void ReappearPlayer()
    {
        GameManager.instance.GetPlayer().spriteVanish.Reappear(reappearDuration, reappearEase);
    }

    public void InteractAnimationCallback()
    {
        GameManager.instance.GetPlayer().InteractAnimationCallback();
    }

    public void MakeDandaraRich()
    {
        GameManager.instance.GetPlayer().MakeDandaraRich();
    }

    public void MakeDandaraHaveInfiniteAmmo()
    {
        GameManager.instance.GetPlayer().Gun.SetInfiniteAmmo(true);
    }

    public void MakeDandaraInvincible()
    {
        GameManager.instance.GetPlayer().MakeDandaraInvincible();
    }

    public void HealPlayer(int amount)
    {
        GameManager.instance.GetPlayer().Health.Change(amount, HealthEffectType.Heal);
    }

    public void HealPlayerPercentage(float percentage)
    {
        HealthContainer health = GameManager.instance.GetPlayer().Health;
        // The percentage is a fraction of max health, and the result is floored: with max health 7
        // and percentage 0.5, 7 * 0.5 = 3.5 floors to a heal of 3. Passing 50 instead of 0.5 would
        // heal 350.
        health.Change(Mathf.FloorToInt(health.GetMaxHealth() * percentage), HealthEffectType.Heal);
    }

    public void LevelUpMainWeapon()
    {
        GameManager.instance.GetPlayer().LevelUpWeapon();
    }

    public void LevelDownMainWeapon()
    {
        GameManager.instance.GetPlayer().LevelDownWeapon();
    }

    public void WakeUp()
    {
        GameManager.instance.GetPlayer().WakeUp();
    }
}
