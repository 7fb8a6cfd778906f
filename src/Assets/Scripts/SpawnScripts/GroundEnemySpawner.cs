/*
 * Spawns enemies on a randomly chosen ground collider: picks a point across its width, clamped to
 * the camera view when onlyOnScreen is set, then casts a ray back along the collider's direction
 * and places and orients the enemy at the hit. Nothing spawns when no span remains or the ray hits
 * something else first.
 */
using UnityEngine;
using DG.Tweening;

public class GroundEnemySpawner : FighterSpawner
{
	[Header("Grounds")]
	public SpawnCollider[] placesToSpawn;

	public LayerMask groundLayer;
	public LayerMask obstacleLayer;

	public bool onlyOnScreen = true;

    [System.Serializable]
    public class SpawnCollider
    {
        public Collider2D ground;
        public Vector3 directionToCreate;
    }

    public void OnDrawGizmosSelected()
    {
		Gizmos.color = Color.red;

		foreach(var collider in placesToSpawn)
		{
			Gizmos.DrawCube(collider.ground.bounds.center, collider.ground.bounds.size);
			Gizmos.DrawLine(collider.ground.bounds.center, collider.ground.bounds.center + collider.directionToCreate);
		}
    }

    protected override void Spawn()
    {
		var collider = placesToSpawn[Random.Range(0, placesToSpawn.Length)];

		float ratio = Random.Range(0f, 1f);

		var direction = -collider.directionToCreate;

		Vector3 spawnPosition;

		var bounds = collider.ground.bounds;

		Vector2 left, right;

		if(onlyOnScreen)
		{
			GetSpawnPositionLimitersInCamera(Camera.main, bounds, out left, out right);
		}
		else
		{
			GetSpawnPositionLimitersFree(bounds, out left, out right);
		}

		// Clamping leaves left past right when the ground lies entirely off screen.
		if(right.x - left.x < 0) return;

		// Ratio 0.25 lands three quarters of the way from left to right.
		spawnPosition = left * ratio + right * (1 - ratio);

		// Starts offset by directionToCreate and casts back up to 10 units, so an obstacle in
		// between blocks the spawn.
		var ray = Physics2D.Raycast(spawnPosition + collider.directionToCreate, direction, 10f, obstacleLayer.value | groundLayer.value);

		if(ray.collider == collider.ground && ray.distance > 0)
		{
			var monster = Instantiate(enemyToCreate);
			spawned.Add(monster);
			monster.transform.position = ray.point;
			monster.transform.up = ray.normal;
		}
    }

	protected void GetSpawnPositionLimitersInCamera(Camera camera, Bounds bounds, out Vector2 left, out Vector2 right)
	{
		var min = camera.ScreenToWorldPoint(new Vector2(0, 0));
		var max = camera.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height));

		// The third component is dropped on conversion to Vector2.
		left = new Vector3(Mathf.Max(bounds.min.x, min.x),
						  bounds.center.y,
						  bounds.center.y);
		right = new Vector3(Mathf.Min(bounds.max.x, max.x),
						   bounds.center.y,
						   bounds.center.y);
	}

	protected void GetSpawnPositionLimitersFree(Bounds bounds, out Vector2 left, out Vector2 right)
	{
		left = new Vector3(bounds.min.x,
						  bounds.center.y,
						  bounds.center.y);
		right = new Vector3(bounds.max.x,
						   bounds.center.y,
						   bounds.center.y);
	}
}
