/*
 * Drives a boss head through a timed state machine: it appears, makes a run of tweened hops, then
 * attacks, and goes back to hopping after each attack. Update runs the per-frame logic for the
 * current state. FixedUpdate pushes the body with forces only while the gun is out. ChangeState
 * clears the shared effects first: gun, push flag, scream bool and timer. The first attack after
 * each TurnOn spawns wisp enemies, and every later one is a shooting phase. Once the attack count
 * passes amountOfAttacksGivenPerAppearence, the end of a hop run raises OnReadyToLeave instead of
 * starting another attack.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class AI_Boss_GeneralHead : AI_Agent {

    public delegate void DelHeadEvent();
    /// <summary>
    /// Raised from the hop sequence's completion once enough attacks have happened. No new state is
    /// entered afterwards, so a listener has to call TurnOff, TurnOn or ToFinalMode.
    /// </summary>
    public event DelHeadEvent OnReadyToLeave;

    public Rigidbody2D body;
    public Switchable mainSwitchable;
    /// <summary>
    /// Turned on only when entering Lasers. It is turned off on entering Moving or CreateEnemies,
    /// and in TurnOff and ToFinalMode.
    /// </summary>
    [SerializeField]
    private Switchable interactableSwitchable;

    public GameObject gunObject;

    public State currentState;

    /// <summary>
    /// Shared by UpdateAppearing and MakeMovements, so appearingVFX is switched on at most once per
    /// appearing phase or per hop run. MakeMovements clears it each time it builds a sequence.
    /// </summary>
    private bool usedAppearVFX;
    public VFX appearingVFX;

    [Header("General stuff")]
    public string targetTag = "Player";
    /// <summary>
    /// The leave check uses '&gt;', so with 2 the head makes three attacks before leaving: enemies
    /// (count 1), lasers (2), lasers (3).
    /// </summary>
    public int amountOfAttacksGivenPerAppearence = 2;

    [Header("Appearing delay")]
    public float appearingDelaySeconds = 4f;
    public float appearingVFXTime = 1f;

    [Header("Movement phase")]
    // Rect of possible points to tween on.
    public Rect possibleTweenRect;
    public float movementDuration = 0.5f;
    /// <summary>
    /// Hops per run. Every hop but the last goes to a random point in possibleTweenRect, and the
    /// last goes to the point away from the player.
    /// </summary>
    public int amountOfMovements = 2;
    public AnimationCurve movementEase;
    // When enemy moves, it is blocked to get too close to player. This start doing so when the enemy is bosy.
    public float velocityAwayFromPlayerMultiplier = 0.5f;
    // When out of the circle radius, make a force to back to the center
    public float backToCenterForceMultiplier = 2f;
    // On gizmos represented in yellow
    public Circle circleTweenAwayFromPlayer;

    [Header("Shooting phase")]
    public float timeWhileShooting = 5f;

    /// <summary>
    /// Rolled for each wisp spawned, but only one hard wisp can appear per CreateEnemies phase.
    /// </summary>
    public float chanceToCreateHardPrefab = 0.25f;
    /// <summary>
    /// Also the divisor that spaces spawns across the phase. With 0 the ratio is NaN, no spawn
    /// threshold is ever met, and the phase just waits out its timer.
    /// </summary>
    public int enemiesCreated = 4;
    [Header("Creating enemies phase")]
    public CreateWalkerOnCollision wispPrefab;
    public CreateWalkerOnCollision wispPrefabHard;
    public SoundEffect sfxOnCreateWisp;
    public string feedbackScreamID = "Scream";
    private int feedbackScreamHash;
    public float timeWhileMakingEnemies = 2f;
    /// <summary>
    /// Rotated 90 degrees about its local Z after every spawn, so consecutive wisps leave in four
    /// directions. The rotation carries over between phases.
    /// </summary>
    public Transform whereCreateThemFrom;
    private bool createdHardWisp;

    [Header("Animator")]
    public Animator animator;
    public string transitionTrigger = "Transition";

    private Transform target;
    private bool awayFromPlayer;
    /// <summary>
    /// Reset by TurnOn and incremented on entering Lasers or CreateEnemies.
    /// </summary>
    private int amountOfAttacks;
    private int enemiesToCreate;
    /// <summary>
    /// Reset only by TurnOn, so enemies are created once per activation and every later attack is
    /// Lasers.
    /// </summary>
    private bool alreadyCreatedEnemies;
    private float timeCount;
    private bool alreadyAppeared;

    [Header("Debug")]
    [ReadOnly]
    [SerializeField]
    private Vector2 _lastMovingPositionChosen;

    // Cache
    private Tweener moveTween;
    private int doneMovements;
    /// <summary>
    /// Countdown used by Lasers and CreateEnemies. It is set on entering either state, is allowed
    /// to go below zero, and is shown read-only in the inspector.
    /// </summary>
    [Space(10)]
    [SerializeField]
    [ReadOnly]
    private float timeLeft;


    public void OnDrawGizmosSelected() {
        Gizmos.color = new Color(1f, 0, 0, 0.5f);
        Gizmos.DrawWireCube(possibleTweenRect.center, possibleTweenRect.size);
        Gizmos.color = new Color(1f, 1f, 0, 0.5f);
        Gizmos.DrawWireSphere(circleTweenAwayFromPlayer.center, circleTweenAwayFromPlayer.radius);
    }

    private void SetPossibleRect(Rect rect) {
        possibleTweenRect = rect;
    }

    /// <summary>
    /// The target is looked up once by tag. An object with targetTag must exist when Awake runs, or
    /// reading .transform throws.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        feedbackScreamHash = Animator.StringToHash(feedbackScreamID);

        target = GameObject.FindGameObjectWithTag(targetTag).transform;
        alreadyAppeared = false;
    }

    public bool IsOn() {
        return mainSwitchable.IsOn();
    }

    /// <summary>
    /// Resets the per-activation counters before choosing the entry state.
    /// </summary>
    public void TurnOn() {
        mainSwitchable.TurnOn();
        alreadyCreatedEnemies = false;
        amountOfAttacks = 0;
        // Dependendo do estado da batalha, pode já entrar direto na movimentação, se for pra creditar um novo ataque
        if (alreadyAppeared) {
            ChangeState(State.Moving);
        } else {
            ChangeState(State.Appearing);
        }
    }

    /// <summary>
    /// currentState is left unchanged. After a glide to the rect center over three movement
    /// durations, the body is placed exactly there and any velocity is cleared.
    /// </summary>
    public void TurnOff() {
        mainSwitchable.TurnOff();
        interactableSwitchable.TurnOff();
        body.DOMove(possibleTweenRect.center, movementDuration * 3f).SetEase(movementEase).OnComplete(() => {
            body.MovePosition(possibleTweenRect.center);
            body.velocity = Vector2.zero;
        });
    }

    /// <summary>
    /// END has no case in Update, so the timed states stop advancing. ChangeState is not used here,
    /// which means the usual resets in ChangeState are skipped.
    /// </summary>
    public void ToFinalMode() {
        currentState = State.END;
        mainSwitchable.TurnOn();
        interactableSwitchable.TurnOff();
        body.DOMove(circleTweenAwayFromPlayer.center, 2);
        animator.SetTrigger(transitionTrigger);
    }

    /// <summary>
    /// Moving does nothing per frame, because its hops and the next decision come from the DOTween
    /// sequence built in MakeMovements.
    /// </summary>
    private void Update() {
        switch (currentState) {
            case AI_Boss_GeneralHead.State.Appearing:
                UpdateAppearing();
                break;
            case AI_Boss_GeneralHead.State.Moving:
                UpdateMoving();
                break;
            case AI_Boss_GeneralHead.State.Lasers:
                UpdateLasers();
                break;
            case AI_Boss_GeneralHead.State.CreateEnemies:
                UpdateEnemies();
                break;
            default:
                break;
        }
    }

    private void FixedUpdate() {
        if (awayFromPlayer) {
            FixedUpdateGetAwayFromPlayer();
        }
    }

    /// <summary>
    /// Each case only switches on what its state needs. For example, Lasers re-enables the gun and
    /// the push after they were cleared just above.
    /// </summary>
    private void ChangeState(State newState) {
        currentState = newState;
        gunObject.SetActive(false);
        awayFromPlayer = false;
        EndCreatingEnemiesFeedback();
        timeCount = 0;
        switch (newState) {
            case AI_Boss_GeneralHead.State.Appearing:
                // With movementDuration 0.5 and appearingDelaySeconds 4, the glide lasts max(1.5,
                // 4) = 4 s, ending when UpdateAppearing switches to Moving.
                body.DOMove(possibleTweenRect.center, Mathf.Max((movementDuration * 3f), appearingDelaySeconds)).SetEase(movementEase);
                break;
            case AI_Boss_GeneralHead.State.Moving:
                // Finishes any running tween on the body at once, such as the glide to center, so
                // the new hop sequence starts from its end point.
                body.DOComplete();
                interactableSwitchable.TurnOff();
                doneMovements = 0;
                MakeMovements();
                break;
            case AI_Boss_GeneralHead.State.Lasers: 
				interactableSwitchable.TurnOn();

                gunObject.SetActive(true);
                awayFromPlayer = true;
                timeLeft = timeWhileShooting;
                amountOfAttacks += 1;
                break;
            case AI_Boss_GeneralHead.State.CreateEnemies:
                alreadyCreatedEnemies = true;
                interactableSwitchable.TurnOff();
                // With movementDuration 0.5 and timeWhileMakingEnemies 2, the glide lasts max(1.5,
                // 2) = 2 s.
                body.DOMove(possibleTweenRect.center, Mathf.Max((movementDuration * 3f), timeWhileMakingEnemies)).SetEase(movementEase);
                timeLeft = timeWhileMakingEnemies;
                enemiesToCreate = enemiesCreated;
                createdHardWisp = false;
                amountOfAttacks += 1;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Clears velocity left by the shooting-phase forces before the next attack starts.
    /// </summary>
    private void DecideState() {
        body.velocity = Vector2.zero;
        if (!alreadyCreatedEnemies) {
            ChangeState(State.CreateEnemies);
        } else {
            ChangeState(State.Lasers);
        }
    }

    #region Movement
    private void MakeMovements() {
        Sequence sequence = DOTween.Sequence();
        // Kept paused while the hops are appended and started by Play at the end.
        sequence.Pause();
        usedAppearVFX = false;
        while (doneMovements < amountOfMovements) {
            doneMovements++;
            Vector2 pointToTween = (doneMovements == amountOfMovements) ? ChooseFarthestPointFromPlayer() : ChooseRandomPoint();
            _lastMovingPositionChosen = pointToTween;
            Tweener t = body.DOMove(pointToTween, movementDuration).SetEase(movementEase);
            if (!usedAppearVFX) {
                // Each hop has a 40% chance to switch on appearingVFX when it finishes, until one
                // hop has done so.
                if (UnityEngine.Random.Range(0f, 1f) < 0.4f) {
                    usedAppearVFX = true;
                    t.OnComplete(() => {
                        appearingVFX.gameObject.SetActive(true);
                    });
                }
            }
            sequence.Append(t);
        }
        sequence.OnComplete(() => {
            if (amountOfAttacks > amountOfAttacksGivenPerAppearence) {
                if(OnReadyToLeave != null) {
                    OnReadyToLeave();
                }
            } else {
                DecideState();
            }
        });
        sequence.Play();
    }

    private void UpdateAppearing() {
        timeCount += Time.deltaTime;
        if (timeCount >= appearingVFXTime && !usedAppearVFX) {
            usedAppearVFX = true;
            appearingVFX.gameObject.SetActive(true);
        }
        if (timeCount >= appearingDelaySeconds) {
            ChangeState(State.Moving);
        }
    }

    private void UpdateMoving() {
    }

    /// <summary>
    /// Uniform random point inside the rect bounds.
    /// </summary>
    private Vector2 ChooseRandomPoint() {
        return new Vector2(UnityEngine.Random.Range(possibleTweenRect.xMin, possibleTweenRect.xMax),
            UnityEngine.Random.Range(possibleTweenRect.yMin, possibleTweenRect.yMax));
    }

    /// <summary>
    /// Returns the point half a radius from the circle center, on the side opposite the player. For
    /// center (0,0), radius 4 and player at (3,0), the direction is (1,0) and the result is (-2,0).
    /// If the player is at the center, the direction normalizes to zero and the center is returned.
    /// </summary>
    private Vector2 ChooseFarthestPointFromPlayer() {
        Vector2 plus = (Vector2)target.position - circleTweenAwayFromPlayer.center;
        plus = plus.normalized * -circleTweenAwayFromPlayer.radius * 0.5f;
        return circleTweenAwayFromPlayer.center + plus;
    }
    #endregion

    #region Lasers
    private void UpdateLasers() {
        timeLeft -= Time.deltaTime;
        if (timeLeft < 0) {
            ChangeState(State.Moving);
         }
    }
    #endregion

    #region Creating Enemies
    /// <summary>
    /// Spawns are spaced by the time left. With a 2 s phase and 4 enemies, the thresholds are 2,
    /// 1.5, 1 and 0.5 s left, so spawns happen about 0, 0.5, 1 and 1.5 s in. The fourth spawn ends
    /// the phase early, and at most one wisp spawns per frame.
    /// </summary>
    private void UpdateEnemies() {
        timeLeft -= Time.deltaTime;
        if (timeLeft < 0) {
            ChangeState(State.Moving);
        } else {
            float normalizedValueOfTime = ((float)enemiesToCreate / (float)enemiesCreated);
            if (timeLeft < timeWhileMakingEnemies * normalizedValueOfTime) {
                StartCreatingEnemiesFeedback();
                enemiesToCreate--;
                CreateWalkerOnCollision wisp = wispPrefab;
                if (!createdHardWisp && UnityEngine.Random.Range(0f, 1f) < chanceToCreateHardPrefab) {
                    createdHardWisp = true;
                    wisp = wispPrefabHard;
                }
                sfxOnCreateWisp.PlaySound(whereCreateThemFrom);
                Instantiate(wisp, whereCreateThemFrom.position, whereCreateThemFrom.rotation);
                whereCreateThemFrom.Rotate(0, 0, 90, Space.Self);
                if (enemiesToCreate <= 0) {
                    ChangeState(State.Moving);
                }
            }
        }
    }

    private void StartCreatingEnemiesFeedback() {
        animator.SetBool(feedbackScreamHash, true);
    }

    /// <summary>
    /// Called by every ChangeState, so the scream bool drops on any transition.
    /// </summary>
    private void EndCreatingEnemiesFeedback() {
        animator.SetBool(feedbackScreamHash, false);
    }

    #endregion

    /// <summary>
    /// The push away from the player is normalized(r)/|r| times the multiplier. At 2 units with 0.5
    /// that gives 0.25, so the push is stronger near the player. Outside the circle, a pull toward
    /// the center is added, scaled by the distance beyond the radius. With radius 3, a distance of
    /// 5 and multiplier 2, the pull is 4.
    /// </summary>
    private void FixedUpdateGetAwayFromPlayer() {
        Vector2 direction = Vector2.zero;
        Vector3 I = body.transform.position;
        Vector2 r = I - target.position;
        direction += r.normalized / r.magnitude * velocityAwayFromPlayerMultiplier;

        if (!circleTweenAwayFromPlayer.Contains(I)) {
            Vector2 II = Vector2.zero;
            Vector2 toCenter = circleTweenAwayFromPlayer.center - (Vector2)I;
            if (toCenter.sqrMagnitude > circleTweenAwayFromPlayer.squaredRadius) {
                II = toCenter;
                II = II.normalized * (toCenter.magnitude - circleTweenAwayFromPlayer.radius) * backToCenterForceMultiplier;
            }
            direction += II;
        }

        body.AddForce(direction);
    }


    /// <summary>
    /// END is set only by ToFinalMode.
    /// </summary>
    public enum State {
        Appearing,
        Moving,
        Lasers,
        CreateEnemies,
        END
    }
}
