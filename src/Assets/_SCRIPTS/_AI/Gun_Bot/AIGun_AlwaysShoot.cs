/*
 * Keeps the attached Gun firing for as long as the component is enabled: OnEnable re-applies the
 * current aim and starts aiming and firing, and OnDisable stops both.
 */
using UnityEngine;

[RequireComponent(typeof(Gun))]
public class AIGun_AlwaysShoot : AI_Agent {

    private Gun _gun;

    protected override void Awake()
    {
        base.Awake();
        _gun = GetComponent<Gun>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _gun.SetAim(_gun.AimDirection, 1);
        _gun.StartAiming();
        _gun.StartFiring();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _gun.StopFiringAndAiming(true);
    }
}
