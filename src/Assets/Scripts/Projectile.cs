/*
 * Flies a fired projectile in a straight line each physics step, with optional acceleration, until
 * its lifetime or range runs out. It then plays its death effects and passes to Shootable.Die,
 * which pools or destroys it. Shoot places and orients the projectile and sets _shot. FixedUpdate
 * moves only while _shot is set. MakeItReusable clears it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Projectile : Shootable {

	/// <summary>
	/// Each enabled projectile gets a node here: OnEnable adds it and OnDisable removes it, so the
	/// list holds only active projectiles.
	/// </summary>
	public static LinkedList<Projectile> allProjectiles = new LinkedList<Projectile>();

	[Header ("Projectile general")]
	public bool automaticallyShootOnStart;
	public float maxRange;
	public float accelerationPerSecond;
	public bool useTransformUpAsDirection;

	[Header ("Audio")]
	public SoundEffect onStartSFX;
	public SoundEffect onNaturalDeathSFX;

	[Header ("Behaviour based on distance to player")]
	public CheckBounds boundsChecker;

	[Header ("After lifeout instances")]
	public InstantiatePrefabsHelper instantiateAfterLifeOut;

	[HideInInspector] public Vector3 _direction;
	protected Rigidbody2D body;
	bool	_shot, started;
	float 	distanceTraveled;
	float 	lifeTimeCount;
	LinkedListNode<Projectile> node;

	public float lifeTime = 5f;
	public float speed = 10f;
	public float lifeTimeVelocityMultiplierWhenOutOfBounds = 1f;

	protected bool WasShot {
		get {
			return _shot;
		}
	}

	protected virtual void Awake () {
		body = GetComponentInParent<Rigidbody2D>();
	}

	public void Start () {
		if (automaticallyShootOnStart)
			_shot = true;
		// OnEnable runs before Start on the first enable, so this flag lets OnEnable auto-shoot
		// only on later re-enables, such as reuse from a pool.
		started = true;
	}

	public Vector3 Direction {
		get{
			if (useTransformUpAsDirection)
				return transform.up;
			return _direction;
        }

		set{
			if (useTransformUpAsDirection)
				transform.up = value;
			else
				_direction = value;
        }
	}

	public static void KillAllProjectiles () {
		// Copy first: Die can deactivate a projectile, and its OnDisable would then remove it from
		// the list being iterated.
		Projectile[] allProjectilesNow = new Projectile[Projectile.allProjectiles.Count];
		allProjectiles.CopyTo(allProjectilesNow, 0);
		foreach (Projectile proj in allProjectilesNow) {
			proj.Die();
		};
	}

	public override void MakeItReusable () {
		// Keeps a pooled projectile still until it is fired again.
		_shot = false;
		base.MakeItReusable ();
	}

	protected virtual void OnEnable () {
		node = allProjectiles.AddLast(this);

		distanceTraveled = 0f;
		lifeTimeCount    = 0f;

		if ((automaticallyShootOnStart) && started)
			_shot = true;
	}

	protected virtual void OnDisable () {
		if (allProjectiles != null && node != null) {
			allProjectiles.Remove(node);
		}
	}

	public virtual void FixedUpdate () {
		if (!_shot)
			return;

		MoveAndDieFixedUpdate ();
	}

	protected void MoveAndDieFixedUpdate () {
		DepleteLifeTime ();

		if (LifeTimeDepleted())
			Die ();
		else
			MoveFixedUpdate ();
	}

	protected virtual void MoveFixedUpdate () {
		// Step distance is v·dt + ½·a·dt². With speed 10, acceleration 5 and dt 0.02 that is 0.2 +
		// 0.001 = 0.201, and speed then rises by 0.1.
		float moveDistance = speed * Time.fixedDeltaTime + 0.5f * (accelerationPerSecond * Time.fixedDeltaTime * Time.fixedDeltaTime);

		speed += accelerationPerSecond * Time.fixedDeltaTime;

		if (body != null)
			body.MovePosition(body.position + (Vector2)Direction * moveDistance);
		else
			transform.position += Direction * moveDistance;
		distanceTraveled += Mathf.Abs(moveDistance);

		if ((maxRange > 0f) && (distanceTraveled >= maxRange))
			Die();
	}

	protected void DepleteLifeTime () {
		// Out of bounds, lifetime drains at the multiplier's rate; with a multiplier of 3, a 5 s
		// lifetime ends after about 1.67 s.
		float lifeTimeVel = 1f;
		if ((boundsChecker != null) && (!boundsChecker.InBounds))
			lifeTimeVel = lifeTimeVelocityMultiplierWhenOutOfBounds;

		lifeTimeCount += Time.fixedDeltaTime * lifeTimeVel;
	}

	protected bool LifeTimeDepleted () {
		return lifeTimeCount >= lifeTime;
	}

	public override void Shoot (Gun gun, float directionOffset = 0f, float addSpeed = 0f) {
		// Spawns 0.1 units ahead of the gun's shoot point, along its aim.
		Vector2 _position 	= (Vector2)gun.shootFrom.position + gun.AimDirection.normalized * 0.1f;
		Vector3 _direction = transform.up;

		if (directionOffset != 0) {
			_direction = gun.AimDirection.normalized.Rotate(directionOffset);
		} else {
			_direction = gun.AimDirection.normalized;
		}

		Shoot (_position, _direction, addSpeed);
		// Runs last, with zero offsets, only to raise OnShoot once the projectile is placed.
		base.Shoot (gun, 0f, 0f);
	}

	void Shoot (Vector3 position, Vector3 direction, float addSpeed = 0f) {
		_shot = true;

		if (body != null) {
			body.MovePosition(position);
		}
		transform.position = position;

		_direction = direction;

		transform.localScale = Vector3.one;
		transform.up = direction;

		speed += addSpeed;

		if (onStartSFX != null)
			onStartSFX.PlaySound (transform);
	}

	public override void Die () {
		if (onNaturalDeathSFX != null)
			onNaturalDeathSFX.PlaySound (transform);
		if (instantiateAfterLifeOut != null)
			instantiateAfterLifeOut.Instantiate (transform);
		base.Die ();
	}

	[Button]
	public void JustShootUp () {
		if (Application.isPlaying) {
			Shoot (transform.position, transform.up, 0f);
		}
	}
}
