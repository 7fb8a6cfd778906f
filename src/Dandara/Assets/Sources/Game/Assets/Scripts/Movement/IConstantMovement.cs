/*
 * Exposes a readable and writable 2D velocity for constant movement.
 */
using UnityEngine;

namespace Dandara.Movement
{
    public interface IConstantMovement
    {
        Vector2 Velocity
        {
            get;
            set;
        }
    }
}
