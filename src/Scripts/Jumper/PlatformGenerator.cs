/*
 * Spawns copies of a ConstantMovement prefab at its own position, timed so that copies moving at
 * velocityOfThem end up distanceBetweenPlatforms apart. Start pre-places pregenerations copies
 * along the path. Update shortens or lengthens the pending countdown when the velocity changes.
 * Velocity is exposed through IConstantMovement and can join the global ConstantMovement pool.
 */
using Dandara.Movement;
using UnityEngine;

public class PlatformGenerator : MonoBehaviour, IConstantMovement
{

    public ConstantMovement platformToCreate;
    public Vector2 velocityOfThem; //vel
    public int pregenerations;
    /// <summary>
    /// time count to the next generation
    /// </summary>
    private float timeCount;

    /// <summary>
    /// calculated time for it to spawn the next platform.
    /// </summary>
    private float time;

    public float distanceBetweenPlatforms = 1f;

    public bool addToGlobalMovementPool;

    // interface IContantMovement
    public Vector2 Velocity {
        get {
            return this.velocityOfThem;
        }
        set {
            this.velocityOfThem = value;
        }
    }
    
    private void OnEnable() {
        if(addToGlobalMovementPool)
        {
            ConstantMovement.AddToGlobal(this);
        }
    }
    
    private void OnDisable() {
        if(addToGlobalMovementPool)
        {
            ConstantMovement.RemoveFromGlobal(this);
        }
    }

    // Use this for initialization
    void Start()
    {
        time = GetTimeBetweenGenerations ();

        // Interval is distance over speed, so it is at most zero only when
        // distanceBetweenPlatforms is zero or negative; the generator then leaves the pool and
        // removes itself.
        if(time <= 0) {
            OnDisable();
            Destroy(this);
            return;
        }

        Vector3 pos = transform.position;
        while (pregenerations > 0)
        {
            Generate(pos);
            // Each pre-placed copy sits one interval's travel further along the velocity. With
            // velocity (2, 0) and spacing 1 the interval is 0.5 s and the copies land at x offsets
            // 0, 1 and 2.
            pos += (Vector3)(this.velocityOfThem * time);
            pregenerations--;
            //adjust to next time
            this.timeCount = time;
        }
    }

    void OnDrawGizmosSelected()
    {
        Collider2D[] cols = platformToCreate.GetComponentsInChildren<Collider2D>(); 
        // The prefab needs at least one Collider2D, because the union bounds start from the first
        // one.
        Bounds b = cols[0].bounds;

        foreach(Collider2D c in cols) {
            b.min = Vector3.Min(b.min, c.bounds.min);
            b.max = Vector3.Max(b.max, c.bounds.max);
        }

        Gizmos.color = new Color(1f, 0f, 1f, 0.25f);

        Vector3 pos = transform.position;
        for (int i = 0; i < pregenerations; i++) {
            Gizmos.DrawCube(pos + b.center, b.size);
            pos += (Vector3)(this.velocityOfThem * time);
        }
    }

    // Update is called once per frame
    void Update()
    {
        var newTime = GetTimeBetweenGenerations ();
        // A zero velocity gives an infinite or NaN interval, so no time is counted while stopped.
        if (float.IsInfinity(newTime) || float.IsNaN(newTime))
        {
            return;
        }
        if (float.IsInfinity(this.time))
        {
            //started without velocity: count a whole interval from now
            this.time = newTime;
            this.timeCount = newTime;
        }

        this.timeCount -= Time.deltaTime;

        //adjust to time change
        this.timeCount -= (this.time - newTime);
        this.time = newTime;

        // A long frame can spawn several platforms here, all at the generator's current position.
        while (this.timeCount < 0)
        {
            this.timeCount += this.time;
            Generate(transform.position);
        }
    }

    void Generate(Vector3 pos)
    {
        ConstantMovement cm = Instantiate(platformToCreate);
        cm.vel = this.velocityOfThem;
        cm.transform.rotation = transform.rotation;
        cm.transform.position = pos;
        // Keeps the world position while parenting under the generator.
        cm.transform.SetParent(this.transform, true);
    }

    private float GetTimeBetweenGenerations()
    {
        return distanceBetweenPlatforms / this.velocityOfThem.magnitude;
    }
}
