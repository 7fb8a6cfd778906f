/*
 * Invokes whatToHappen once every listed HealthContainer has raised OnDie. It counts the non-null
 * entries on enable and lowers the count on each death.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnKillEvent : MonoBehaviour
{
	public HealthContainer[] enemiesToKill;

	[Space(1)]
	public UnityEvent whatToHappen;

	int enemiesAlive;

	void OnEnable()
	{
		enemiesAlive = 0;
		for (int i = 0, m = enemiesToKill.Length; i < m; i++)
		{
			if (enemiesToKill[i] == null)
				continue;

			enemiesAlive++;
			enemiesToKill[i].OnDie += OnEnemyDead;
		}
	}


	void OnDisable()
	{
		for (int i = 0, m = enemiesToKill.Length; i < m; i++)
		{
			if (enemiesToKill[i] == null)
				continue;

			enemiesToKill[i].OnDie -= OnEnemyDead;
		}
	}

	void OnEnemyDead(HealthEffectType type, IHealthContainer health)
	{
		// Once the count reaches zero, every further death invokes whatToHappen again.
		enemiesAlive--;
		if (enemiesAlive <= 0)
		{
			whatToHappen.Invoke();
		}
	}
}
