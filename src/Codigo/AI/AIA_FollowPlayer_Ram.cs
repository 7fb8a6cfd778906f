/*
 * Drives an enemy that rams its target in bursts: once it detects the target it stops, turns
 * toward it, optionally waits a wind-up, then applies one impulse in a slightly randomized
 * direction. BehaviourFixedUpdate runs the cycle in priority order: post-charge cooldown with
 * braking near its end, then the wind-up countdown, then detection. _delayCountPostCharge and
 * _delayCount are the shared timers. RamFeedback mirrors the charge state into animator, sounds
 * and an event.
 */
using UnityEngine;
using UnityEngine.Events;

public class AIA_FollowPlayer_Ram : AIA_FollowPlayer {

    //
    // Sub Classes
    //

    #region Child Classes
    [System.Serializable]
    public class RamFeedback
    {
        public Animator anim;
        public string chargingBool;
        public string foundTargetTrigger;

        public SoundEffect sfx_onCharge;
        public SoundEffect sfx_onStopCharge;
        public SoundEffect sfx_onFoundTarget;

        public UnityEvent onCharge;

        /// <summary>
        /// Set true by OnCharge and false by OnStopCharge; the Feedback helpers check it so start
        /// and stop feedback play only on a state change.
        /// </summary>
        public bool Charging { get; protected set; }

        public void OnCharge(Transform where)
        {
            if(anim != null)
                anim.SetBool(chargingBool, true);

            if (sfx_onCharge != null)
                sfx_onCharge.PlaySound(where);

            Charging = true;
            onCharge.Invoke();
        }

        public void OnStopCharge(Transform where)
        {
            if (anim != null)
                anim.SetBool(chargingBool, false);

            if (sfx_onStopCharge != null)
                sfx_onStopCharge.PlaySound(where);

            Charging = false;
        }

        public void OnFoundTarget(Transform where)
        {
            if (anim != null)
                anim.SetTrigger(foundTargetTrigger);

            if (sfx_onFoundTarget != null)
                sfx_onFoundTarget.PlaySound(where);
        }
    }
    #endregion


    //
    // Variáveis Editor
    //

    #region Editor Variables
    [Header("Ramming Logic")]
    public float chargeDelay = 1;
    public float chargeInitialVelocity = 5;
    public float postChargeDelay = 1;
    public float chargeFirstDelayRandom;
    public float chargeDirectionRandomAngle;
    public float brakeDelay;

    /// <summary>
    /// Limits the random extra wind-up from chargeFirstDelayRandom to the first charge; nothing
    /// here resets it.
    /// </summary>
    private bool gaveFirstDelay;
    [Space]
    public RamFeedback ramFeedback;
    #endregion


    //
    // Variáveis
    //

    #region Variables
    private float _delayCount;
    private float _delayCountPostCharge;
    private Vector2 _chargeImpulse;
    #endregion


    //
    // Métodos Unity
    //

    #region Unity Methods
    protected override void BehaviourFixedUpdate()
    {
        #region Post Charge Delay
        // Cooldown phase: while it runs with postChargeDelay above zero, the method returns early,
        // so no new detection or charge starts.
        if (_delayCountPostCharge > 0)
        {
            _delayCountPostCharge -= Time.fixedDeltaTime;

            // With Braking false, Brake is called once the remaining cooldown drops below
            // brakeDelay; e.g. postChargeDelay 1 and brakeDelay 0.3 brake about 0.7 s after the
            // impulse.
            if (!Braking && _delayCountPostCharge < brakeDelay)
            {
                Brake(_delayCountPostCharge);
            }

            // Se o delay for zero, deixa de atrasar a função caso ele não tenha zerado e siga o fluxo normal
            if (postChargeDelay > 0)
            {
                return;
            }
        }
        // Reached only after the cooldown ends or when it is disabled, so charging feedback ends
        // here; the Charging check makes repeated calls do nothing.
        FeedbackStopCharge();
        #endregion

        if (_delayCount > 0)
        {
            _delayCount -= Time.fixedDeltaTime;
            if (_delayCount <= 0)
            {
                // Fires on the step the wind-up crosses zero, using the offset StartCharge stored.
                Charge(GetNextImpulseDirection());
            }
        }
        else
        {
            if (IsDetecting())
            {
                // se não tem o delay para mover, apenas pare o player
                CompletelyStop();
                // Rotaciona e depois da um impulso fazendo ele seguir o player
                Vector3 distanceToPlayer = GetDistance();
                RotateTowardsFollowee(distanceToPlayer);
                // Returns without charging until facing the target; the next step rotates again.
                if (needToRotateBeforeMoving && !IsRotatedTowardsPlayer(distanceToPlayer))
                {
                    // Wait to face the player until attacking
                    return;
                }
                StartCharge(distanceToPlayer);
            }
        }
    }
    #endregion


    //
    // Métodos
    //

    #region Methods

    protected void StartCharge(Vector2 distanceToPlayer)
    {
        if(doesItRotate)
            DirectlyRotateToPlayer();

        FeedbackFoundTarget();

        if(chargeDelay > 0)
        {
            _delayCount = chargeDelay;
            if (!gaveFirstDelay)
            {
                // E.g. chargeDelay 1 and chargeFirstDelayRandom 0.5 give a first wind-up between 1
                // and 1.5 s.
                _delayCount += Random.Range(0, chargeFirstDelayRandom);
                gaveFirstDelay = true;
            }
            // Stores the offset now, so the charge aims where the target was at detection, not at
            // fire time.
            _chargeImpulse = distanceToPlayer;
        }
        else
        {
            _chargeImpulse = distanceToPlayer;
            Charge(GetNextImpulseDirection());
        }
    }

    protected virtual Vector2 GetNextImpulseDirection()
    {
        // The random rotation spans half the configured angle each way: 30 gives an offset in
        // [-15, 15].
        return ExtendVector2.Rotate(_chargeImpulse, Random.Range(-chargeDirectionRandomAngle, chargeDirectionRandomAngle) * 0.5f);
    }

    protected void Charge(Vector2 impulseDirection)
    {
        FeedbackCharge();
        // Normalizing makes the impulse strength equal chargeInitialVelocity whatever the distance
        // to the target.
        body.AddForce(impulseDirection.normalized * chargeInitialVelocity, ForceMode2D.Impulse);
        // Starts the cooldown that BehaviourFixedUpdate counts down before anything else.
        _delayCountPostCharge = postChargeDelay;
    }
    #endregion

    #region Feedback
    private void FeedbackCharge()
    {
        if (!ramFeedback.Charging)
        {
            ramFeedback.OnCharge(body.transform);
        }
    }

    private void FeedbackStopCharge()
    {
        if (ramFeedback.Charging)
        {
            ramFeedback.OnStopCharge(body.transform);
        }
    }

    private void FeedbackFoundTarget()
    {
        ramFeedback.OnFoundTarget(body.transform);
    }
    #endregion
}
