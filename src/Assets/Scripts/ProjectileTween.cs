/*
 * Tweens the projectile on the fixed update from just ahead of the gun's shoot point to a set
 * distance along the rotated aim. When the tween completes, it plays its death sound, spawns its
 * prefabs and dies.
 */
using UnityEngine;

using DG.Tweening;

public class ProjectileTween : Shootable {

	Rigidbody2D body;

	public Ease ease = Ease.Linear;
	[Header ("Gameplay")]
	public float distanceTraveled = 1f;
	public float duration;
	Tweener tween;

	public InstantiatePrefabsHelper instantiateOnNaturalDeath;

	[Header ("Audio")]
	public SoundEffect onStartSFX;
	public SoundEffect onNaturalDeathSFX;

	void Awake () {
		body = GetComponentInParent<Rigidbody2D>();
	}

	void OnDisable () {
		if (tween != null) {
			// Passing false kills the tween without completing it, so a projectile disabled
			// mid-flight skips OnTweenComplete.
			tween.Kill(false);
		}
	}

	public override void Shoot (Gun gun, float directionOffset = 0f, float addSpeed = 0f) {
		base.Shoot (gun, 0f, 0f);

		Vector2 _direction = gun.RotatedDirection(directionOffset);

		Vector3 shootOrigin = gun.shootFrom.position + (Vector3)gun.AimDirection * 0.1f;

		Vector3 targetPosition = shootOrigin + (Vector3)((_direction) * (distanceTraveled - 0.1f));

		// Extra speed shortens the tween. For example, duration 1, addSpeed 2 and distance 4 give
		// 1 − 2/4 = 0.5, and the result is clamped at 0.
		float d = Mathf.Max(0f, duration - addSpeed / distanceTraveled);

		transform.up = _direction;

		if (body != null) {
			body.MovePosition (shootOrigin);
			transform.position = shootOrigin;
			tween = body.DOMove(targetPosition, d).SetUpdate (UpdateType.Fixed);

		} else {
			transform.position = shootOrigin;
			tween = transform.DOMove(targetPosition, d).SetUpdate (UpdateType.Fixed);
		}

        tween.SetEase (ease);
		tween.OnComplete (OnTweenComplete);

		onStartSFX.PlaySound (transform);
	}

	public void OnTweenComplete () {
		NaturalDeath ();
	}

	void NaturalDeath () {
		
		onNaturalDeathSFX.PlaySound (transform);
		instantiateOnNaturalDeath.Instantiate (transform);

		Die ();
	}
}
