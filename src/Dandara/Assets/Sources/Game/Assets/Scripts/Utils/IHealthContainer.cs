using UnityEngine;

public interface IHealthContainer
{
	/// <summary>
	/// Gets the current health.
	/// </summary>
	/// <returns>The current health.</returns>
	int GetCurrentHealth ();

	/// <summary>
	/// Gets the max health.
	/// </summary>
	/// <returns>The max health.</returns>
	int GetMaxHealth ();

	/// <summary>
	/// Gets the health percentage (0.0f - 1.0f)
	/// </summary>
	/// <returns>The health percentage.</returns>
	float GetHealthPercentage ();

	/// <summary>
	/// Changes the health. Return true if damaged
	/// otherwise false. 
	/// </summary>
	/// <returns><c>true</c>, if health was changed, <c>false</c> otherwise.</returns>
	/// <param name="amount">Amount.</param>
	/// <param name="type">Type.</param>
	/// <param name="origin">Origin.</param>
	bool Change (int amount, HealthEffectType type = HealthEffectType.Damage, HealthChanger origin = null);

	void Die (HealthEffectType type);

	event DelOnHealthChange OnHealthChange;
	event DelOnHealthChange OnParry;
	event DelOnDie OnDie;
	event DelHealthEvent OnJustBeenDisabled;

	event DelHealthEvent OnStartInvincible;
	event DelHealthEvent OnFinishInvincible;
	event DelHealthEventVoid OnUpdateInvincible;

	GameObject gameObject { get; }

	Transform transform { get; }

	bool isActiveAndEnabled { get; }

	string GetTag ();

	bool IsDead { get; } 

	bool IsAlliedToPlayer();

	Vector2 GetTargetPosition();
}
