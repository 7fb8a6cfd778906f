/*
 * Drives the Gun from a CheckBounds' enter and exit events. Entering starts aiming and firing, or
 * does a single start and stop when beginAndImmediatelyStopShooting is set. With aimToTarget,
 * entering also starts a coroutine that re-aims at the bounds target after each physics step.
 * Leaving stops the gun and that coroutine. Handlers are attached in OnEnable and removed in
 * OnDisable, so events reach the component only while it is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Gun))]
public class AIGun_UseBounds : AI_Agent {

    //
    // Variáveis do Editor
    //

    #region Editor Variables
    [Header("About the bounds")]
    public CheckBounds bounds;
    public bool aimToTarget;
    public bool beginAndImmediatelyStopShooting;
    #endregion


    //
    // Variáveis
    //

    #region Variables
    private Gun gun;
    private Coroutine aiming;
    #endregion


    //
    // Methods Unity
    //

    #region Unity Methods
    protected override void Awake()
    {
        gun = GetComponent<Gun>();
        base.Awake();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (bounds)
        {
            bounds.OnInsideBounds += OnInsideBounds;
            bounds.OnOutsideBounds += OnOutsideBounds;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (bounds)
        {
            bounds.OnInsideBounds -= OnInsideBounds;
            bounds.OnOutsideBounds -= OnOutsideBounds;
        }
        // The aiming coroutine is stopped here too, so it cannot keep re-aiming after the
        // component is disabled.
        if(aiming != null)
            StopCoroutine(aiming);
    }
    #endregion


    //
    // Métodos
    //

    #region Methods
    private void OnInsideBounds()
    {
        gun.StartAiming();
        gun.StartFiring();
        if (beginAndImmediatelyStopShooting)
        {
            // Starting and then stopping right away lets a gun set up this way fire a single
            // start-of-fire cycle on entry without continuing to fire.
            gun.StopFiringAndAiming(true);
        }
        if (aimToTarget)
        {
            aiming = StartCoroutine(AimRoutine());
        }
    }

    private void OnOutsideBounds()
    {
        gun.StopFiringAndAiming(false);
        if(aiming != null)
            StopCoroutine(aiming);
    }

    private IEnumerator AimRoutine()
    {
        while (true)
        {
            // Waiting for the fixed step keeps the aim updates in step with physics movement of
            // the bounds target.
            yield return new WaitForFixedUpdate();
            gun.SetAim(bounds.GetTargetPosition());
        }
    }
    #endregion
}
