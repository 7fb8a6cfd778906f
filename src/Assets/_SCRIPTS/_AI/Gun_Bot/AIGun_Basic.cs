using UnityEngine;

[RequireComponent(typeof(Gun))]
public class AIGun_Basic : AI_Agent
{

    //
    // Child classes
    //

    #region Child Classes
    /// <summary>
    /// O que a mira do canhão olha?
    /// </summary>
    public enum AimStyle
    {
        /// <summary>
        /// Olha exatamente para onde o target está
        /// </summary>
        Lock,
        /// <summary>
        /// Olha lentamente para onde o target está, depois de um tempo
        /// </summary>
        Lerp,
        Cannon,
    }

    /// <summary>
    /// Como a IA acata atira?
    /// </summary>
    public enum ShootStyle
    {
        /// <summary>
        /// Sempre atira
        /// </summary>
        Always,
        /// <summary>
        /// Atira quando o target esta proxímo o bastante
        /// </summary>
        WhenHasTarget,
        /// <summary>
        /// Atira quando o target está dentro do angulo máximo e para de atirar quando sai dele.
        /// </summary>
        MaxAimTargetAngle
    }

    /// <summary>
    /// Como a IA escolhe o alvo?
    /// </summary>
    public enum ChooseTargetStyle
    {
        /// <summary>
        /// Escolhe o primeiro com o tag, caso o target esteja sem target
        /// </summary>
        FirstWithTag,
        None
    }

    /// <summary>
    /// Quando a IA troca de alvo?
    /// </summary>
    public enum ChangeTargetStyle
    {
        /// <summary>
        /// Troque de target quando o target atual for null
        /// </summary>
        WhenTargetNull,
        /// <summary>
        /// Nunca troque o target
        /// </summary>
        Never
    }
    #endregion


    //
    // Variáveis do Editor
    //

    #region Editor Variables
    public float lerpFactor = 0.2f;
    public float maxAngle = 30f;
    public float maxDistanceAllStyles = 6.75f;

    public string chooseTargetTag = "Player";

    public AimStyle aimStyle;
    [Space(1)]
    public ShootStyle shootStyle;
    public float startShootingAfterSeconds = 0;
    [Space(1)]
    public ChooseTargetStyle chooseTargetStyle;
    public ChangeTargetStyle changeTargetStyle;

    [Space(1)]
    /// <summary>
    /// Target que a IA segue
    /// </summary>
    public HealthContainer target;
    #endregion


    //
    // Variáveis
    //

    #region Variables
    /// <summary>
    /// Gun da IA
    /// </summary>
    private Gun _gun;

    private bool inShootingDistance;

    private float secondsSinceEnabled;
    #endregion


    //
    // Métodos Unity
    //

    #region Unity Methods
    protected override void Awake()
    {
        base.Awake();
        _gun = GetComponent<Gun>();
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, maxDistanceAllStyles);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        secondsSinceEnabled = 0;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if(_gun.IsFiring())
            _gun.StopFiring();
    }

    private void FixedUpdate()
    {
        FixedUpdateChangeTarget();
        inShootingDistance = IsInDistance();
        FixedUpdateAim();
        secondsSinceEnabled += Time.fixedDeltaTime;
        if (secondsSinceEnabled >= startShootingAfterSeconds)
        {
            FixedUpdateShoot();
        }
    }
    #endregion


    private void FixedUpdateAim()
    {
        if (!inShootingDistance)
            return;

        switch (aimStyle)
        {
            case AimStyle.Lock:
                _gun.SetAim(target.GetTargetPosition());
                break;
            case AimStyle.Lerp:
                _gun.SetAim(Vector2.Lerp(_gun.AimWorldPosition, target.GetTargetPosition(), lerpFactor));
                break;
            case AimStyle.Cannon:
                _gun.SetAim(transform.up, 1f);
                break;
            default:
                break;
        }
    }

    private void FixedUpdateShoot()
    {
        if (inShootingDistance || shootStyle == ShootStyle.Always)
        {
            switch (shootStyle)
            {
                #region Always
                case ShootStyle.Always:
                    if (!_gun.IsFiring())
                        _gun.StartFiring();
                    break;
                #endregion
                #region With Target
                case ShootStyle.WhenHasTarget:
                    if (!_gun.IsFiring() && target != null)
                        _gun.StartFiring();
                    else
                    if(_gun.IsFiring() && target == null)
                        _gun.StopFiring();
                    break;
                #endregion
                #region With Angle
                case ShootStyle.MaxAimTargetAngle:
                    if (!_gun.IsFiring() && target != null && Vector3.Angle(_gun.AimDirection, ((Vector3)target.GetTargetPosition() - transform.position)) <= maxAngle)
                        _gun.StartFiring();
                    else
                    if (_gun.IsFiring() && (target == null || Vector3.Angle(_gun.AimDirection, ((Vector3)target.GetTargetPosition() - transform.position)) > maxAngle))
                        _gun.StopFiring();
                    break;
                #endregion
                default:
                    break;
            }
        }
        else
        if (_gun.IsFiring())
        {
            _gun.StopFiring();
        }
    }

    private bool IsInDistance()
    {
        if (target == null)
            return false;

        return GetDistance(target.transform) <= maxDistanceAllStyles;
    }

    private float GetDistance(Transform target)
    {
        return (target.position - transform.position).magnitude;
    }


    private void FixedUpdateChangeTarget()
    {
        switch (changeTargetStyle)
        {
            case ChangeTargetStyle.WhenTargetNull:
                if(target == null)
                {
                    ChooseNewTarget(); 
                }
                break;
            default:
                break;
        }
    }

    private void ChooseNewTarget()
    {
        switch (chooseTargetStyle)
        {
            case ChooseTargetStyle.FirstWithTag:
                var res = GameObject.FindGameObjectWithTag(chooseTargetTag);
                if (res != null)
                    target = res.GetComponent<HealthContainer>();
                break;
            case ChooseTargetStyle.None:
                break;
            default:
                break;
        }
    }
}
