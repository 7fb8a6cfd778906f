/*
 * Runs a four-stage boss fight as a state machine: Update calls the update method of currentPhase,
 * and ChangePhase runs the new phase's start routine before storing it. Stage one only fires an
 * intro trigger and waits for EndIntro, which moves to stage two, where hand strikes and a head
 * attack take turns. All stages share the single timeLeft countdown. When health falls below
 * ratioToStartThirdPhase, stage three scales a global scroll velocity and soldier spawn chance
 * with remaining health, then opens the last arena once its timer runs out. The OnDie event of
 * BossHealthContainer forces the finale, which ends by destroying this object.
 */
using System;
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(BossHealthContainer))]
public class AI_Boss_General : MonoBehaviour
{
	public enum GeneralPhase 
	{
		FIRST,
		SECOND,
		THIRD,
		FINALE
	};
		
	/// <summary>
	/// Update reads this every frame; ChangePhase sets it. Its inspector value chooses which start
	/// routine OnEnable runs.
	/// </summary>
	public GeneralPhase currentPhase;

	public StoryEvent bossStoryEvent;
	public GameObject theFirstPhase;
	public Switchable leftHand;
	public Switchable rightHand;
	public Transform head;
	/// <summary>
	/// Filled lazily by CreateHead; null until phase two begins.
	/// </summary>
	AI_Boss_GeneralHead headItself;
	public ScreenFXController quickFlash;
	BossHealthContainer health;
	
	/// <summary>
	/// World-space area where hand copies are placed at random; its center is also where the head
	/// body is moved.
	/// </summary>
	public Rect spawnRectangle;

	/// <summary>
	/// Shared countdown, reused as the delay between attacks in phase two, the transition time in
	/// phase three and the death animation time in the finale.
	/// </summary>
	float timeLeft;
	/// <summary>
	/// Stays null when no object is tagged Player, and then RandomizeHandRotation leaves hands
	/// unrotated.
	/// </summary>
	Platformer target;
	
	
	[Header("First phase")]
	public Animator animatorForFirstPhase;
	/// <summary>
	/// Seconds until the next left hand spawns; it only counts down while the left slot is free.
	/// </summary>
	[SerializeField, ReadOnly] float timeLeftLeftHand;
	/// <summary>
	/// The live left copy; it is destroyed before a replacement spawns and in FlashAndClean.
	/// </summary>
	Switchable leftHandInstance;
	[SerializeField, ReadOnly] float timeLeftRightHand;
	Switchable rightHandInstance;
	/// <summary>
	/// Hands spawned in the current Hands attack, compared against numberOfHandsPerAttack; reset by
	/// ChangeAttack(Hands) and StartPhase2.
	/// </summary>
	[SerializeField, ReadOnly] int numberOfHandsGiven;
	/// <summary>
	/// Spike has no behaviour of its own; UpdatePhase2 turns it straight into Head.
	/// </summary>
	[ReadOnly] public SecondPhaseAttack currentAttack;
	public enum SecondPhaseAttack { Hands, Head, Spike }
	[Header("Second Phase")]
	public float minTimeForHandAttack = 2f;
	public float maxTimeForHandAttack = 4f;
	public float extraTimeForRightHandAttack = 1.5f;
	public float betweenAttacksDelay = 2f;
	public float timeForHeadAttack = 3.25f;
	
	public int numberOfHandsPerAttack = 3;
	/// <summary>
	/// Health fraction at which phase two ends; 0.334 means just under a third left.
	/// </summary>
	public float ratioToStartThirdPhase = 0.334f;
	
	[Header("Third Phase")]
	public SoundEffect sfxOnStartTransformation;
	public ScreenFXController fadeTeleport;
	public Animator transitionAnimator;
	public float timeForTransition = 4f;
	public Switchable thirdPhaseSwitchable;
	/// <summary>
	/// These two map health to a 0..1 ratio for velocity and soldier chance. With the defaults,
	/// health 0.217 gives ratio 0.5, velocity 1.5 and chance 0.125.
	/// </summary>
	public float lifeRatioToMin = 0.334f;
	public float lifeRatioToMax = 0.1f;
	public float minVelocity = 1f;
	public float maxVelocity = 2f;
	public float minChanceSoldier = 0f;
	public float maxChanceSoldier = 0.25f;

	[Header("End")]
	public SoundEffect sfxOnDie;
	public ScreenFXController theLastFadeOut;
	public Switchable finalSwitchable;
	public Switchable mapSwitchable;
	public GameObject[] deactivateWhenLastHit;
	public Animator deathAnimator;
	public float timeForDeathAnimation = 4f;
	public string deathTriggerString = "Death";

	void Awake()
	{
		// Caches the player and the health component. The hand fields are templates, so they are
		// hidden here and only their copies ever appear.
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player != null)
		{
			target = player.GetComponent<Platformer>();
		}

		health = GetComponent<BossHealthContainer>();
		leftHand.gameObject.SetActive(false);
		rightHand.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Runs the start routine directly, without ChangePhase. OnDisable removes the death handler,
	/// so re-enabling never subscribes it twice.
	/// </summary>
	public void OnEnable()
	{
		StartPhase(currentPhase);
		health.OnDie += OnBossDeath;
	}
	
	void OnDisable()
	{
		health.OnDie -= OnBossDeath;
	}
	
	public void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(1f, 0, 0, 0.5f);
		Gizmos.DrawWireCube(spawnRectangle.center, spawnRectangle.size);
	}
	
	public Transform InstantiatePrefab(Transform prefab)
	{
		Transform instance = (Transform)Instantiate(prefab);
		instance.SetParent(transform);
		return instance;

	}
	
	/// <summary>
	/// The random number is drawn before the null check. If the player stands still on the ground,
	/// the hand takes the player's rotation turned by 180, 90 or 270 degrees, about a third each,
	/// and never 0. Otherwise it gets one of four world angles with equal odds. For example, 0.5
	/// with an idle grounded player gives the player's rotation plus 90.
	/// </summary>
	public void RandomizeHandRotation(Transform instance)
	{
		float number = UnityEngine.Random.Range(0f, 1f);
		if (target == null)
		{
			return;
		}
	    
		if (!target.IsMoving() && target.IsGrounded())
		{
			if (number < 0.334)
			{
				instance.rotation = target.transform.rotation;
				instance.Rotate(0f, 0f, 180f);
			}
			else if (number < 0.667)
			{
				instance.rotation = target.transform.rotation;
				instance.Rotate(0f, 0f, 90f);
			}
		    else
		    {
			    instance.rotation = target.transform.rotation;
				instance.Rotate(0f, 0f, 270f);
		    }
		}
	    else
	    {
	        if (number < 1f/4f)
	        {
	            instance.rotation = Quaternion.Euler(0f, 0f, 0f);
	        }
	        else if (number < 2f/4f)
	        {
	            instance.rotation = Quaternion.Euler(0f, 0f, 90f);
	        }
	        else if (number < 3f/4f)
	        {
	            instance.rotation = Quaternion.Euler(0f, 0f, 180f);
	        }
	        else
	        {
	            instance.rotation = Quaternion.Euler(0f, 0f, 270f);
	        }
	    }
	}
	
	public void RandomizeHandPosition(Transform instance)
	{
		// Uniform point inside spawnRectangle with z fixed at 0.
		instance.position = new Vector3(UnityEngine.Random.Range(spawnRectangle.xMin, spawnRectangle.xMax), UnityEngine.Random.Range(spawnRectangle.yMin, spawnRectangle.yMax), 0);
	}
	
	/// <summary>
	/// Only runs a start routine; it does not change currentPhase.
	/// </summary>
	public void StartPhase(GeneralPhase next)
	{
		switch (next)
		{
			case GeneralPhase.FIRST: StartPhase1(); break;
			case GeneralPhase.SECOND: StartPhase2(); break;
			case GeneralPhase.THIRD: StartPhase3(); break;
			case GeneralPhase.FINALE: StartPhase4(); break;
		}
	}
	
	void ChangePhase(GeneralPhase next)
	{
		// The start routine runs before the assignment, so it still sees the previous
		// currentPhase.
		StartPhase(next);
		currentPhase = next;
	}
	
	protected void Update()
	{
		
		switch (currentPhase)
		{
			case GeneralPhase.FIRST: UpdatePhase1(); break;
			case GeneralPhase.SECOND: UpdatePhase2(); break;
			case GeneralPhase.THIRD: UpdatePhase3(); break;
			case GeneralPhase.FINALE: UpdatePhase4(); break;
		}
	}

	Switchable CreateSingleHand(Switchable handFrom)
	{
		// The copy is not parented to the boss; it is placed, rotated and activated here, and the
		// caller turns it on.
		Switchable instance = (Switchable)Instantiate(handFrom);
		Transform handTrans = instance.transform;
		RandomizeHandPosition(handTrans);
		RandomizeHandRotation(handTrans);
		instance.gameObject.SetActive(true);
		return instance;
	}
	
	/// <summary>
	/// Spawns nothing itself; it only seeds the two spawn timers. Left draws from [0, max-min) and
	/// right from [min, max-min) plus the extra time. With 2 and 4 that gives left 0..2 s and right
	/// Range(2,2)+1.5 = 3.5 s.
	/// </summary>
	[ContextMenu("Create hands")]
	void CreateHands()
	{
		timeLeftLeftHand = UnityEngine.Random.Range(0f, maxTimeForHandAttack - minTimeForHandAttack);
        timeLeftRightHand = UnityEngine.Random.Range(minTimeForHandAttack, maxTimeForHandAttack - minTimeForHandAttack) + extraTimeForRightHandAttack;
	}
	
	void CreateHead()
	{
		// The lookup runs only once. It needs a child of head named "UnHidden" carrying
		// AI_Boss_GeneralHead; otherwise Find returns null and GetComponent throws.
		if (headItself == null)
		{
			headItself = head.Find("UnHidden").GetComponent<AI_Boss_GeneralHead>();
			headItself.body.transform.position = spawnRectangle.center;
			head.gameObject.SetActive(true);
		}
	}
	
	#region phase 1
	void StartPhase1()
	{
		// UpdatePhase1 is empty, so phase one lasts until EndIntro is called.
		animatorForFirstPhase.SetTrigger("Intro");
	}
	
	public void EndIntro()
	{
		// currentAttack is left as it is, so phase two opens with whichever attack it holds.
		CreateHands();
		ChangePhase(GeneralPhase.SECOND);
	}
	
	void UpdatePhase1()
	{
		
	}
	#endregion
	
	// SECOND PHASE
	#region phase 2
	void ChangeAttack(SecondPhaseAttack attack)
	{
		// Every attack switch begins with betweenAttacksDelay seconds of waiting, counted down by
		// that attack's update before it acts.
		currentAttack =attack;
		timeLeft = betweenAttacksDelay;

		
		switch (attack)
		{
			case SecondPhaseAttack.Hands:
				numberOfHandsGiven = 0;
			break;
			case SecondPhaseAttack.Head:break;
			case SecondPhaseAttack.Spike:break;
		}
	}
	
	void StartPhase2()
	{
		numberOfHandsGiven = 0;
		CreateHead();
		// Zero delay, so the first attack acts on the next frame.
		timeLeft = 0;
	}
	
	void UpdatePhase2()
	{
		switch (currentAttack)
		{
			case SecondPhaseAttack.Hands:
			HandAttackUpdate(numberOfHandsPerAttack);
			break;
			case SecondPhaseAttack.Head:
			HeadAttackUpdate();
			break;
		    case SecondPhaseAttack.Spike:
		        // Switching to Head here also restarts the delay.
		        ChangeAttack(SecondPhaseAttack.Head);
		        break;
		}
		
		// Health is checked every frame after the attack update, so crossing the threshold leaves
		// phase two whatever attack is running.
		if (health.GetHealthPercentage() < ratioToStartThirdPhase)
		{
			ChangePhase(GeneralPhase.THIRD);
		}
	}
	
	void HeadAttackUpdate()
	{
		if (timeLeft > 0)
		{
			timeLeft -= Time.deltaTime;
			return;
		}
		
		// The IsOn guard turns the head on once and stops OnHeadComplete from being added again
		// every frame while the head is active.
		if (!headItself.IsOn())
		{
			headItself.TurnOn();
			health.ShowBossHealth();
			headItself.OnReadyToLeave += OnHeadComplete;
		}
	}
	
	void OnHeadComplete()
	{
		// Unsubscribes first, then reseeds the hand timers with the CreateHands formulas, so phase
		// two loops Hands, Head, Hands.
		headItself.OnReadyToLeave -= OnHeadComplete;
		headItself.TurnOff();
		timeLeftLeftHand = UnityEngine.Random.Range(0f, maxTimeForHandAttack - minTimeForHandAttack);
        timeLeftRightHand = UnityEngine.Random.Range(minTimeForHandAttack, maxTimeForHandAttack - minTimeForHandAttack) + extraTimeForRightHandAttack;
		ChangeAttack(SecondPhaseAttack.Hands);
	}

	/// <summary>
	/// A cap of zero or less means no limit and no switch to Head.
	/// </summary>
	void HandAttackUpdate(int maxNumberOfHands = 0)
	{
		if (timeLeft > 0)
		{
			timeLeft -= Time.deltaTime;
			return;
		}

		// True when the slot is free: either no copy exists yet or the copy reports IsOn(false) as
		// false.
		bool leftOn = leftHandInstance == null ||leftHandInstance != null && !leftHandInstance.IsOn(false);
		bool rightOn = rightHandInstance == null ||rightHandInstance != null && !rightHandInstance.IsOn(false);
		
		// The head attack starts only once the cap is reached and both hands are finished, so the
		// last strikes complete first.
		if (maxNumberOfHands > 0 && leftOn && rightOn && numberOfHandsGiven >= maxNumberOfHands)
		{
			ChangeAttack(SecondPhaseAttack.Head);
			return;
		}
		bool canInstantiate = maxNumberOfHands <= 0 || maxNumberOfHands > 0 && numberOfHandsGiven < maxNumberOfHands;
		
		if (leftOn && canInstantiate)
		{
			// Each side's timer runs only while its slot is free. Each new wait is drawn from
			// [min, max), 2 to 4 seconds by default.
			timeLeftLeftHand -= Time.deltaTime;
			if (timeLeftLeftHand <= 0)
			{
				timeLeftLeftHand = UnityEngine.Random.Range(minTimeForHandAttack, maxTimeForHandAttack);
				if (leftHandInstance != null)
				{
					// The old copy is destroyed first, so at most one copy per side exists.
					Destroy(leftHandInstance.gameObject);
				}
				leftHandInstance = CreateSingleHand(leftHand);
				leftHandInstance.TurnOn();
				numberOfHandsGiven++;
			}
		}
		
		if (rightOn && canInstantiate)
		{
			timeLeftRightHand -= Time.deltaTime;
			if (timeLeftRightHand <= 0)
			{
				timeLeftRightHand = UnityEngine.Random.Range(minTimeForHandAttack, maxTimeForHandAttack);
				if (rightHandInstance != null)
				{
					Destroy(rightHandInstance.gameObject);
				}
				rightHandInstance = CreateSingleHand(rightHand);
				rightHandInstance.TurnOn();
				numberOfHandsGiven++;
			}
		}
	}
	#endregion

	Vector3 GetSoundPosition(Vector3 pos)
	{
		// Vector3 is a struct, so the caller's value is untouched; the sound plays at z 0.
		pos.z = 0;
		return pos;
	}
	#region phase 3
	void StartPhase3()
	{
		// From here timeLeft measures the transition before the last arena can open.
		timeLeft = timeForTransition;
		sfxOnStartTransformation.PlaySound(GetSoundPosition(head.position));
		FlashAndClean();
		PersistentSingleton<GameManager>.instance.GetPlayer().Fluctuate();
		leftHand.gameObject.SetActive(false);
		rightHand.gameObject.SetActive(false);
		transitionAnimator.gameObject.SetActive(true);
		headItself.ToFinalMode();
		health.ShowBossHealth();
		// Soldier spawning starts at its minimum chance; UpdatePhase3 raises it as health drops.
		InstantiatePrefabOnEnable.globalChance = minChanceSoldier;
	}

	void UpdatePhase3()
	{
		timeLeft -= Time.deltaTime;
		// Once the third-phase switchable is on, this condition stays false, so the else branch
		// keeps scaling velocity and chance every frame.
		if (timeLeft < 0 && !thirdPhaseSwitchable.IsOn(false))
		{
			StartLastPhase();
		}
		else
		{
			// InverseLerp clamps to 0..1, so health above lifeRatioToMin gives the minimum and
			// health below lifeRatioToMax gives the maximum.
			float ratio = Mathf.InverseLerp(lifeRatioToMin, lifeRatioToMax, health.GetHealthPercentage());
			ConstantMovement.ChangeGlobalPoolVelocity(new Vector2(Mathf.Lerp(minVelocity, maxVelocity, ratio), 0));
			InstantiatePrefabOnEnable.globalChance = Mathf.Lerp(minChanceSoldier, maxChanceSoldier, ratio);
		}


	}

	void StartLastPhase()
	{
		// The guard makes the arena switch happen once. It zooms the camera to size 1, hides the
		// first arena, the head and the transition, then turns on the last arena.
		if (thirdPhaseSwitchable.IsOn(false))
		{
			return;
		}
		
		fadeTeleport.DoInversed();
		Camera.main.orthographicSize = 1;
		theFirstPhase.SetActive(false);
		headItself.gameObject.SetActive(false);
		transitionAnimator.gameObject.SetActive(false);
		thirdPhaseSwitchable.TurnOn();
	}
	#endregion

	#region phase 4
	void StartPhase4()
	{
		FlashAndClean();
		// Scrolling drops to half of minVelocity (0.5 with defaults) and soldier spawning stops.
		ConstantMovement.ChangeGlobalPoolVelocity(new Vector2(minVelocity * 0.5f, 0));
		InstantiatePrefabOnEnable.globalChance = 0;
		timeLeft = timeForDeathAnimation;
		foreach (var item in deactivateWhenLastHit)
		{
			item.SetActive(false);
		}
		deathAnimator.SetTrigger(deathTriggerString);
	}

	void UpdatePhase4()
	{
		timeLeft -= Time.deltaTime;
		
		// FinishEverything destroys this object, so Update stops after that frame.
		if (timeLeft < 0)
		{
			FinishEverything();
		}
	}

	void FinishEverything()
	{
		// The story event is unlocked only if a StoryManager exists. The camera then returns to
		// size 4 before the final switchables turn on.
		if (PersistentSingleton<StoryManager>.instance)
		{
		    PersistentSingleton<StoryManager>.instance.UnlockEvent(bossStoryEvent);		
		}
		
		Camera.main.orthographicSize = 4;
		theLastFadeOut.DoInversed();
		finalSwitchable.TurnOn();
		mapSwitchable.TurnOn();
		Destroy(gameObject);
	}

	void OnBossDeath(HealthEffectType type, IHealthContainer health)
	{
		// The health parameter hides the field; the sound plays at the dying container's position.
		sfxOnDie.PlaySound(GetSoundPosition(health.transform.position));
		ChangePhase(GeneralPhase.FINALE);
	}
	#endregion
	
	void FlashAndClean()
	{
		// The references are not cleared. Unity's overloaded null check treats destroyed objects
		// as null, so later checks see the slots as empty.
		if (leftHandInstance != null)
		{
			Destroy(leftHandInstance.gameObject);
		}

		if (rightHandInstance != null)
		{
			Destroy(rightHandInstance.gameObject);
		}

		quickFlash.Do();
		Projectile.KillAllProjectiles();
		HealthContainer.KillAllHealthContainers(new [] { "Player", "Boss"});
	}
}
