using UnityEngine;
using DialogueSystem;

public delegate void ShotDel(Gun origin);

public delegate float ShotRecoilDel();

/// <summary>
/// An interface for modifiers that can be attached to a gun
/// </summary>
public interface IGunModifier
{
    /// <summary>
    /// The item asks if it is all right to update on an auto aim case
    /// </summary>
    bool UpdateOnAutoAim { get; }

    /// <summary>
    /// Begin the modifier behaviour when the gun is being held
    /// </summary>
    /// <param name="origin">The Gun that holds the modifier</param>
    void Begin(Gun origin);

    /// <summary>
    /// Stop the modifier behaviour, but do not reset it
    /// </summary>
	/// <param name="origin">The Gun that holds the modifier</param>
    void Interrupt(Gun origin);

    /// <summary>
    /// Interrupt the modifier behaviour and reset it
    /// </summary>
    /// <param name="origin">The Gun that holds the modifier</param>
    void Release(Gun origin);

    /// <summary>
    /// This method will be called every time the gun is being held
    /// </summary>
	/// <param name="origin">The Gun that holds the modifier</param>
    void FixedUpdateHold(Gun origin);

    /// <summary>
    /// This modifier will be called after a successfull secondary shot of its gun.
    /// </summary>
    /// <param name="origin">The Gun that holds the modifier.</param>
    void OnSecondaryShotSuccess(Gun origin);

}

/// <summary>
/// An interface for modifiers that affect gun recoil
/// </summary>
public interface IGunRecoilModifier
{
	/// <summary>
	/// Gets the recoil multiplier on hold.
	/// </summary>
	/// <returns>The recoil multiplier on hold.</returns>
	float GetRecoilMultiplierOnHold();

	/// <summary>
	/// Gets the recoil multiplier on shoot.
	/// </summary>
	/// <returns>The recoil multiplier on shoot.</returns>
	float GetRecoilMultiplierShoot();
}

/// <summary>
/// An interface for modifiers that can do seconday shots
/// </summary>
public interface IGunSecondaryModifier
{
    bool HasDefaultFeedback();

    void SecondaryShot(Gun origin);

    bool NeedAutoAim();
    
    float SecondaryShotCost(Gun origin);
   
    float SecondaryShotDelay(Gun origin);
}
