/*
 * Pulls a floating body toward a point radiusTarget short of the target that a CheckBounds
 * reports. It fires an AI_SingleMove each time the target stays within a distance band for
 * timeToAttack seconds. Each FixedUpdate applies a clamped steering force, but only while the
 * checker reports InBounds. The countdown runs whether or not the body is in bounds, using the
 * length of the checker's DistanceVector. RestartCount refills the counter after every attack and,
 * when restartCounterWhenOutsideRadius is set, whenever the distance leaves the band.
 */
using UnityEngine;

/// <summary>
/// Baseado no Radio do alvo. Assim, você pode aproximar a nave do personagem sem colidir
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class AIA_Float_KeepAroundRadius : MonoBehaviour {

    //
    // Variáveis de Unity Editor
    //

    #region Editor Variables
    public CheckBounds boundsChecker;

    public float radiusTarget;
    [Header("About the force applied")]
    public float forceMultipler;
    public float maxForce;
    public float minForce;
    [Header("About the distances and attacking")]
    public AI_SingleMove attack;
    public float timeToAttack;
    public float radiusMinToCount;
    public float radiusMaxToCount;
    public bool restartCounterWhenOutsideRadius;
    #endregion


    //
    // Variáveis Internas
    //

    #region Variables
    private Rigidbody2D rb;
    private float counter;
    #endregion


    //
    // Métodos Unity
    //

    #region Unity Methods
    void Reset()
    {
        // When the component is added or reset in the editor, this fills in the first CheckBounds
        // found on the object or its children.
        boundsChecker = GetComponentInChildren<CheckBounds>();
    }

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        // Because the counter starts full, the first attack waits the whole timeToAttack.
        RestartCount();
    }
    
    void FixedUpdate()
    {
        if (boundsChecker.InBounds)
        {
            rb.AddForce(GetForce(boundsChecker.GetTargetPosition()));
        }
        var distance = boundsChecker.DistanceVector().magnitude;

        if (attack != null)     // Se não tem ataque, não tente nem contar
        {
            // The band is inclusive at both ends, so distances exactly equal to radiusMinToCount
            // or radiusMaxToCount still count down.
            if (distance >= radiusMinToCount && distance <= radiusMaxToCount)
            {
                counter -= Time.fixedDeltaTime;
                if (counter <= 0)
                {
                    attack.Activate(this, boundsChecker.Target);
                    RestartCount();
                }
            }
            else
            {
                if (restartCounterWhenOutsideRadius)
                    RestartCount();
            }
        }
    }
    #endregion


    //
    // Métodos
    //

    #region Methods
    private void RestartCount()
    {
        counter = timeToAttack;
    }

    private Vector2 GetForce(Vector2 targetPos)
    {
        // The force points at a spot radiusTarget short of the target along the line from the
        // body. With the body at (0,0), the target at (10,0) and a radius of 3, the spot is (7,0)
        // and the force is (7,0) times forceMultipler. With the body at (8,0), the force is (-1,0)
        // times forceMultipler, which pushes it back out.
        Vector2 distanceTarget = transform.position;

        Vector2 distance = (targetPos - distanceTarget).normalized;
        distance = -(distance * radiusTarget) + targetPos;
        Vector2 dirToDistanceTarget = distance - distanceTarget;

        Vector2 force = dirToDistanceTarget * forceMultipler;
        Debug.DrawLine(distanceTarget, distance);

        // depois de forçar, faça o clamp dele
        var mag = force.magnitude;
        // Magnitudes above maxForce are cut to maxForce, and those below minForce are raised to
        // minForce; a zero vector stays zero because normalizing it gives zero.
        if (mag > maxForce)
        {
            force = force.normalized * maxForce;
        }
        else if (mag < minForce)
        {
            force = force.normalized * minForce;
        }

        return force;
    }
    #endregion
}
