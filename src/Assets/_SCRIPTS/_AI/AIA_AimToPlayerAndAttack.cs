/*
 * Keeps a Rigidbody2D enemy hovering at idealDistance along its own up axis from the tagged
 * target, then hands control to an attack move after a countdown. Awake caches the target's
 * transform and the nearest Rigidbody2D on this object or a parent. OnEnable switches on companion
 * behaviours, resets the countdown and the up-axis travel budget, and can tween the body to line
 * up with a ground surface. Update steers through UpdateMove until timeToAttack seconds have
 * passed. After that it calls Attack on every frame, because the countdown is not reset.
 */
using DG.Tweening;
using UnityEngine;

public class AIA_AimToPlayerAndAttack : AI_Agent
{
    //
    // Variáveis    
    //

    #region Exterior Variables
    public string targetTag = "Player";
    public float idealDistance = 8;
    public float velocity = 10;
    public float timeToAttack = 5;
    public float maxDistanceCoveredOnUpVector = 2;
    public LayerMask groundLayer;
    public bool aimToGroundOnEnable;
    private float timeLeft = 0;
    private float distYCovered = 0;
    public Behaviour[] enabledTogether;
    public AI_SingleMove attack;
    #endregion


    //
    // Propriedades
    //

    #region Variables
    private Rigidbody2D body;
    Transform target;
    #endregion


    //
    // Métodos Unity
    //

    #region Unity
    protected override void Awake()
    {
        base.Awake();
        target = GameObject.FindWithTag(targetTag).transform;
        body = GetComponentInParent<Rigidbody2D>();
        if (body == null) Debug.LogError("AIA_AimToPlayerAndAttack in " + name + " needs a RigidBody2D in it or it's parents!");
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (enabledTogether != null)
        {
            foreach (var comp in enabledTogether)
            {
                comp.enabled = true;
            }
        }

        timeLeft = timeToAttack;
        distYCovered = 0;

        if (!aimToGroundOnEnable)
            return;

        // Rotation is unfrozen so the DOTween rotation can turn the body; it is frozen again when
        // the tween finishes, or at once when no turn is needed.
        body.freezeRotation = false;
        RaycastHit2D hitInfo = Physics2D.Raycast(transform.position, transform.up, 100, groundLayer.value);
        // Adding 90 degrees to the normal's angle makes the body's up axis point into the surface;
        // for a normal of (0,-1), atan2 gives -90, so the angle is 0 and up stays (0,1).
        var angle = Mathf.Atan2(hitInfo.normal.y, hitInfo.normal.x) * Mathf.Rad2Deg + 90;

        if (angle != transform.rotation.eulerAngles.z)
        {
            body.DORotate(angle, 0.5f).OnComplete(() =>
            {
                body.freezeRotation = true;
            });
        }
        else
        {
            body.freezeRotation = true;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (enabledTogether != null)
        {
            foreach (var comp in enabledTogether)
            {
                comp.enabled = false;
            }
        }
    }

    private void Update()
    {
        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0)
        {
            Attack();
        }
        else
        {
            UpdateMove();
        }
    }
    #endregion


    //
    // Métodos
    //

    #region Functions
    void UpdateMove()
    {
        float x = GetDistanceInAxis(target, transform.right);
        float y = GetDistanceInAxis(target, transform.up);
        // Negated and then clamped, this vector becomes (x, y - idealDistance) with a length of at
        // most velocity; for x=3, y=10, idealDistance=8, the velocity is (3,2) in local space.
        Vector2 local = new Vector2(-x, idealDistance - y);

        local.x = -x;
        // Once the accumulated up-axis travel reaches maxDistanceCoveredOnUpVector, the body only
        // slides along its right axis.
        if(distYCovered < maxDistanceCoveredOnUpVector)
        {
            local.y = idealDistance - y;
        }
        else
        {
            local.y = 0;
        }
        local = -Vector2.ClampMagnitude(local, velocity);
        distYCovered += Mathf.Abs(local.y * Time.deltaTime);
        // Rotating by transform.rotation turns the local right/up velocity into world space.
        body.velocity = transform.rotation * local;
    }

    private void Attack()
    {
        attack.Activate(this, target);
    }
    #endregion
}
