/*
 * Holding the trigger builds charge over fixed steps. Each time the charge passes the next shell's
 * threshold, that shell becomes the one to fire, so later shells replace earlier ones. The shells
 * come from the current level of the sibling powerup controller. Release fires the armed shell, or
 * plays interrupt feedback when none is armed, and both paths reset the charge. Animator values,
 * sound loops, toggled objects and repeating gush and flash effects follow the charge state, and
 * SetDelays switches their intervals between uncharged and charged values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(ChargedShotgunStylePowerupController))]
public class ChargedShotgunStyle : ActivateableGunModifier, IGunModifier {

	private ChargedShotgunStylePowerupController powerupController;

	/// <summary>
	/// Seconds held since the last reset. It is not reset between shells, so every
	/// totalChargeNeeded is measured from the start of the hold.
	/// </summary>
	private float charge;
	/// <summary>
	/// Index of the next shell to arm; when it equals Shells.Count the gun is fully charged.
	/// </summary>
	private int nextShell;
	/// <summary>
	/// The last shell whose threshold was passed; null means Release has nothing to fire.
	/// </summary>
	private Shell toShoot;
	
	public string chargeFloat = "Charge";
	public string chargedTrigger = "Charged";
	public string brightBool = "Bright";
	
	[System.Serializable]
	public class Shell {
		public float totalChargeNeeded;
		public Shootable projectileToShoot;
		public int amountOfProjectiles;
		public float coneWidth;

		public bool feedbackWhenCharged; 
		[Header("Feedback")]
		public SoundEffect sfxOnShoot;

		/// <summary>
		/// Fires copies spread evenly from -coneWidth to +coneWidth. A count of zero or less
		/// returns false, and the caller then plays interrupt feedback. A single projectile goes
		/// straight ahead and returns before Feedback runs.
		/// </summary>
		public bool Shoot(Gun origin, Transform soundOrigin) {
			if (amountOfProjectiles <= 0)
				return false;
			else if (amountOfProjectiles == 1) {
				origin.Shoot(projectileToShoot, 0, 0);
				return true;
			}
			else {
				// The step across a span of 2 * coneWidth; for example, coneWidth 10 with 5
				// projectiles gives 5, firing at -10, -5, 0, 5 and 10.
				float iOpening = coneWidth * 2 / (amountOfProjectiles - 1);
				float i = -coneWidth;
				for (int j = 0; j < amountOfProjectiles; j++) {
					origin.Shoot(projectileToShoot, i, 0);
					i += iOpening;
				}
			}
			Feedback(soundOrigin);
			return true;
		}

		private void Feedback(Transform soundOrigin) {
			sfxOnShoot.PlaySound(soundOrigin);
		}
	}

	[Header("Feedback")] 
	public VFXSystem boomVFX;

	public Transform soundOrigin;
	public SoundEffectLoop sfxChargingLoop;
	public GameObject onWhileCharging; //can be null
	public SoundEffectLoop sfxChargedLoop;
	public GameObject onWhileCharged; //can be null

	public VFXSystem vfxOnCharged;
	public Animator feedback;

	private int chargeFloatHash;
	private int chargedTriggerHash;
	private int shootingBoolHash;

	public IVFXCatcher[] gushVFX;
	public IVFXCatcher[] constantGushVFX;

	public float gushDelayWhenNotCharged = 0.75f;
	public float gushDelayWhenCharged = 0.25f;

	public float delayBetweenFeedbackShotsNotCharged = 0.5f;
	public float delayBetweenFeedbackShotsCharged = 0.1f;
	public float shootingOnDelay = 0.05f;

	private float gushDelayCount;
	private float gushDelay;
	private float shotDelayCount;
	private float shotDelay;

	/// <summary>
	/// Lets Release skip replaying charged feedback that was already given during the hold.
	/// </summary>
	private bool gaveChargedFeedback;

	public bool UpdateOnAutoAim { get { return false; } }
	protected override void Awake() {
		SetDelays(false);
		base.Awake();
		powerupController = GetComponent<ChargedShotgunStylePowerupController>();
		chargeFloatHash = Animator.StringToHash(chargeFloat);
		chargedTriggerHash = Animator.StringToHash(chargedTrigger);
		shootingBoolHash = Animator.StringToHash(brightBool);

		if (soundOrigin == null)
			soundOrigin = transform;
	}

	private void ResetCharge() {
		charge = 0;
		nextShell = 0;
		toShoot = null;
		gaveChargedFeedback = false;
	}

	/// <summary>
	/// Read fresh on every access, so a level change on the controller applies to the next lookup.
	/// </summary>
	private List<Shell> Shells {
		get { return powerupController.GetCurrentShellList(); }
	}

	private Shell GetNextShell() {
		return Shells[nextShell];
	}

	private bool IsFullyCharged() {
		return nextShell >= Shells.Count;
	}

	public void Begin(Gun origin) {
		ResetCharge();
		StartConstantGushVFX();
	}

	/// <summary>
	/// Does nothing unless the gun reports firing. Once fully charged, the feedback timers still
	/// tick but the charge stops growing.
	/// </summary>
	public void FixedUpdateHold(Gun origin) {
		if (!origin.IsFiring())
			return;

		FeedbackFixedUpdate();

		if (IsFullyCharged())
			return;

		// The charge is zero only on the first counted step after a reset, so the charging loop
		// starts once per hold.
		if (charge == 0)
			FeedbackStartCharge(origin);

		charge += Time.fixedDeltaTime;

		Shell next = GetNextShell();

		FeedbackCharge(next);

		// For example, thresholds 0.5 and 1.5 with a 0.02 s step arm shell 0 once the charge
		// reaches about 0.52, and shell 1 about a second later; at most one shell is armed per
		// step.
		if (charge > next.totalChargeNeeded) {
			toShoot = next;
			nextShell++;
			if (next.feedbackWhenCharged)
				FeedbackCharged();
		}
	}

	/// <summary>
	/// Forces charged feedback if it was skipped, for example when the armed shell has
	/// feedbackWhenCharged off. The constant gush is stopped only here.
	/// </summary>
	public void Release(Gun origin) {
		if (toShoot != null) {
			if (toShoot.Shoot(origin, soundOrigin)) {
				if (!gaveChargedFeedback)
					FeedbackCharged();
				FeedbackShoot(origin);
			} else
				FeedbackInterrupt();
		} else
			FeedbackInterrupt();
		StopConstantGushVFX();
		ResetCharge();
	}

	public virtual void Interrupt(Gun origin) {
		FeedbackInterrupt();
		ResetCharge();
	}

	public virtual void OnSecondaryShotSuccess(Gun origin) {
		FeedbackInterrupt();
		ResetCharge();
	}

	private void FeedbackStartCharge(Gun origin) {
		sfxChargingLoop.BeginSound(soundOrigin);
		if (onWhileCharging != null)
			onWhileCharging.SetActive(true);
	}

	private void FeedbackCharge(Shell next) {
		if (feedback == null)
			return;
		feedback.SetFloat(chargeFloatHash, Mathf.InverseLerp(0, next.totalChargeNeeded, charge));
	}

	/// <summary>
	/// Without an animator it returns early, so the sounds, objects and timers stay as they were
	/// and gaveChargedFeedback stays false.
	/// </summary>
	private void FeedbackCharged() {
		if (feedback == null)
			return;
		gaveChargedFeedback = true;
		feedback.SetTrigger(chargedTriggerHash);
		if (vfxOnCharged != null)
			vfxOnCharged.Play();

		if(sfxChargingLoop!=null)
			sfxChargingLoop.EndSound(soundOrigin);
		if (onWhileCharging != null)
			onWhileCharging.SetActive(false);

		if (sfxChargedLoop != null)
			sfxChargedLoop.BeginSound(soundOrigin);
		if (onWhileCharged != null)
			onWhileCharged.SetActive(true);

		PlayGushVFX();

		SetDelays(true);
	}

	private void FeedbackShoot(Gun origin) {
		if (feedback == null)
			return;
		if (sfxChargingLoop != null)
			sfxChargingLoop.EndSound(soundOrigin);
		if (onWhileCharging != null)
			onWhileCharging.SetActive(false);
		if (sfxChargedLoop != null)
			sfxChargedLoop.EndSound(soundOrigin);
		if (onWhileCharged != null)
			onWhileCharged.SetActive(false);

		feedback.SetFloat(chargeFloatHash, 0);
		boomVFX.transform.rotation = Quaternion.FromToRotation(Vector3.up, (Vector3)origin.AimDirection);
		// Points the boom effect's up axis along the aim and places it half a unit ahead of the
		// muzzle.
		boomVFX.transform.position = origin.shootFrom.position + (Vector3)origin.AimDirection.normalized * 0.5f;
		boomVFX.Play(boomVFX.transform);
		PlayGushVFX();

		SetDelays(false);
	}

	private void FeedbackInterrupt() {
		sfxChargingLoop.EndSound(soundOrigin);
		if (onWhileCharging != null)
			onWhileCharging.SetActive(false);
		sfxChargedLoop.EndSound(soundOrigin);
		if (onWhileCharged != null)
			onWhileCharged.SetActive(false);
		if (feedback == null)
			return;
		feedback.SetFloat(chargeFloatHash, 0);

		SetDelays(false);
	}

	/// <summary>
	/// Each loop plays once per elapsed interval and catches up if one step covers several
	/// intervals; an interval of zero or less turns that effect off.
	/// </summary>
	private void FeedbackFixedUpdate() {
		gushDelayCount -= Time.fixedDeltaTime;
		while(gushDelayCount <= 0 && gushDelay > 0) {
			gushDelayCount += gushDelay;
			PlayGushVFX();
		}

		shotDelayCount -= Time.fixedDeltaTime;
		while (shotDelayCount <= 0 && shotDelay > 0) {
			shotDelayCount += shotDelay;
			StartCoroutine(ShootBrightFeedback());
			
		}

	}

	/// <summary>
	/// Zeroing the counters makes the new rhythm play on the very next fixed step.
	/// </summary>
	private void SetDelays(bool chargeComplete) {
		gushDelay = chargeComplete ? gushDelayWhenCharged : gushDelayWhenNotCharged;
		gushDelayCount = 0;

		shotDelay = chargeComplete ? delayBetweenFeedbackShotsCharged : delayBetweenFeedbackShotsNotCharged;
		shotDelayCount = 0;

	}

	private void PlayGushVFX() {
		foreach (var vfxCatcher in gushVFX) {
			vfxCatcher.Get().Play();
		}
	}

	private void StartConstantGushVFX() {
		foreach (var vfxCatcher in constantGushVFX) {
			vfxCatcher.Get().Play();
		}
	}

	private void StopConstantGushVFX() {
		foreach (var vfxCatcher in constantGushVFX) {
			vfxCatcher.Get().Stop();
		}
	}

	/// <summary>
	/// Turns the animator's bright flag on for shootingOnDelay seconds.
	/// </summary>
	private IEnumerator ShootBrightFeedback() {
		feedback.SetBool(shootingBoolHash, true);
		yield return new WaitForSeconds(shootingOnDelay);
		feedback.SetBool(shootingBoolHash, false);
	}
}
