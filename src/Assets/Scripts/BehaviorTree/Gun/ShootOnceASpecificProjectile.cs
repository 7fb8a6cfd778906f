/*
 * Makes a gun fire one given projectile prefab with an angle offset and extra speed. It succeeds
 * when the shot is issued and fails when the gun or the prefab's Shootable component is missing.
 * The component is looked up once, when the task wakes.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Gun
{
    [TaskCategory("JalviVia/Gun")]
    public class ShootOnceASpecificProjectile : Action
    {
        [RequiredField]
        public SharedGun gun;
        [SharedRequired]
        public SharedGameObject projectileToSpawn;
        public SharedFloat addSpeed;
        public SharedFloat angleOffset;
        
        /// <summary>
        /// Stays null if the prefab was unset at awake or has no Shootable, and then every run
        /// fails. Later changes to the shared prefab are not picked up.
        /// </summary>
        Shootable projectile = null;
        private bool canRelease;

        public override void OnAwake()
        {
            base.OnAwake();
            if(projectileToSpawn.Value != null)
            {
                projectile = projectileToSpawn.Value.GetComponent<Shootable>();
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (Shoot())
            {
                return TaskStatus.Success;
            }
            else
            {
                return TaskStatus.Failure;
            }
        }
        
        bool Shoot()
        {
            if (gun.Value == null)
                return false;

            if(projectile == null)
                return false;

            // Both shared floats are passed unchanged, so unset values give no offset and no added
            // speed.
            gun.Value.Shoot(projectile, angleOffset.Value, addSpeed.Value);
            return true;
        }
    }
}
