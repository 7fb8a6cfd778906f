/*
 * Fires the inherited event when all listed HealthContainers are dead. If getListFromChildren is
 * set, the list comes from that hierarchy. Start checks once, so an empty or already-dead list
 * fires at once. Each later death checks again.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnMultipleDeadEvent : GeneralUnityEvent
{
	public HealthContainer[] whenAllDie;
	public GameObject getListFromChildren;

	void Awake()
	{
		if (getListFromChildren != null)
		{
			whenAllDie = getListFromChildren.GetComponentsInChildren<HealthContainer>();
		}
	}

	void Start()
	{
		CheckDead();
	}

	void OnEnable()
	{
		foreach (var item in whenAllDie)
		{
			if (item != null)
			{
				item.OnDie += OnAnyHealthDeath;
			}
		}
	}


	void OnDisable()
	{
		foreach (var item in whenAllDie)
		{
			if (item != null)
				item.OnDie -= OnAnyHealthDeath;
		}
	}

	void CheckDead()
	{
		if (AreTheyDead()) {
			InvokeEvent();
		}
	}

	void OnAnyHealthDeath(HealthEffectType type, IHealthContainer health)
	{
		CheckDead();
	}

	bool AreTheyDead()
	{
		foreach (var item in whenAllDie)
		{
			// Null entries are skipped, so a list holding only nulls counts as dead.
			if (item == null)
				continue;

			if (item.IsDead == false)
			{
				return false;
			}
		}
		return true;
	}
}
