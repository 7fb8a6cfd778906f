/*
 * Fires one projectile on demand by aiming the Gun at aimDir's world position and shooting
 * projectilePrefab.
 */
using UnityEngine;

[RequireComponent(typeof(Gun))]
public class AIGun_Command : AI_Agent
{
    public Projectile projectilePrefab;
    public Transform aimDir;

    private Gun _gun;

    private void Start()
    {
        _gun = GetComponent<Gun>();
    }

    public void ShootCommand()
    {
        _gun.SetAim(aimDir.position);
        _gun.Shoot(projectilePrefab);
    }
}
