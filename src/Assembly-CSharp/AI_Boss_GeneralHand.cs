/*
 * Plays a single hand strike. Each enable turns on a companion switchable, zeroes velocity, shows
 * the platform and starts Attack. The coroutine waits, raycasts along the caster's up axis for
 * ground, warns, then raycasts again. It then tweens the rigidbody to the hit point with the
 * damage object active, shakes the camera and triggers finalAttack. After a pause it pulls back
 * and calls FinishEverything, which turns the switchables off and deactivates. If either raycast
 * misses, the component disables itself and the coroutine ends.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class AI_Boss_GeneralHand : AI_SingleMove
{
	public Switchable handMainSwitchable;
	public Switchable whatToSwitchWith;
	public GameObject damageDealer;
	public LayerMask groundLayer;
	
	public GameObject directionFeedback;
	public Platform platform;
	
	
	/// <summary>
	/// Maximum raycast length when searching for ground.
	/// </summary>
	public float distance = 18f;
	public float waitingTime = 2f;
	public float warningTime = 0.5f;
	/// <summary>
	/// Strike speed in units per second; the tween lasts hit distance divided by this.
	/// </summary>
	public float hitSpeed = 100f;
	public float afterTime = 2f;
	
	public AI_SingleMove finalAttack;
	public float backTweenTime = 1f;
	public float backTweenDistance= 4f;
	
	[Header("Screen Shake")]
	public Vector3 shakeStrength = Vector3.one;
	public float shakeDuration = 1f;
	public Transform caster;
	
	[Header("Sounds")]
	public SoundEffect sfx_OnWaitingFeedback;
	public SoundEffect sfx_OnWarningFeedback;
	public SoundEffect sfx_OnStartAttackFeedback;
	public SoundEffect sfx_OnFinishAttackFeedback;
	

	/// <summary>
	/// Found on this object or a parent; the tweens move it, not the transform.
	/// </summary>
	Rigidbody2D body;
	
	protected override void Awake()
	{
		base.Awake();
		body = GetComponentInParent<Rigidbody2D>();
		if (body == null)
		{
			Debug.LogError("AI_Boss_GeneralHand in " +name+" needs a RigidBody2D in it or its parents!");
		}
		damageDealer.SetActive(false);
	}

	public void OnEnable()
	{
		whatToSwitchWith.TurnOn();
		body.velocity = Vector2.zero;
		damageDealer.SetActive(false);
		platform.gameObject.SetActive(true);
		StartCoroutine(Attack());
	}


	public IEnumerator Attack()
	{
		// Waiting
		WaitingFeedback();
		if (waitingTime > 0)
		{
			yield return new WaitForSeconds(waitingTime);
		}
		
		// Check if there is ground in that direction
		if (Cast().collider == null)
		{
			enabled = false;
			yield break;
		}
		
		WarningFeedback();
		if (warningTime > 0)
		{
			yield return new WaitForSeconds(warningTime);
		}
		
		// Checks if it is still possible to hit
		var hit = Cast();
		if (hit.collider == null)
		{
			enabled = false;
			yield break;
		}
		

		
		StartAttackFeedback();
		// The platform is hidden for the whole strike and shown again after afterTime.
		platform.OnDestroy();
		platform.gameObject.SetActive(false);
		damageDealer.SetActive(true);
		// For example, a hit 18 units away at speed 100 takes 0.18 s. The linear ease keeps the
		// speed constant so the wait matches the tween.
		float timeToTween = hit.distance/hitSpeed;
		body.DOMove(body.transform.position + body.transform.up * hit.distance, timeToTween).SetEase(Ease.Linear);
		yield return new WaitForSeconds(timeToTween);
		damageDealer.SetActive(false);
		SendWalkers();
		
		FinishAttackFeedback();
		if (afterTime > 0)
		{
			yield return new WaitForSeconds(afterTime);
		}

		platform.gameObject.SetActive(true);
		// Retreats backTweenDistance against the up axis; FinishEverything runs only when this
		// tween completes.
		body.DOMove(body.transform.position - body.transform.up * backTweenDistance, backTweenTime).SetEase(Ease.OutCirc).OnComplete(FinishEverything);
	}
	
	public void SendWalkers()
	{
		if (CameraMovement.instance != null)
		{
			CameraMovement.instance.ScreenShake(shakeStrength, shakeDuration, Ease.OutCirc);
		}
		finalAttack.Activate(this, null);
	}
	
	public void FinishEverything()
	{
		platform.OnDestroy();
		whatToSwitchWith.TurnOff();
		handMainSwitchable.TurnOff();
		Deactivate();
	}
	
	/// <summary>
	/// caster falls back to this transform on first use; only groundLayer is hit.
	/// </summary>
	public RaycastHit2D Cast()
	{
		if (caster == null)
		{
			caster = transform;
		}
		return Physics2D.Raycast(caster.position, caster.up, distance, groundLayer.value);
	}
	
	#region Sounds
	protected void WaitingFeedback()
	{
		// The direction marker stays visible through waiting and warning, and StartAttackFeedback
		// hides it.
		directionFeedback.SetActive(true);
		sfx_OnWaitingFeedback.PlaySound(transform);
	}
	
	protected void WarningFeedback()
	{
		sfx_OnWarningFeedback.PlaySound(transform);
	}
	
	protected void StartAttackFeedback()
	{
		directionFeedback.SetActive(false);
		sfx_OnStartAttackFeedback.PlaySound(transform);
	}
	
	
	protected void FinishAttackFeedback()
	{
		sfx_OnFinishAttackFeedback.PlaySound(transform);
	}
	#endregion
}
