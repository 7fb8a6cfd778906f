/*
 * Fires the inherited event when the nearest HealthContainer on this object or a parent dies. It
 * can then deactivate its own GameObject.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnDieEventOnParent : GeneralUnityEvent {
	public bool setSelfAsDisabled;
	HealthContainer health;
	private void Awake()
    {
		health = GetComponentInParent<HealthContainer>();
	}

	void OnEnable()
	{
		health.OnDie += OnDie;
	}

	void OnDisable()
	{
		health.OnDie -= OnDie;
	}

	void OnDie(HealthEffectType type, IHealthContainer health)
	{
		InvokeEvent();
		if (setSelfAsDisabled) {
			this.gameObject.SetActive(false);
		}
	}
}
