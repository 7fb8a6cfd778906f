/*
 * Invokes the inherited event repeatedly from a coroutine, started on Start, on enable or by
 * calling Initiate. Each wait is period plus a random 0 to randomPeriodAdd seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PeriodicTimerEvent : GeneralUnityEvent
{
	public bool initiateOnStart;
	public bool initiateOnEnable;

	[SerializeField]
	float period;

	[SerializeField]
	float randomPeriodAdd;

	[SerializeField]
	float extraSecondsOnFirstTime;
	bool delayed;
	void Start()
	{
		if (initiateOnStart)
			Initiate();
	}

	public void OnEnable()
	{
		if (initiateOnEnable)
			Initiate();
	}
	public void OnDisable()
	{
		StopAllCoroutines();
		delayed = false;
	}

	public void Initiate()
	{
		if (CanInvokeEvent() == false)
			return;

		StartCoroutine(Timer());
	}

	IEnumerator Timer()
	{
		while (true)
		{
			// Only the first pass waits the extra seconds. OnDisable clears delayed, so the next
			// run waits again.
			if (extraSecondsOnFirstTime > 0 && delayed == false)
			{
				yield return new WaitForSeconds(extraSecondsOnFirstTime);
			}
			delayed = true;
			InvokeEvent();
			yield return new WaitForSeconds(period + Random.Range(0, randomPeriodAdd));
		}
	}
}
