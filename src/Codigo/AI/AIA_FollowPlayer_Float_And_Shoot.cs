/*
 * Extends the floating follower with timed shooting. While the target is detected, a countdown of
 * timeBetweenShots runs. When it reaches zero, Shoot aims the Gun, fires projectilePrefab, can
 * kick the body backwards, and refills the countdown. Movement then follows the parent: turn,
 * maybe wait until facing, then float. GetShootDirection starts from either the body's up vector
 * or the distance vector, then adds a fixed angle offset and a random spread.
 */
using UnityEngine;

public class AIA_FollowPlayer_Float_And_Shoot : AIA_FollowPlayer_Float {

    //
    // Variáveis Editor
    //

    #region Editor Variables
    public float timeBetweenShots = 2;
    [Header("Shooting logic")]
    public Gun gun;
    public Projectile projectilePrefab;

    public bool shootToRotation = false;
    public float knockBackShootForce = 0;

    public float shootingAngleOffset;
    public float shootingAngleRandomCone;
    #endregion


    //
    // Variáveis
    //

    #region Variables
    private float betweenShotCount;
    #endregion


    //
    // Métodos Unity
    //

    #region Unity Methods

    protected virtual void Start()
    {
        if (gun == null)
        {
            Debug.LogWarning("No Gun in " + name);
        }
        // Starting with a full countdown delays the first shot by timeBetweenShots.
        betweenShotCount = timeBetweenShots;
    }

    protected override void BehaviourFixedUpdate()
    {
        if (IsDetecting())
        {
            var distanceVector = GetDistance();

            betweenShotCount -= Time.deltaTime;

            // Shooting is checked before the facing test, so shots can fire while the body is
            // still turning.
            if(betweenShotCount <= 0)
            {
                Shoot();
            }


            RotateTowardsFollowee(distanceVector);

            if (needToRotateBeforeMoving && !IsRotatedTowardsPlayer())
            {
                // Wait to face the player until attacking
                return;
            }

            FloatUpdate(distanceVector);
        }
    }
    #endregion

    
    //
    // Métodos
    //

    #region Methods
    protected void Shoot()
    {
        var dir = GetShootDirection();
        gun.SetAim(dir, 1f);

        gun.Shoot(projectilePrefab);
        if(knockBackShootForce > 0)
        {
            // The kick is opposite the shot direction; when dir comes from GetDistance it is not
            // normalized, so the kick grows with the distance.
            body.AddForce(dir * -1 * knockBackShootForce, ForceMode2D.Impulse);
        }

        betweenShotCount = timeBetweenShots;
    }

    protected Vector2 GetShootDirection()
    {
        // Olha para a direção desejada
        Vector2 shootDirection;
        if (shootToRotation)
        {
            shootDirection = transform.up;
        }
        else
        {
            shootDirection = GetDistance();
            Debug.LogFormat("Shooting direction is {0}", shootDirection);
        }

        // Aplica o offset de mirar
        if(shootingAngleOffset > 0)
        {
           // Only positive offsets are applied, rotating the direction counter-clockwise by that
           // many degrees.
           shootDirection = Quaternion.Euler(0f, 0f, this.shootingAngleOffset) * shootDirection;
        }

        // aplica o random dos tiros
        if (shootingAngleRandomCone > 0)
        {
            // The cone is split evenly around the aim; a cone of 20 gives a random turn between
            // -10 and +10 degrees.
            float randomCone = shootingAngleRandomCone * 0.5f;
            float randomZ = Random.Range(-randomCone, randomCone);
            shootDirection = Quaternion.Euler(0f, 0f, randomZ) * shootDirection;
        }

        // retorna qual a direção do tiro.
        return shootDirection;
    }
    #endregion
}
