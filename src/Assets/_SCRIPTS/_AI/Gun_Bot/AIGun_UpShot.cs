using UnityEngine;

[RequireComponent(typeof(Gun))]
public class AIGun_UpShot : AI_Agent
{

    //
    // Child Enums
    //

    #region Child Enums
    public enum ShootStyle
    {
        Always,
        WhenInScreen
    }
    #endregion


    //
    // Variáveis do Editor
    //

    #region Editor Variables
    /// <summary>
    /// De onde a gun pega a rotação que vai usar para mirar. Ele sempre aponta para o transform.up dessa variável
    /// </summary>
    public Transform whereToGetRotationFrom;
    /// <summary>
    /// Qual o offset que ele vai adicionar ao angulo que está em transform.up da variável 'whereToGetRotationFrom'
    /// </summary>
    public float offsetRotationZ;

    public ShootStyle whenToShoot;
    #endregion


    //
    // Variáveis
    //

    #region Variables
    Gun gun;

    bool visible;
    #endregion


    //
    // Métodos Unity
    //

    #region Unity Methods
    void Start()
    {
        gun = GetComponent<Gun>();
        if (whereToGetRotationFrom == null)
            whereToGetRotationFrom = transform;
    }

    public void FixedUpdate()
    {
        UpdateAim();
        UpdateShoot();
    }

    private void UpdateAim()
    {
        // Gambiarra para editar a rotação
        var upVector = whereToGetRotationFrom.up;
        if (offsetRotationZ != 0)
        {
            upVector = Quaternion.Euler(0, 0, offsetRotationZ) * upVector;
        }
        gun.SetAim(upVector, 1f);
    }

    public void OnBecameVisible()
    {
        visible = true;
    }

    public void OnBecameInvisible()
    {
        visible = false;
    }
    #endregion
    
    private void UpdateShoot()
    {
        switch (whenToShoot)
        {
            case ShootStyle.Always:
                if (!gun.IsFiring())
                {
                    gun.StartAiming();
                    gun.StartFiring();
                }
                break;
            case ShootStyle.WhenInScreen:
                if (!gun.IsFiring() && visible)
                {
                    gun.StartAiming();
                    gun.StartFiring();
                }
                if (gun.IsFiring() && !visible)
                {
                    gun.StopFiringAndAiming(false);
                }
                break;
            default:
                break;
        }
    }
}
