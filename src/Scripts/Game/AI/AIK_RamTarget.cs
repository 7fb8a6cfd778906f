/*
 * Drives a kinematic enemy through a repeating ram cycle toward whatever the bounds checker
 * measures. A countdown in FixedUpdate first decides a direction and shows the warning enablers.
 * After delayAfterDecideRam it starts moving at speed along that direction. Ramming continues
 * until EndRamming is called, which restarts the countdown with timeBetweenRams; FixedUpdate never
 * ends a ram itself.
 */
using UnityEngine;
public class AIK_RamTarget : AI_Kinematic
{

    /// <summary>
    /// One candidate ram axis with four enablers, picked by whether the ram runs along or against
    /// direction and whether it is the warning stage.
    /// </summary>
    [System.Serializable()]
    public class RamInformation
    {
        public Vector2 direction;
        [Header("Ramming")]
        public Enabler whenRamPositive;
        public Enabler whenRamNegative;
        [Header("Before Ramming")]
        public Enabler whenRamPositivePre;
        public Enabler whenRamNegativePre;

        public void SetNotRamming()
        {
            whenRamPositive.SetActive(false);
            whenRamNegative.SetActive(false);
            whenRamPositivePre.SetActive(false);
            whenRamNegativePre.SetActive(false);
        }

        public void SetRamming(Vector2 rammingDirection, bool isPre = false)
        {
            // True when 2·dot(ram, direction) + |direction|² > 0: ram (1,0) with direction (1,0)
            // gives 4 > 1, positive, while ram (-1,0) gives 0, negative.
            if ((rammingDirection + this.direction).sqrMagnitude > rammingDirection.sqrMagnitude)
            {
                if (isPre)
                    whenRamPositivePre.SetActive(true);
                else
                    whenRamPositive.SetActive(true);
            }
            else
            {
                if (isPre)
                    whenRamNegativePre.SetActive(true);
                else
                    whenRamNegative.SetActive(true);
            }
        }
    }

    [System.Serializable]
    public class Events
    {
        public UnityEngine.Events.UnityEvent OnBeforeBeginRam;
        public UnityEngine.Events.UnityEvent OnEndRam;
    }

    public delegate void DelAIKRamTargetEvent(Vector2 direction);
    public event DelAIKRamTargetEvent OnRam, OnEndRam, OnDecidedRam;

    public CheckBounds bounds;
    public float speed;
    [SerializeField]
    RamInformation[] possibleRamDirections;
    public float delayAfterDecideRam = 1f;
    public float timeBetweenRams = 1f;
    public Events events;
    /// <summary>
    /// Countdown in seconds; while not ramming, FixedUpdate calls StartRamming each step once it is
    /// at or below zero.
    /// </summary>
    float count;

    public bool IsRamming
    {
        get; private set;
    }

    public bool IsDecided
    {
        get; private set;
    }

    RamInformation currentRam;
    RamInformation nextRam;
    Vector2 rammingDirection;

    protected override void Awake()
    {
        base.Awake();
        foreach (var item in possibleRamDirections)
        {
            // Starts with every enabler switched off.
            item.SetNotRamming();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        ResetState();
    }

    /// <summary>
    /// With count at 0, a re-enabled component decides a new ram on its first FixedUpdate.
    /// </summary>
    void ResetState()
    {
        count = 0f;
        IsRamming = false;
        IsDecided = false;
        currentRam = null;
        nextRam = null;
        rammingDirection = Vector2.zero;
    }

    void FixedUpdate()
    {
        if (bounds == null)
            return;

        if (IsRamming)
        {
            RamFixedUpdate();
        }
        else
        {
            count -= Time.fixedDeltaTime;
            if (count <= 0)
                StartRamming();
        }

    }

    /// <summary>
    /// Works in two calls per cycle: the first decides and arms the delay, the next begins the ram;
    /// calls made while ramming do nothing.
    /// </summary>
    public void StartRamming()
    {
        if (!IsDecided)
        {
            rammingDirection = GetCorrectDirection(out nextRam);
            IsDecided = true;
            count = delayAfterDecideRam;
            // Turns off the previous ram's enablers before showing the warning for the new one.
            if (currentRam != null)
                currentRam.SetNotRamming();
            if (nextRam != null)
                nextRam.SetRamming(rammingDirection, true);
        }
        else if (!IsRamming)
        {
            if (events.OnBeforeBeginRam != null)
                events.OnBeforeBeginRam.Invoke();
            if (nextRam != null)
                nextRam.SetRamming(rammingDirection);
            IsRamming = true;
            currentRam = nextRam;
            if (OnRam != null)
                OnRam(rammingDirection);
        }
    }

    Vector2 GetCorrectDirection(out RamInformation info)
    {
        // Picks the candidate axis that best matches the normalized offset to the target; the ram
        // moves along that projection, not along the raw offset.
        Vector3 rammingDirection = bounds.DistanceVector().normalized;

        Vector2 target = Vector2.zero;
        float highestValue = 0;
        info = null;
        foreach (var item in possibleRamDirections)
        {
            Vector2 projection = Vector3.Project(rammingDirection, item.direction);
            float squareMagnitude = projection.sqrMagnitude;
            // Example: offset (0.6, 0.8) with axes (1,0) and (0,1) gives squared projections 0.36
            // and 0.64, so the second axis wins with direction (0, 0.8). Ties keep the earlier
            // entry; if the offset is perpendicular to every axis, info stays null and the
            // direction stays zero.
            if (squareMagnitude > highestValue)
            {
                info = item;
                target = projection;
                highestValue = squareMagnitude;
            }
        }
        return target;
    }

    void RamFixedUpdate()
    {
        // The projection is not renormalized, so the example above rams at 0.8 times speed.
        MoveFixedUpdate(speed * rammingDirection);
    }

    public void EndRamming()
    {
        // Starts the wait before the next decision.
        count = timeBetweenRams;
        IsDecided = false;
        IsRamming = false;
        if (currentRam != null)
            currentRam.SetNotRamming();
        currentRam = null;
        if (OnEndRam != null)
            OnEndRam(rammingDirection);
        if (events != null && events.OnEndRam != null)
            events.OnEndRam.Invoke();
    }
}
