/// <summary>
/// Sometimes it's impossible to parry a health effect
/// </summary>
public enum HealthEffectType
{
	
	None, Damage, UnparriableDamage, InstantDeath,  Heal, MaxHealthChange, DamageExplosion
}
