/*
 * Counts down each frame and, per elapsed interval, prunes destroyed or dead entries from spawned
 * and calls the subclass's Spawn while under maxMonsters (zero or less means no cap); a
 * nonpositive interval removes the component.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public abstract class FighterSpawner : MonoBehaviour
{
    public HealthContainer enemyToCreate;
    public int maxMonsters;
	public float timeBetweenGenerations;
	protected float timeCount;
	protected List<HealthContainer> spawned = new List<HealthContainer>();

	private void Start()
	{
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

		// Loops so a long frame catches up: interval 0.5 and delta 1.2 gives three passes.
		while(timeCount < 0)
		{
			timeCount += timeBetweenGenerations;
			spawned.RemoveAll(monster => monster == null || monster.IsDead);
			if(maxMonsters <= 0 || spawned.Count < maxMonsters) Spawn();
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
