/*
 * Base for timed spawners. Update counts down and calls the subclass's Spawn once per elapsed
 * interval, and enabling or disabling the component starts or stops it.
 */
using UnityEngine;
using DG.Tweening;

public abstract class FighterSpawner : MonoBehaviour
{
    public HealthContainer enemyToCreate;
    public int maxMonsters;
	public float timeBetweenGenerations;
	protected float timeCount;

	private void Start()
	{
		// A zero or negative interval would keep the while loop in Update from ever ending, so the
		// component removes itself instead.
		if(timeBetweenGenerations <= 0)
		{
			Destroy(this);
			return;
		}
	}

	private void Update()
	{
		//TimingCounter
		timeCount -= Time.deltaTime;

		// Catches up after long frames: with an interval of 0.5 and timeCount at -1.2, it spawns
		// three times and ends at 0.3. Since timeCount starts at 0, the first frame spawns at
		// once.
		while(timeCount < 0)
		{
			timeCount += timeBetweenGenerations;
			Spawn();
		}
	}

	public void Activate()
	{
		this.enabled = true;
	}

	public void Deactivate()
	{
		this.enabled = false;
	}

	protected abstract void Spawn();
}
