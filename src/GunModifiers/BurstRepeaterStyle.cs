/*
 * While the trigger is held, fires bursts of a fixed number of randomly spread shots, with a delay
 * between bursts. FixedUpdateHold first counts down the burst delay and raises a going-to-burst
 * cue near its end. It then fires one shot each time the shot timer expires. After the last shot,
 * RestartBurst arms the delay again.
 */
using UnityEngine;

public class BurstRepeaterStyle : ActivateableGunModifier, IGunModifier {
	
	public Projectile projectilePrefab;
	public float delayBetweenBursts = 2f;
	public float delayBetweenShots = 0.25f;
	public int numberOfShotsInBurst = 3;
	public float spreadAngle;
	public bool resetBurstOnRelease;
	public bool enableInBurst;

	float _nextShotTimer;
	float _nextBurstTimer;
	int shotsToDo;

	public Feedback feedback = new Feedback ();

	[System.Serializable]
	public class Feedback {

		public Animator animator;
		public string goingToBurstBool;
		public float timeToTell;

		public SoundEffect sfx_goingToBurst;
		public SoundEffectLoop sfx_whileInBurst;

		public Enabler duringBurst;
		bool isItGoingToBurst;

		public void SetGoingToBurst (bool isIt, Transform place) {
			// Ignores calls that repeat the current state, so the going-to-burst sound plays once
			// per countdown.
			if (isIt == isItGoingToBurst)
				return;
			
			if ((animator == null) || (goingToBurstBool == string.Empty))
				return;
			
			if (isIt) {
				sfx_goingToBurst.PlaySound (place);
			}
			
			animator.SetBool (goingToBurstBool, isIt);
			isItGoingToBurst = isIt;
		}

		public void SetBurst (bool isIt, Transform place) {
			duringBurst.SetEnabled(isIt);
			sfx_whileInBurst.SetSound (isIt, place);
		}
	}

	public bool UpdateOnAutoAim {
		get {
			return true;
        }
	}

	protected override void OnEnable () {
		base.OnEnable();

		shotsToDo = numberOfShotsInBurst;

		_nextShotTimer = 0;

		// With enableInBurst, the first burst starts at once instead of waiting
		// delayBetweenBursts.
		if (enableInBurst) {
			_nextBurstTimer = 0f;
			feedback.SetBurst (true, transform);
		} else {
			_nextBurstTimer = delayBetweenBursts;
			feedback.SetBurst (false, transform);
		}
    }

    public virtual void Begin (Gun origin) {
		_nextShotTimer = 0;
	}

	public virtual void FixedUpdateHold (Gun origin) {
		if (_nextBurstTimer > 0) {
			_nextBurstTimer -= Time.fixedDeltaTime;
			// For example, with a delay of 2 and timeToTell 0.5, the cue appears once under 0.5 s
			// remain.
			if (_nextBurstTimer < feedback.timeToTell) {
				feedback.SetGoingToBurst (true, transform);
			}
			if (_nextBurstTimer > 0)
				return;
			feedback.SetGoingToBurst (false, transform);
			feedback.SetBurst (true, transform);
		}

		if (_nextShotTimer > 0)
			_nextShotTimer -= Time.fixedDeltaTime;
		// With delayBetweenShots 0.25 and 3 shots, the first shot fires on the step the burst
		// opens and the next two follow 0.25 s and 0.5 s later. The third shot calls RestartBurst.
		if (_nextShotTimer <= 0) {
			_nextShotTimer = delayBetweenShots;

			ShootOne (origin);

			shotsToDo--;

			if (shotsToDo <= 0)
				RestartBurst ();

		}
	}

	void ShootOne (Gun origin) {
		origin.Shoot (projectilePrefab, Random.Range (-spreadAngle, spreadAngle), 0f);
	}

	void RestartBurst () {
		_nextBurstTimer = delayBetweenBursts;
		_nextShotTimer = 0f;
		shotsToDo = numberOfShotsInBurst;
		feedback.SetBurst (false, transform);
	}

	public virtual void Release (Gun origin) {
		if (resetBurstOnRelease)
			RestartBurst ();
	}

	public virtual void Interrupt (Gun origin) {
		if (resetBurstOnRelease)
			RestartBurst ();
	}

	public virtual void OnSecondaryShotSuccess (Gun origin) {

	}
}
